/*
 * Builds the three non-game scenes, Menu, Opening and Death, each from a bare camera plus a
 * canvas, and provides soundManager, which the game scenes also call. Menu and Death wire their
 * buttons to a nav script on the canvas, so that script is added with the canvas before any
 * button. Opening has only text, with no sound manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The builders of Menu, Opening and Death, and the SoundManager that every scene with sound has.
public static class MenuScenes
{
    /// <summary>
    /// Unlike DungeonScene.mainCamera, this camera keeps the default orthographic size.
    /// </summary>
    public static void camera()
    {
        GameObject cam = Art.make("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
    }

    public static SoundManager soundManager()
    {
        SoundManager sounds = Art.make("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
        // There is one entry per enum value, in the order Enum.GetValues returns them, sorted by
        // underlying value, so soundArray[i] holds the i-th value. A value added to the enum gets
        // a clip named after it here without further changes.
        Array soundValues = Enum.GetValues(typeof(SoundManager.Sound));
        sounds.soundArray = new SoundManager.SoundAudioClip[soundValues.Length];
        for (int i = 0; i < soundValues.Length; i++)
        {
            SoundManager.Sound sound = (SoundManager.Sound)soundValues.GetValue(i);
            sounds.soundArray[i] = new SoundManager.SoundAudioClip { sound = sound, clip = Art.clip(sound.ToString(), 0.3f), indVolume = 0.5f };
        }
        // Music is filled the same way, with a different clip length argument and volume.
        Array musicValues = Enum.GetValues(typeof(SoundManager.Music));
        sounds.musicArray = new SoundManager.MusicAudioClip[musicValues.Length];
        for (int i = 0; i < musicValues.Length; i++)
        {
            SoundManager.Music music = (SoundManager.Music)musicValues.GetValue(i);
            sounds.musicArray[i] = new SoundManager.MusicAudioClip { music = music, clip = Art.clip(music.ToString(), 60), indVolume = 0.4f };
        }
        sounds.volume = 1;
        return sounds;
    }

    public static void menu()
    {
        camera();
        soundManager();
        GameObject canvas = Art.make("Canvas", null, typeof(MenuNav));
        MenuNav nav = canvas.GetComponent<MenuNav>();
        GameObject main = Art.make("Main Menu", canvas.transform);
        Art.text("Title", main.transform, "TEMPEL");
        // The options panel is made before the buttons so that the Options and Back lambdas can
        // capture both panels; it is hidden only at the end, after all its children exist.
        GameObject options = Art.make("Options Menu", canvas.transform, typeof(OptionsMenu));
        Art.button("Start Button", main.transform, "Start", nav.buttonClick, nav.startGame);
        // The Tutorial button is built but hidden, so Host.press cannot find it by name.
        Art.button("Tutorial Button", main.transform, "Tutorial", nav.buttonClick, nav.startTutorial).gameObject.SetActive(false);
        Art.button("Options", main.transform, "Options", nav.buttonClick, () => { main.SetActive(false); options.SetActive(true); });
        Art.button("Quit Button", main.transform, "Quit", nav.buttonClick, nav.quitGame);

        OptionsMenu menu = options.GetComponent<OptionsMenu>();
        menu.dropdown = Art.make("Resolution", options.transform, typeof(Dropdown)).GetComponent<Dropdown>();
        // Each control's change event calls its OptionsMenu handler, so Host.press triggers the
        // handler just by setting the value.
        menu.dropdown.onValueChanged.AddListener(menu.setResolution);
        menu.toggle = Art.make("Full Screen", options.transform, typeof(Toggle)).GetComponent<Toggle>();
        menu.toggle.onValueChanged.AddListener(menu.setFullScreen);
        menu.slider = Art.make("Volume", options.transform, typeof(Slider)).GetComponent<Slider>();
        menu.slider.onValueChanged.AddListener(menu.setVolume);
        CursorOption crosshair = Art.make("Crosshair Cursor", options.transform, typeof(CursorOption)).GetComponent<CursorOption>();
        crosshair.cursorTexture = Art.texture("crosshair");
        // Each cursor option gets a Button so that pressing it by name calls setCursor.
        crosshair.gameObject.AddComponent<Button>().onClick.AddListener(crosshair.setCursor);
        CursorOption arrow = Art.make("Arrow Cursor", options.transform, typeof(CursorOption)).GetComponent<CursorOption>();
        arrow.cursorTexture = Art.texture("arrow");
        arrow.gameObject.AddComponent<Button>().onClick.AddListener(arrow.setCursor);
        Art.button("Back", options.transform, "Back", nav.buttonClick, () => { options.SetActive(false); main.SetActive(true); });
        options.SetActive(false);

        // The Cursor object starts with the arrow texture.
        CursorScript cursor = Art.make("Cursor", null, typeof(CursorScript)).GetComponent<CursorScript>();
        Art.set(cursor, "cursorTexture", Art.texture("arrow"));
    }

    public static void opening()
    {
        camera();
        // The Canvas is made inline as the text's parent; letterSpeed 20 is half the 40 that
        // DungeonScene.textManager uses.
        Opening opening = Art.make("Opening Text", Art.make("Canvas").transform, typeof(Text), typeof(Opening)).GetComponent<Opening>();
        opening.newTextTime = 2;
        opening.letterSpeed = 20;
    }

    public static void death()
    {
        camera();
        soundManager();
        // Death uses RespawnNav, not MenuNav, and each of its three buttons is given
        // nav.buttonClick along with its own action.
        GameObject canvas = Art.make("Canvas", null, typeof(RespawnNav));
        RespawnNav nav = canvas.GetComponent<RespawnNav>();
        Art.text("Title", canvas.transform, "YOU DIED");
        Art.button("Respawn Button", canvas.transform, "Respawn", nav.buttonClick, nav.respawnGame);
        Art.button("Main Menu Button", canvas.transform, "Main Menu", nav.buttonClick, nav.mainMenu);
        Art.button("Quit Button", canvas.transform, "Quit", nav.buttonClick, nav.quitGame);
        Art.make("Panel", canvas.transform, typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0, 1);
    }
}
