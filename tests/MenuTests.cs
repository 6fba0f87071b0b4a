using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void mainMenuStartsThroughTheOpeningShowsTheTutorialButtonLaterAndQuits()
    {
        Play.start("Menu");
        Play.input("wait 0.2");
        // The tutorial button is absent on a fresh start. It appears below only once FIRSTTIME has
        // been set to 0.
        Assert.Null(GameObject.Find("Tutorial Button"));
        Play.input("press Start Button", "wait 0.3");
        // The scene changes between 0.3 and 0.5 seconds after the press, so the wait above must
        // stay under that window.
        Assert.Equal("Menu", Play.scene);
        Play.input("wait 0.2");
        Assert.Equal("Opening", Play.scene);

        PlayerPrefs.SetInt("FIRSTTIME", 0);
        Engine.loadScene("Menu");
        Play.input("wait 0.1");
        Assert.NotNull(GameObject.Find("Tutorial Button"));
        // This is the quit button's position while the tutorial button is shown.
        Assert.Equal(new Vector2(-228, -72), GameObject.Find("Quit Button").GetComponent<RectTransform>().anchoredPosition);
        Play.input("press Tutorial Button", "wait 0.5");
        Assert.Equal("Opening", Play.scene);
        // Pressing the tutorial button sets FIRSTTIME back to 1 as well as loading the opening.
        Assert.Equal(1, PlayerPrefs.GetInt("FIRSTTIME", 0));

        Engine.loadScene("Menu");
        Play.input("press Quit Button");
        Assert.True(Host.quit);
        Play.noExceptionLogged();
    }

    [Fact]
    public void optionsListResolutionsWithAspectRatiosAndKeepTheChoices()
    {
        Play.start("Menu");
        Play.input("press Options");
        Dropdown dropdown = GameObject.Find("Resolution").GetComponent<Dropdown>();
        // No ratio is shown for 1366 x 768, but its label still keeps the trailing space. The
        // default index 3 is 1920 x 1080.
        Assert.Equal(new[] { "1280 x 720 (16:9)", "1280 x 1024 (5:4)", "1366 x 768 ", "1920 x 1080 (16:9)" }, dropdown.options.Select(o => o.text));
        Assert.Equal(3, dropdown.value);

        Play.input("press Resolution 1", "press Volume 0.25", "press Full Screen 0");
        Assert.Equal("1280 x 1024 (5:4)", dropdown.shownValue);
        Assert.Equal(1024, Screen.height);
        Assert.Equal(1280f, PlayerPrefs.GetFloat("ResX"));
        Assert.Equal(1024f, PlayerPrefs.GetFloat("ResY"));
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("Volume"));
        Assert.Equal(0.25f, SoundManager.Instance.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("FullScreen"));
        Assert.False(Screen.fullScreen);

        // After the reload the controls must read back the values stored in PlayerPrefs, not their
        // defaults.
        Engine.loadScene("Menu");
        Play.input("press Options");
        Assert.Equal(1, GameObject.Find("Resolution").GetComponent<Dropdown>().value);
        Assert.Equal(0.25f, GameObject.Find("Volume").GetComponent<Slider>().value);
        Assert.False(GameObject.Find("Full Screen").GetComponent<Toggle>().isOn);
        Play.noExceptionLogged();
    }

    [Fact]
    public void cursorIsDrawnCentredAtTheMouseAndTheOptionSwapsItsTexture()
    {
        Play.start("Menu");
        Play.input("mouse 2 1");
        Vector3 mouse = Input.mousePosition;
        Assert.False(Cursor.visible);
        Rect drawn = GUI.drawn.Single().Key;
        // The GUI y axis runs downwards, so the mouse at y 1 is drawn at Screen.height - 1.
        Assert.Equal(new Vector2(mouse.x, Screen.height - mouse.y), drawn.center);
        Assert.Equal("arrow", GUI.drawn.Single().Value.name);

        Play.input("press Options", "press Crosshair Cursor");
        Assert.Equal("crosshair", GUI.drawn.Single().Value.name);
        Play.input("press Back", "press Start Button", "wait 0.5");
        Assert.Equal("Opening", Play.scene);
        // The cursor choice outlives the scene change.
        Assert.Equal("crosshair", GUI.drawn.Single().Value.name);
    }

    [Fact]
    public void openingTypesEachLineClicksCompleteItThenTheTutorialOrTheDungeonLoads()
    {
        Play.start("Opening");
        Text text = Object.FindObjectsOfType<Text>().Single();
        Play.input("wait 0.5");
        // After 0.5 seconds, 9 to 11 characters are typed, about 20 a second.
        Assert.InRange(text.text.Length, 9, 11);
        // The text typed so far must be a prefix of the full line.
        Assert.StartsWith(text.text, "Close your eyes. Breathe in, Breathe out.");
        // The first click completes the line instead of skipping it.
        Play.input("click");
        Assert.Equal("Close your eyes. Breathe in, Breathe out.", text.text);
        Play.input("click", "click", "click", "click", "click", "click");
        Assert.Equal("...and see the Oneness within.", text.text);
        // After the last click the scene changes between 5.5 and 6.5 seconds later.
        Play.input("click", "wait 5.5");
        Assert.Equal("Opening", Play.scene);
        Play.input("wait 1");
        Assert.Equal("Tutorial", Play.scene);
        Assert.Equal(0, PlayerPrefs.GetInt("FIRSTTIME", 1));

        Play.start("Opening");
        // With FIRSTTIME at 0 the opening leads to the dungeon, and without clicks it gets there
        // between 20 and 24 seconds.
        PlayerPrefs.SetInt("FIRSTTIME", 0);
        Play.input("wait 20");
        Assert.Equal("Opening", Play.scene);
        Play.input("wait 4");
        Assert.Equal("Tempel Dungeon", Play.scene);
    }

    [Fact]
    public void deathPanelFadesRespawnLoadsTheDungeonAndMainMenuTheMenu()
    {
        Play.start("Death");
        Image panel = GameObject.Find("Panel").GetComponent<Image>();
        Play.input("wait 0.5");
        // The panel is about half faded at 0.5 seconds and removed by 1 second.
        Assert.InRange(panel.color.a, 0.45f, 0.55f);
        Play.input("wait 0.5");
        Assert.Null(GameObject.Find("Panel"));

        Play.input("press Respawn Button");
        Assert.Equal("Tempel Dungeon", Play.scene);
        Engine.loadScene("Death");
        Play.input("press Main Menu Button");
        Assert.Equal("Menu", Play.scene);
        Engine.loadScene("Death");
        Play.input("press Quit Button");
        Assert.True(Host.quit);
    }
}
