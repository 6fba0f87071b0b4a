/*
 * Drives the game from typed commands. start resets Engine, optionally ties PlayerPrefs to a file,
 * registers the six scene builders and loads one by name. execute parses a line and advances
 * frames through Engine.step or Engine.run, with hold and press setting input or UI values first.
 * screen reads the resulting state back as one line of text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Does Unity's part: registers the scenes in build order, feeds typed input to the frames and
// shows what the screen would.
public static class Host
{
    // prefs: the file that keeps PlayerPrefs between runs, or none
    public static void start(string scene, string prefs = null)
    {
        // Engine.reset comes first, so the prefs file and the scene list apply to a fresh engine;
        // the order of the addScene calls sets the build order.
        Engine.reset();
        if (prefs != null)
        {
            PlayerPrefs.keepIn(prefs);
        }
        Engine.addScene("Menu", MenuScenes.menu);
        Engine.addScene("Opening", MenuScenes.opening);
        Engine.addScene("Tutorial", TutorialScene.build);
        Engine.addScene("Tempel Dungeon", DungeonScene.build);
        Engine.addScene("Death", MenuScenes.death);
        Engine.addScene("Tempel Miniboss", MinibossScene.build);
        Engine.loadScene(scene);
    }

    public static bool quit
    {
        // hold stops dragging as soon as this turns true.
        get { return Engine.quitRequested; }
    }

    // Runs one typed command; false for a blank line or a comment.
    public static bool execute(string line)
    {
        // Everything from the first # on is dropped, and the rest is split on spaces and tabs.
        // "key Space 0.5 # jump" becomes key, Space, 0.5, and a line holding only a comment yields
        // no words and returns false.
        int hash = line.IndexOf('#');
        string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return false;
        }
        switch (words[0])
        {
            case "wait":
                // wait with no number runs for 0 seconds.
                Engine.run(number(words, 1, 0));
                break;
            case "key":
                if (words.Length < 2)
                {
                    Console.WriteLine("key needs a name");
                    return false;
                }
                hold(words[1], words);
                break;
            case "click":
                hold("Fire1", words);
                break;
            case "rclick":
                hold("Fire2", words);
                break;
            case "mouse":
                // mouse X Y moves the pointer, each coordinate defaulting to 0, and steps one
                // frame.
                Input.pointAt(new Vector2(number(words, 1, 0), number(words, 2, 0)));
                Engine.step();
                break;
            case "press":
                // The whole rest is tried as a control name first; if no active object has that
                // name and there are three or more words, the last word becomes the value. "press
                // Volume 0.5" sets Volume to 0.5, while "press Quit To Menu" finds the button by
                // its full name.
                string whole = string.Join(" ", words, 1, words.Length - 1);
                if (GameObject.Find(whole) != null || words.Length < 3)
                {
                    press(whole, null);
                }
                else
                {
                    press(string.Join(" ", words, 1, words.Length - 2), words[words.Length - 1]);
                }
                Engine.step();
                break;
            case "seed":
                // The seed is parsed as a float and cast to int, so 3.7 seeds 3.
                UnityEngine.Random.InitState((int)number(words, 1, 0));
                break;
            default:
                // An unknown command prints a message and returns false, like a blank line.
                Console.WriteLine("unknown command: " + words[0]);
                return false;
        }
        return true;
    }

    private static float number(string[] words, int index, float otherwise)
    {
        // The invariant culture makes the decimal point a dot; a word that is not a number throws
        // FormatException.
        return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : otherwise;
    }

    // Holds a key or button for S seconds, or one frame, then lets go for a frame; a click or
    // rclick given X Y too drags the mouse there meanwhile.
    private static void hold(string name, string[] words)
    {
        // For key the name is words[1], so the seconds are at index 2; for click and rclick they
        // are at index 1.
        int at = words[0] == "key" ? 2 : 1;
        Input.setHeld(name, true);
        // X and Y count only after a seconds value: "click 0.5 3 4" drags, but "click 3 4" holds
        // for 3 seconds and ignores the 4.
        if (words.Length > at + 2)
        {
            Vector2 from = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 to = new Vector2(number(words, at + 1, 0), number(words, at + 2, 0));
            // At least two frames, so i / (frames - 1) runs from 0 to exactly 1 and the last frame
            // reaches the target. The start point is the current mouse position turned into world
            // units by the main camera.
            int frames = Mathf.Max(2, Mathf.RoundToInt(number(words, at, 0) / Engine.frameTime));
            for (int i = 0; i < frames && !quit; i++)
            {
                Input.pointAt(Vector2.Lerp(from, to, (float)i / (frames - 1)));
                Engine.step();
            }
        }
        else if (words.Length > at)
        {
            Engine.run(number(words, at, 0));
        }
        else
        {
            Engine.step();
        }
        // The extra step after release lets the scene see the button go up.
        Input.setHeld(name, false);
        Engine.step();
    }

    // The UI control of that name: a button runs what the scene wires to it; a slider, dropdown or
    // toggle takes the value and runs its handler.
    public static void press(string name, string value)
    {
        // GameObject.Find only returns active objects, so a control in a hidden panel is reported
        // as missing.
        GameObject control = GameObject.Find(name);
        if (control == null)
        {
            Console.WriteLine("no active control named " + name);
            return;
        }
        if (control.GetComponent<Button>() != null)
        {
            // A button ignores any value it is given.
            control.GetComponent<Button>().onClick.Invoke();
        }
        else if (value == null && control.GetComponent<Toggle>() == null)
        {
            // Only non-buttons that are not toggles and have no value reach this. A toggle with no
            // value falls through and is turned off, since null matches none of the words below.
            Console.WriteLine("no value for " + name);
        }
        else if (control.GetComponent<Slider>() != null)
        {
            control.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
        }
        else if (control.GetComponent<Dropdown>() != null)
        {
            // Dropdown values are parsed as integers with the current culture.
            control.GetComponent<Dropdown>().value = int.Parse(value);
        }
        else if (control.GetComponent<Toggle>() != null)
        {
            // Only 1, true or on turns the toggle on; any other word turns it off.
            control.GetComponent<Toggle>().isOn = value == "1" || value == "true" || value == "on";
        }
    }

    // One line: the scene, the time, every active UI text, the cursor, the player and LevelInfo.
    public static string screen()
    {
        List<string> parts = new List<string>();
        // The header looks like [Menu t=1.50], with the time at two decimals in the invariant
        // culture.
        parts.Add("[" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "]");
        List<string> texts = new List<string>();
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // Empty texts are skipped; dropdowns and sliders follow as name: value, a slider as
            // value/max.
            if (text.text.Length > 0)
            {
                texts.Add(text.text);
            }
        }
        foreach (Dropdown dropdown in UnityEngine.Object.FindObjectsOfType<Dropdown>())
        {
            texts.Add(dropdown.name + ": " + dropdown.shownValue);
        }
        foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
        {
            texts.Add(slider.name + ": " + slider.value + "/" + slider.maxValue);
        }
        if (texts.Count > 0)
        {
            // All texts sit in one quoted run joined by " ", e.g. "TEMPEL" "Start".
            parts.Add("\"" + string.Join("\" \"", texts) + "\"");
        }
        foreach (KeyValuePair<Rect, Texture> drawn in GUI.drawn)
        {
            parts.Add("cursor " + drawn.Value.name + " at " + drawn.Key.center);
        }
        // Boss and player positions print as Vector2, dropping z; either is left out when no
        // object has the tag.
        GameObject boss = GameObject.FindGameObjectWithTag("Boss");
        if (boss != null)
        {
            parts.Add("boss " + (Vector2)boss.transform.position);
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            parts.Add("player " + (Vector2)player.transform.position);
        }
        if (LevelInfo.Instance != null)
        {
            LevelInfo info = LevelInfo.Instance;
            // Force is printed rounded to a whole number.
            parts.Add("floor " + info.getFloor() + " health " + info.getPlayerHealth() + "/" + info.getMaxPlayerHealth() + " force " + info.getForceBar().ToString("0", CultureInfo.InvariantCulture));
        }
        return string.Join(" ", parts);
    }
}
