using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AbilityTests
{
    private static Transform hero
    {
        get { return GameObject.Find("hero1").transform; }
    }

    [Fact]
    public void blinkRecallAndGodModeCostForceAndMoveThePlayer()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3", "mouse 3 2.5", "key F");
        Assert.Equal(90, LevelInfo.Instance.getForceBar());
        Assert.Equal(0, hero.GetComponent<SpriteRenderer>().color.a);
        Assert.True(GameObject.Find("Blink Ability/Cooldown") != null);
        Play.input("wait 1");
        Assert.Equal(new Vector2(3, 2.5f), (Vector2)hero.position);
        Play.input("wait 0.3");
        Assert.Equal(1, hero.GetComponent<SpriteRenderer>().color.a);

        Play.input("key Alpha1", "wait 1.1");
        Assert.Equal(Vector2.zero, (Vector2)hero.position);
        Assert.Equal(0, hero.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(2, hero.gameObject.layer);
        Play.input("wait 1.6");
        Assert.Equal(1, hero.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0, hero.gameObject.layer);

        Play.input("wait 0.5", "key I");
        Assert.Equal(9999, LevelInfo.Instance.getPlayerHealth());
        Assert.Equal(9999, LevelInfo.Instance.getForceBar());
        Play.noExceptionLogged();
    }

    [Fact]
    public void blinkCrossesAWallOntoFloorButNotOutOfAFight()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3", "mouse -20 0.5", "key W 0.12", "key A 2.8");
        Assert.Equal(-11.2f, hero.position.x, 1);
        Play.input("mouse -15 2.5", "key F", "wait 1.1");
        Assert.InRange(hero.position.x, -14.8f, -14.7f);
        Assert.InRange(hero.position.y, 2.3f, 2.4f);
        Assert.Equal("ACTIVE", Play.roomAt(-21, 0).getState());

        Play.input("key I", "wait 5", "mouse -9 0.5", "key F", "wait 1.1");
        Assert.InRange(hero.position.x, -20, -13);
        Play.input("key Alpha1", "wait 1.1");
        Assert.Equal(0, hero.gameObject.layer);
        Assert.InRange(hero.position.x, -20, -13);
    }

    [Fact]
    public void forceThatRunsShortStopsAbilitiesAndFlashesTheBarRed()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3");
        Image fill = GameObject.Find("ForceBar/Fill").GetComponent<Image>();
        Color blue = fill.color;
        LevelInfo.Instance.useForce(85);
        Play.input("key Q");
        Assert.Equal(15, LevelInfo.Instance.getForceBar());
        Assert.Empty(Object.FindObjectsOfType<ExplBullet>());
        Assert.Equal(0.4862745f, fill.color.r, 3);
        Play.input("wait 0.5");
        Assert.Equal(blue.b, fill.color.b);
        Play.input("mouse 2 2", "key F", "wait 1.1");
        Assert.Equal(5, LevelInfo.Instance.getForceBar());
        Vector2 landed = hero.position;
        Assert.True((landed - new Vector2(2, 2)).magnitude < 0.34f);
        Play.input("wait 5", "mouse 0 0", "key F", "wait 1.1");
        Assert.Equal(landed, (Vector2)hero.position);
    }

    [Fact]
    public void rightMouseHoldsAndFlingsObjectsAndEnemiesWhileForceLasts()
    {
        Play.enterWestRoom();
        Transform ground = Play.roomAt(-21, 0).transform.Find("BattleGround");
        foreach (Transform child in ground)
        {
            Object.Destroy(child.gameObject);
        }
        GameObject crate = Object.Instantiate(LevelInfo.Instance.barrelPrefabs[0], new Vector3(-19.5f, -2.5f, 0), Quaternion.identity);
        crate.transform.SetParent(ground);
        Play.input("wait 0.5", "mouse -19.5 -2.5", "rclick 0.3 -19.5 2");
        Assert.InRange(crate.transform.position.y, -1.5f, 2);
        Assert.InRange(LevelInfo.Instance.getForceBar(), 93, 95);
        Play.input("wait 1");
        Assert.Equal(4.6f, crate.transform.position.y, 1);

        GameObject trooper = Object.Instantiate(LevelInfo.Instance.enemyPrefabs[0], new Vector3(-22.5f, 0.5f, 0), Quaternion.identity);
        trooper.transform.SetParent(ground);
        Play.input("wait 0.1");
        LevelInfo.Instance.useForce(LevelInfo.Instance.getForceBar() - 1.5f);
        Play.input("mouse -22.5 0.5", "rclick 0.06 -22.5 -3.5");
        Assert.True(trooper.transform.position.y < 0.4f);
        Play.input("wait 1");
        Assert.Equal("st_hurt", trooper.GetComponent<Animator>().playing);
        Assert.Equal(3.3f, LevelInfo.Instance.getForceBar(), 3);
    }

    [Fact]
    public void senseSlowsEnemiesAndTheirBulletsThenBringsThemBack()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3");
        GameObject bullet = BulletPool.Instance.spawnFromPool("EnemyBullet", new Vector2(-3, 3), LevelInfo.Instance.getEnemyBulletSpeed(), Quaternion.identity);
        LevelInfo.Instance.activateSense(2, 3);
        Assert.Equal(50, LevelInfo.Instance.getEnemySpeed());
        Assert.Equal(3, bullet.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        Assert.Equal(0.5f, SoundManager.Instance.Pitch);
        Assert.Equal(0.5f, GameObject.Find("Music").GetComponent<AudioSource>().pitch);
        Assert.Equal(18, LevelInfo.Instance.getBulletSpeed(), 3);
        Play.input("wait 1.9");
        Assert.Equal(50, LevelInfo.Instance.getEnemySpeed());
        Play.input("wait 1.5");
        Assert.Equal(100, LevelInfo.Instance.getEnemySpeed());
        Assert.Equal(12, LevelInfo.Instance.getBulletSpeed(), 3);
        Assert.Equal(1, SoundManager.Instance.Pitch);
        Play.noExceptionLogged();
    }
}
