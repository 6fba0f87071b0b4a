// Part of the plain stand-in of Unity (see README): time, input fed by the host, settings, screen,
// the cursor drawn with GUI, and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1;

        internal static void reset()
        {
            time = 0;
            deltaTime = 0;
            unscaledDeltaTime = 0;
            realtimeSinceStartup = 0;
            timeScale = 1;
        }

        /// <summary>
        /// realtimeSinceStartup grows by the host's frame step, not by the wall clock as in Unity.
        /// </summary>
        internal static void advance()
        {
            unscaledDeltaTime = Engine.frameTime;
            deltaTime = Engine.frameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += Engine.frameTime;
        }
    }

    public enum KeyCode
    {
        None, A, D, F, I, P, Q, R, S, W, Alpha1, Escape, UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly HashSet<string> heldLastFrame = new HashSet<string>();
        private static readonly HashSet<string> heldThisFrame = new HashSet<string>();
        private static Vector2? mouseWorld;

        // where the main camera shows the world point the host points at
        public static Vector3 mousePosition
        {
            get
            {
                Camera cam = Camera.main;
                if (mouseWorld.HasValue)
                {
                    return cam != null ? cam.WorldToScreenPoint(mouseWorld.Value) : (Vector3)mouseWorld.Value;
                }
                return Vector3.zero;
            }
        }

        internal static void reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            heldThisFrame.Clear();
            mouseWorld = null;
        }

        // The host holds or lets go of a key, or of the buttons "Fire1" (left mouse) and "Fire2" (right mouse).
        public static void setHeld(string keyOrButton, bool down)
        {
            if (down)
            {
                held.Add(keyOrButton);
            }
            else
            {
                held.Remove(keyOrButton);
            }
        }

        // The host points the mouse at a point of the world.
        public static void pointAt(Vector2 world)
        {
            mouseWorld = world;
        }

        internal static void beginFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(heldThisFrame);
            heldThisFrame.Clear();
            heldThisFrame.UnionWith(held);
        }

        public static bool GetKey(KeyCode key) { return heldThisFrame.Contains(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return down(key.ToString()); }
        public static bool GetButton(string button) { return heldThisFrame.Contains(button); }
        public static bool GetButtonDown(string button) { return down(button); }
        public static bool GetButtonUp(string button) { return up(button); }

        private static bool down(string name)
        {
            return heldThisFrame.Contains(name) && !heldLastFrame.Contains(name);
        }

        private static bool up(string name)
        {
            return !heldThisFrame.Contains(name) && heldLastFrame.Contains(name);
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string file;

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // Each Set writes the whole file at once, unlike Unity, which writes prefs to disk on
            // PlayerPrefs.Save or on quitting.
            save();
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
            save();
        }

        // host: keeps the prefs between runs in this file, a line each (key, int or float, value), reading
        // what an earlier run left there
        public static void keepIn(string path)
        {
            file = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                values[parts[0]] = parts[1] == "int" ? (object)int.Parse(parts[2], CultureInfo.InvariantCulture) : float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }

        private static void save()
        {
            if (file == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> v in values)
            {
                lines.Add(v.Key + "\t" + (v.Value is int ? "int" : "float") + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, lines);
        }

        // a new run starts with none, kept nowhere
        internal static void reset()
        {
            values.Clear();
            file = null;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of four, unlike Unity, which lists the display's modes.
        /// </summary>
        private static readonly Resolution[] available =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1280, height = 1024 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1920, height = 1080 },
        };

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen = true;

        internal static void reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
        }

        static Screen()
        {
            reset();
        }

        public static Resolution[] resolutions
        {
            get { return (Resolution[])available.Clone(); }
        }

        public static Resolution currentResolution
        {
            // Mirrors width and height as set, unlike Unity, where in a window it reports the
            // desktop's resolution.
            get { return new Resolution { width = width, height = height }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only raises a flag for the host and nothing stops here, unlike Unity, which closes
            // the player.
            Engine.quitRequested = true;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public class Event
    {
        public Vector2 mousePosition;

        // GUI coordinates run down from the top of the screen
        public static Event current
        {
            // A new event on each read, built from the mouse, unlike Unity, where Event.current is
            // the GUI event being handled and null outside GUI calls.
            get { return new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) }; }
        }
    }

    public static class GUI
    {
        // what was drawn in this frame's OnGUI, for the host to show
        public static readonly List<KeyValuePair<Rect, Texture>> drawn = new List<KeyValuePair<Rect, Texture>>();

        public static void DrawTexture(Rect position, Texture image)
        {
            drawn.Add(new KeyValuePair<Rect, Texture>(position, image));
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Knows only these two layers and gives -1 for any other, unlike Unity, which also
            // names its other built-in layers and the project's.
            return layerName == "Default" ? 0 : layerName == "Ignore Raycast" ? 2 : -1;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.write(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Engine.write("Error: " + message);
        }
    }
}
