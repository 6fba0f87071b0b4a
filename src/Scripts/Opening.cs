/*
 * Types out four lines of text letter by letter, pausing newTextTime seconds after each line.
 * letterIndex drives the states: 0..length means typing, reaching length starts the pause, and -1
 * means move to the next line. Fire1 either completes the line being typed or skips the pause.
 * After the last line the text fades out and startGame loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Opening : MonoBehaviour
{
    private Text text;

    private string[] openingScrawl;
    private string printText;

    private int currIndex;
    private int letterIndex;

    private bool finished;

    private float nextLetterTime;

    [SerializeField] public float newTextTime;
    [SerializeField] public float letterSpeed;

    void Start() 
    {
        text = GetComponent<Text>();
        openingScrawl = new string[4] { "Close your eyes. Breathe in, Breathe out.", "Free yourself of your worldly tether.", 
                    "Empty. Peer into the void...", "...and see the Oneness within." };
        currIndex = 0;
        nextLetterTime = 0;
    }

    void Update()
    {
        if (!finished) {
            if (Time.time > nextLetterTime && !finished) {
                // A finished line sets -1 and schedules the next step after newTextTime.
                if (letterIndex == openingScrawl[currIndex].Length) {
                    letterIndex = -1;
                    nextLetterTime = Time.time + newTextTime;
                } else if (letterIndex == -1) {
                    // No nextLetterTime is set here, so the new line's first letter is typed on
                    // the next frame.
                    currIndex++;
                    text.text = "";
                    letterIndex++;
                } else {
                    nextLetterTime = Time.time + 1 / letterSpeed;
                    text.text += openingScrawl[currIndex][letterIndex];
                    letterIndex++;
                }

                // Checked right after currIndex moves, so openingScrawl is never indexed at 4.
                if (currIndex == openingScrawl.Length) {
                    finished = true;
                    StartCoroutine(fadeToBlack());
                }
            }

            if (Input.GetButtonDown("Fire1") && !finished) {
                // During the pause between lines, advance immediately and clear the scheduled
                // time.
                if (letterIndex == -1) {
                    currIndex++;
                    letterIndex = 0;
                    text.text = "";
                    nextLetterTime = 0;
                } else {
                    text.text = openingScrawl[currIndex];
                    // Setting letterIndex to the full length makes the next timed tick start the
                    // pause between lines.
                    letterIndex = openingScrawl[currIndex].Length;
                }

                if (currIndex == openingScrawl.Length) {
                    finished = true;
                    StartCoroutine(fadeToBlack());
                }
            }
        }
    }
    
    IEnumerator fadeToBlack() {
        Color currColor = text.color;
        float fadeSpeed = 5.0f;
        while (currColor.a > .01) {
            // Removes 1/300 of alpha per frame, so fading from 1 to 0.01 takes about 297 frames,
            // depending on frame rate.
            currColor.a -= (1/fadeSpeed) * 10/600;
            text.color = currColor;
            yield return null;
        }
        startGame();
    }

    public void startGame() {
        // FIRSTTIME defaults to 1. The first run loads the scene after this one and clears the
        // flag; later runs skip one scene ahead.
        if (PlayerPrefs.GetInt("FIRSTTIME", 1) == 1) {
            // show tutorial on first load
            Debug.Log("first time");
            PlayerPrefs.SetInt("FIRSTTIME", 0);
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1); // first time
        } else {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 2);
        }
    }
}
