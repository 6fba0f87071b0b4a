/*
 * Drives the game through Play's typed commands into the miniboss scene and checks the fight from
 * its intro to the way out. Both tests share reachMiniboss, which starts the dungeon with a fixed
 * seed and sets the floor counter before nextFloor so that the miniboss scene loads. The first
 * test follows one run through the camera intro, the fight, the reward and the closing dialogue
 * back to the dungeon. The second test steps the engine one frame at a time and reads the boss's
 * private state by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MinibossTests
{
    private static void reachMiniboss()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 2", "wait 3");
        // Floor 2 before nextFloor is what brings up the miniboss scene, and the first test
        // expects floor 3 once the player leaves it.
        LevelInfo.Instance.floor = 2;
        LevelInfo.Instance.nextFloor();
        Play.input("wait 1.5");
    }

    private static string state(Enemy boss)
    {
        // GetField returns null if the private field is renamed, and GetValue then throws a
        // NullReferenceException.
        return (string)typeof(Enemy).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(boss);
    }

    [Fact]
    public void theBossWakesFightsDiesUpgradesThePlayerAndTheDialogueLeadsToTheNextFloor()
    {
        reachMiniboss();
        Assert.Equal("Tempel Miniboss", Play.scene);
        MinibossManager manager = MinibossManager.Instance;
        Slider bar = GameObject.Find("Boss Health").GetComponent<Slider>();
        Transform boss = GameObject.FindGameObjectWithTag("Boss").transform;
        Transform camera = GameObject.Find("CameraPos").transform;
        Assert.True(LevelInfo.Instance.getPaused());
        Assert.Equal(boss.position, camera.position);
        Assert.False(boss.Find("FireObject").gameObject.activeSelf);
        Play.input("wait 2.5");
        // Half way through the intro the bar is still filling, so it lies strictly between empty
        // and the full 50.
        Assert.InRange(bar.value, 1, 49);
        Play.input("wait 2.5");
        Assert.False(manager.started);
        // Before the fight starts, the camera has moved back to more than 2 units below the boss.
        Assert.True(camera.position.y < boss.position.y - 2);
        Play.input("wait 1");
        Assert.True(manager.started);
        Assert.False(LevelInfo.Instance.getPaused());
        Assert.Equal(50, bar.value);
        Assert.Equal("boss", GameObject.Find("Music").GetComponent<AudioSource>().clip.name);

        Play.input("key I");
        int maxHealth = LevelInfo.Instance.getMaxPlayerHealth();
        List<float> values = new List<float> { bar.value };
        // Each pass aims at the boss's current position, shoots and waits 0.25 s. Unity's
        // overloaded == makes a destroyed transform equal null, which ends the loop after at most
        // 200 shots.
        for (int i = 0; i < 200 && boss != null; i++)
        {
            Play.input("mouse " + boss.position.x + " " + boss.position.y, "click", "wait 0.25");
            // Only changed bar values are recorded, so values holds one entry for each step the
            // bar took.
            if (boss != null && bar.value != values[values.Count - 1])
            {
                values.Add(bar.value);
            }
        }
        Assert.True(boss == null);
        Assert.True(values.Count > 20);
        // No value repeats, so the bar never came back to an earlier value. Together with the
        // count check, this shows more than 20 separate hits.
        Assert.Equal(values.Count, new HashSet<float>(values).Count);
        Assert.False(bar.gameObject.activeSelf);
        Play.input("wait 2.5");
        Assert.Equal("AUTO", GameObject.Find("hero1").GetComponent<Shooting>().weapon.type);
        Assert.Equal(maxHealth + 2, LevelInfo.Instance.getMaxPlayerHealth());
        Assert.Equal(maxHealth + 2, LevelInfo.Instance.getPlayerHealth());
        Assert.False(manager.door.GetComponent<BoxCollider2D>().enabled);
        Assert.True(manager.unknown.activeSelf);

        Transform hero = GameObject.Find("hero1").transform;
        Play.input("mouse 0.5 30", "key D 0.05");
        float x = hero.position.x;
        Play.input("mouse " + x + " 30", "key W 4");
        Assert.False(manager.exitRoom.activeSelf);
        Play.input("key W 1.5");
        Assert.True(manager.exitRoom.activeSelf);
        Play.input("key W 2.5");
        Assert.True(TextManager.Instance.texting);
        Assert.False(hero.GetComponent<PlayerController>().isMobile());
        // Eight clicks 0.1 s apart page through the dialogue, and the hero only becomes mobile
        // again after a further 0.1 s.
        for (int i = 0; i < 8; i++)
        {
            Play.input("click", "wait 0.1");
        }
        Assert.False(TextManager.Instance.texting);
        Play.input("wait 0.1");
        Assert.True(hero.GetComponent<PlayerController>().isMobile());
        Play.input("key W 1", "wait 1");
        Assert.Equal("Tempel Dungeon", Play.scene);
        Assert.Equal(3, LevelInfo.Instance.getFloor());
        Play.noExceptionLogged();
    }

    [Fact]
    public void theRifleBossGoesThroughItsStates()
    {
        reachMiniboss();
        // Waiting 6 s covers the intro, which takes 2.5 + 2.5 + 1 s in the first test, so the
        // fight has begun before stepping starts.
        Play.input("wait 6", "key I");
        Enemy boss = GameObject.FindGameObjectWithTag("Boss").GetComponent<Enemy>();
        HashSet<string> states = new HashSet<string>();
        for (int i = 0; i < 1500; i++)
        {
            Engine.step();
            states.Add(state(boss));
        }
        // This passes when all four names were seen at least once in the 1500 steps. Other states
        // may appear as well.
        Assert.Superset(new HashSet<string> { "SHOOT", "RELOAD", "SPRAY", "SPIN" }, states);
    }
}
