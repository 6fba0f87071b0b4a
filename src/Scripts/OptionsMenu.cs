/*
 * Fills the options controls from saved preferences and applies them. The resolution dropdown
 * lists every screen resolution, labeled with an aspect ratio where one is short. The saved width
 * and height select an entry, falling back to the current resolution. Setters apply a change and
 * store it in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    public Dropdown dropdown;
    public Toggle toggle;
    public Slider slider;

    private Resolution[] resolutions;

    void Start() {
        resolutions = Screen.resolutions;

        dropdown.ClearOptions();

        List<string> options = new List<string>();
        int currResInd = 0;

        // Saved as floats; the exact comparison below works because screen sizes are whole numbers
        // that floats represent exactly.
        float currResX = PlayerPrefs.GetFloat("ResX", Screen.currentResolution.width);
        float currResY = PlayerPrefs.GetFloat("ResY", Screen.currentResolution.height);

        for (int i = 0; i < resolutions.Length; i++) {
            string option = resolutions[i].width + " x " + resolutions[i].height + " " + getAspectRatio(resolutions[i].width, resolutions[i].height);
            options.Add(option);

            // If no entry matches, index 0 is selected and applied.
            if (resolutions[i].width == currResX && resolutions[i].height == currResY) {
                currResInd = i;
            }
        }

        slider.value = PlayerPrefs.GetFloat("Volume", 1.0f);
        SoundManager.Instance.volume = slider.value;

        dropdown.AddOptions(options);
        dropdown.value = currResInd;
        dropdown.RefreshShownValue();

        setResolution(currResInd);

        if (PlayerPrefs.GetInt("FullScreen", 1) == 1) {
            toggle.isOn = true;
        } else {
            toggle.isOn = false;
        }

        Screen.fullScreen = toggle.isOn;
    }

    private string getAspectRatio(int width, int height) {
        // finds greatest common factor of width and height

        int num1 = width;
        int num2 = height;
        
        int count = 0;

        // Euclid's algorithm for 1920x1080: 1920%1080=840, 1080%840=240, 840%240=120, 240%120=0.
        // That gives a gcd of 120 in 4 steps and the label "(16:9)".
        while (num2 != 0 && count < 10) {
            count++;
            int prev = num2;
            num2 = num1 % num2;
            num1 = prev;
        }

        // For 1366x768 the gcd is 2 after 8 steps, and 1366/2 = 683 is above 20, so the label is
        // empty.
        if (count == 10 || width / num1 > 20) { // too many iterations and width ratio way to high => too small gcf
            return "";
        }

        return "(" + width/num1 + ":" + height/num1 + ")";
    }

    public void setResolution(int resInd) {
        Resolution res = resolutions[resInd];
        // Keeps the current fullscreen state; Start sets fullscreen from preferences only after
        // applying the resolution.
        Screen.SetResolution(res.width, res.height, Screen.fullScreen);
        PlayerPrefs.SetFloat("ResX", res.width);
        PlayerPrefs.SetFloat("ResY", res.height);
    }

    public void setVolume(float volume) {
        SoundManager.Instance.setVolume(volume);
        PlayerPrefs.SetFloat("Volume", volume);
    }

    public void setFullScreen(bool isFullScreen) {
        Screen.fullScreen = isFullScreen;
        if (isFullScreen) {
            PlayerPrefs.SetInt("FullScreen", 1);
        } else {
            PlayerPrefs.SetInt("FullScreen", 0);
        }
    }
}
