using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FloorTests
{
    private static void shotAtPlayerFromTheEast()
    {
        BulletPool.Instance.spawnFromPool("EnemyBullet", new Vector2(3, 0), 6, Quaternion.Euler(0, 0, 90));
    }

    private static string[] hearts
    {
        get { return Object.FindObjectsOfType<HealthBar>().Single().GetComponentsInChildren(typeof(Image)).Select(h => h.name).ToArray(); }
    }

    [Fact]
    public void enemyHitsCostHealthWithAFlashAndAShakeAndAtZeroTheDeathSceneFades()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3");
        Assert.Equal(new[] { "FullHeart(Clone)", "FullHeart(Clone)", "FullHeart(Clone)" }, hearts);
        shotAtPlayerFromTheEast();
        Play.input("wait 0.5");
        Assert.Equal(5, LevelInfo.Instance.getPlayerHealth());
        Assert.Equal(3, GameObject.Find("Virtual Camera").GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain);
        Assert.Equal(new[] { "FullHeart(Clone)", "FullHeart(Clone)", "HalfHeart(Clone)" }, hearts);
        List<float> alphas = new List<float>();
        for (int i = 0; i < 20; i++)
        {
            Play.input("wait 0.02");
            alphas.Add(GameObject.Find("hero1").GetComponent<SpriteRenderer>().color.a);
        }
        Assert.Contains(0f, alphas);
        Assert.Contains(1f, alphas);
        shotAtPlayerFromTheEast();
        Play.input("wait 0.5");
        Assert.Equal(5, LevelInfo.Instance.getPlayerHealth());
        Play.input("wait 0.6");
        Assert.Equal(1, GameObject.Find("hero1").GetComponent<SpriteRenderer>().color.a);

        for (int health = 4; health >= 0; health--)
        {
            shotAtPlayerFromTheEast();
            Play.input("wait 1.6");
            Assert.Equal(health, LevelInfo.Instance.getPlayerHealth());
        }
        Assert.Equal(new[] { "EmptyHeart(Clone)", "EmptyHeart(Clone)", "EmptyHeart(Clone)" }, hearts);
        Assert.Equal("Tempel Dungeon", Play.scene);
        Play.input("wait 0.5");
        Assert.Equal("Death", Play.scene);
        Assert.True(LevelInfo.Instance == null);
        Play.noExceptionLogged();
    }

    [Fact]
    public void theExitFadesToTheNextFloorKeepingHealthAndAtHalfTheBossFloorToTheMiniboss()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 1", "wait 3", "mouse 0.5 20", "key D 0.12");
        LevelInfo.Instance.takeDamage();
        Play.input("key W 4.4");
        int health = LevelInfo.Instance.getPlayerHealth();
        Assert.Equal(1, LevelInfo.Instance.getFloor());
        Play.input("wait 0.8");
        Assert.Equal(2, LevelInfo.Instance.getFloor());
        Assert.Equal("Tempel Dungeon", Play.scene);
        Play.input("wait 3");
        Assert.Equal("Floor: 2", GameObject.Find("StatusBar").GetComponent<Text>().text);
        Assert.Equal(health, LevelInfo.Instance.getPlayerHealth());
        Assert.Equal(Vector2.zero, (Vector2)GameObject.Find("hero1").transform.position);
        Assert.Equal(7, RoomTemplates.Instance.rooms.Count);

        LevelInfo.Instance.nextFloor();
        Play.input("wait 1.5");
        Assert.Equal("Tempel Miniboss", Play.scene);
        Assert.Equal(2, LevelInfo.Instance.getFloor());
    }

    [Fact]
    public void musicPlaysAndPausesWithTheGameAndEachSoundGoesWhenItsClipEnds()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3");
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        Assert.Equal("dungeon2", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal(0.4f, music.volume, 3);
        Play.input("key P");
        Assert.False(music.isPlaying);
        Play.input("key P");
        Assert.True(music.isPlaying);

        Play.input("mouse 3 0", "click");
        AudioSource laser = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip.name == "laser");
        Assert.Equal(0.5f, laser.volume, 3);
        Assert.Equal(1, laser.pitch);
        Assert.True(new Vector2(0.5f, 0) == (Vector2)laser.transform.position);
        Play.input("wait 0.3");
        Assert.True(laser == null);

        Play.input("press Volume 0.5");
        SoundManager.Instance.setVolume(0.5f);
        Assert.Equal(0.2f, music.volume, 3);
        Play.noExceptionLogged();
    }
}
