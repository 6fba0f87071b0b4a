/*
 * Handles menu buttons: starting the game or tutorial after a short delay, quitting, button
 * sounds, resuming and returning to the menu. On start it applies the saved volume. In the "Menu"
 * scene for a returning player, where FIRSTTIME is 0, it shows the tutorial button and moves the
 * other buttons to make room.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuNav : MonoBehaviour
{
    void Start() {
        SoundManager.Instance.volume = PlayerPrefs.GetFloat("Volume", 1.0f);
        if (PlayerPrefs.GetInt("FIRSTTIME", 1) == 0) {
            if (SceneManager.GetActiveScene().name == "Menu") {
                RectTransform tutorialRect = transform.Find("Main Menu/Tutorial Button").GetComponent<RectTransform>();
                tutorialRect.gameObject.SetActive(true);
                tutorialRect.anchoredPosition = new Vector2(-228.0f, -12.0f);
                transform.Find("Main Menu/Start Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(-228.0f, 18.0f);
                transform.Find("Main Menu/Options").GetComponent<RectTransform>().anchoredPosition = new Vector2(-228.0f, -42.0f);
                transform.Find("Main Menu/Quit Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(-228.0f, -72.0f);
                return;
            }
        }
        Debug.Log("first time");
    }

    void Update() {}

    public void startGame() {
        // Invoke counts scaled time, so the load happens 0.4 s later and would not fire while
        // Time.timeScale is 0.
        Invoke("actuallyStartGame", .4f);
    }

    void actuallyStartGame() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1); // start game
    }

    public void startTutorial() {
        Invoke("actuallyStartTutorial", .4f);
    }

    void actuallyStartTutorial() {
        // Setting FIRSTTIME back to 1 makes Opening.startGame take its first-time branch, which
        // then clears the flag again.
        PlayerPrefs.SetInt("FIRSTTIME", 1);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void quitGame() {
        Application.Quit();
    }

    public void buttonHover() {
        SoundManager.Instance.playSound(SoundManager.Sound.buttonHover);
    }

    public void buttonClick() {
        SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
    }

    public void quitToMenu() {
        // Called while paused, pauseGame resets Time.timeScale to 1, which would otherwise carry
        // into scene 0. Destroying LevelInfo lets the next run create a fresh instance.
        resumeGame();
        SoundManager.Instance.stopMusic();
        Destroy(LevelInfo.Instance.gameObject);
        SceneManager.LoadScene(0);
    }

    public void resumeGame() {
        LevelInfo.Instance.pauseGame();
    }
}
