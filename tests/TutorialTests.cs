/*
 * Replays the typed tutorial script through Host and checks the tutorial's phases. playTutorial
 * restarts the Tutorial scene and executes script lines until it reaches a phase header at or past
 * the phase asked for, so a test resumes just before that phase. phase reads the manager's private
 * field by reflection.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    // plays example/tutorial.txt, the typed run through the tutorial, up to the line that starts with "# phase N"
    private static void playTutorial(int untilPhase = int.MaxValue)
    {
        Play.start("Tutorial");
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "tutorial.txt")))
        {
            // Substring(8) drops "# phase ", and the text before the first colon is parsed, so "#
            // phase 12: x" gives 12. int.Parse throws if there is no number there. With the
            // default int.MaxValue the whole file is played, and the stopping header is never
            // executed.
            if (line.StartsWith("# phase ") && int.Parse(line.Substring(8).Split(':')[0]) >= untilPhase)
            {
                return;
            }
            // Headers below the limit are passed to Host.execute like any other line.
            Host.execute(line);
        }
    }

    private static int phase
    {
        get { return (int)typeof(TutorialManager).GetField("phase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(TutorialManager.TutInstance); }
    }

    [Fact]
    public void theTutorialRunsFromItsFirstMessageToTheDungeon()
    {
        playTutorial();
        Assert.Equal("Tempel Dungeon", Play.scene);
        // After the switch to the dungeon exactly one LevelInfo remains and the tutorial instance
        // is gone.
        Assert.Single(GameObject.FindGameObjectsWithTag("LevelInfo"));
        Assert.True(TutorialManager.TutInstance == null);
        Assert.Equal(1, LevelInfo.Instance.getFloor());
        Play.input("wait 3", "key D 0.5");
        Assert.Equal(6, LevelInfo.Instance.getPlayerHealth());
        Assert.True(GameObject.Find("hero1").transform.position.x > 1.5f);
        Play.noExceptionLogged();
    }

    [Fact]
    public void phasesPushThePlayerBackWhereTheyWarn()
    {
        playTutorial(3);
        Assert.Equal(3, phase);
        // Walking down for 1 s enters phase 4, which puts the hero back at y -2.25 (checked to 2
        // decimals) and opens a dialogue. Two clicks then return the tutorial to phase 3.
        Play.input("key S 1");
        Assert.Equal(4, phase);
        Assert.Equal(-2.25f, GameObject.Find("hero1").transform.position.y, 2);
        Assert.True(TextManager.Instance.texting);
        Assert.False(TutorialManager.TutInstance.isPlayerMobile());
        Play.input("click", "click", "wait 0.5");
        Assert.Equal(3, phase);

        // Calling playTutorial again restarts the Tutorial scene from its first line.
        playTutorial(10);
        Assert.Equal(10, phase);
        Play.input("mouse 40.5 -0.5", "rclick 0.2");
        Play.noExceptionLogged();
        Play.input("mouse 40 0.5", "key D 1");
        Assert.Equal(11, phase);
        // Reaching phase 11 sets the hero at x 33.25.
        Assert.Equal(33.25f, GameObject.Find("hero1").transform.position.x, 2);
    }

    [Fact]
    public void bulletsAndTheBarrelBlastReachTheTutorialPlayer()
    {
        playTutorial(15);
        Assert.Equal(15, phase);
        Transform hero = GameObject.Find("hero1").transform;
        int health = LevelInfo.Instance.getPlayerHealth();
        Play.input("mouse 37.5 3.5", "rclick 1 33.2 1.3", "rclick 1 33.2 0.9", "wait 0.5");
        Assert.Equal(16, phase);
        Assert.Equal(health - 1, LevelInfo.Instance.getPlayerHealth());
        // Skip(1).Take(3) checks the second to fourth enemies: each is either destroyed or playing
        // its dying animation.
        Assert.All(TutorialManager.TutInstance.enemies.Skip(1).Take(3), e => Assert.True(e == null || e.GetComponent<Animator>().playing == "st_dying"));

        Play.input("wait 1.5");
        // A bullet spawned 2 units right of the hero, turned 90 degrees about z, costs the player
        // one more point.
        BulletPool.Instance.spawnFromPool("EnemyBullet", (Vector2)hero.position + new Vector2(2, 0), 6, Quaternion.Euler(0, 0, 90));
        Play.input("wait 0.5");
        Assert.Equal(health - 2, LevelInfo.Instance.getPlayerHealth());
        Play.noExceptionLogged();
    }
}
