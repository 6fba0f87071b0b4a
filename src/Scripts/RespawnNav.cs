/*
 * Death-screen controls. The Panel image fades from its alpha toward 0.1 at one unit per second of
 * scaled time and is then destroyed. Buttons reload the previous scene, go to scene 0, play a
 * click sound or quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RespawnNav : MonoBehaviour
{
    void Start() {
        StartCoroutine(fade());
    }

    IEnumerator fade() {
        Image panel = transform.Find("Panel").GetComponent<Image>();
        Color newColor = panel.color;
        float fadeSpeed = 1.0f;

        // Uses scaled deltaTime, so the fade stalls if Time.timeScale is 0.
        while (newColor.a > .1f) {
            newColor.a -= fadeSpeed * Time.deltaTime;
            panel.color = newColor;
            yield return null;
        }

        Destroy(transform.Find("Panel").gameObject);
    }

    void Update() {}

    public void respawnGame() {
        // Loads the scene one build index before this one.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }

    public void buttonClick() {
        SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
    }

    public void mainMenu() {
        SceneManager.LoadScene(0);
    }

    public void quitGame() {
        Application.Quit();
    }
}
