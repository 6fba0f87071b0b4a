using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FightTests
{
    private static Transform hero
    {
        get { return GameObject.Find("hero1").transform; }
    }

    private static string ammo
    {
        get { return GameObject.Find("Ammo").GetComponent<Text>().text; }
    }

    private static void startRoom()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3");
    }

    // the fight in the west room, with the enemies and objects it spawned cleared away
    public static Transform quietFight()
    {
        Play.enterWestRoom();
        Transform ground = Play.roomAt(-21, 0).transform.Find("BattleGround");
        foreach (Transform child in ground)
        {
            Object.Destroy(child.gameObject);
        }
        Play.input("wait 0.1");
        return ground;
    }

    public static GameObject spawn(GameObject prefab, Transform ground, float x, float y)
    {
        GameObject go = Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
        go.transform.SetParent(ground);
        return go;
    }

    // the bullets of that tag that the pool handed out, frame by frame, over the seconds given
    public static List<int> shots(string tag, float seconds)
    {
        List<int> perFrame = new List<int>();
        List<Queue<GameObject>> pools = BulletPool.Instance.poolDict.Values.Where(q => q.Peek().CompareTag(tag)).ToList();
        for (int i = 0; i < seconds / Engine.frameTime; i++)
        {
            List<GameObject> heads = pools.Select(q => q.Peek()).ToList();
            Engine.step();
            perFrame.Add(pools.Select((q, p) => (q.Count - q.ToList().IndexOf(heads[p])) % q.Count).Sum());
        }
        return perFrame;
    }

    [Fact]
    public void clicksFireFromThePoolTowardTheMouseCountAmmoAndReload()
    {
        startRoom();
        Play.input("mouse 3 0.5", "wait 0.1", "click");
        Assert.Equal("11/..", ammo);
        Bomb bullet = Object.FindObjectsOfType<Bomb>().Single();
        Assert.Equal("Projectile", bullet.tag);
        Vector2 flight = bullet.GetComponent<Rigidbody2D>().velocity.normalized;
        Vector2 aim = (new Vector2(3, 0.5f) - (Vector2)hero.position).normalized;
        Assert.InRange(flight.x * aim.x + flight.y * aim.y, 0.995f, 1.001f);
        Assert.Equal(12, bullet.GetComponent<Rigidbody2D>().velocity.magnitude, 1);
        Play.input("wait 0.5");
        Assert.False(bullet.gameObject.activeSelf);

        Play.input("key R");
        Assert.True(hero.Find("Reload Bar").gameObject.activeSelf);
        Play.input("wait 1");
        Assert.Equal("12/..", ammo);
        Assert.False(hero.Find("Reload Bar").gameObject.activeSelf);
        for (int i = 0; i < 12; i++)
        {
            Play.input("click", "wait 0.25");
        }
        Assert.Equal("0/..", ammo);
        Play.input("click", "wait 0.8");
        Assert.Equal("12/..", ammo);

        Play.input("key Q");
        Assert.Equal(80, LevelInfo.Instance.getForceBar());
        Assert.Single(Object.FindObjectsOfType<ExplBullet>());
        Play.input("wait 1");
        Assert.Empty(Object.FindObjectsOfType<ExplBullet>());

        GameObject auto = Object.FindObjectsOfType<Shooting>().Single().weapon.gameObject;
        hero.GetComponent<Shooting>().swapWeapon(DungeonScene.weapon("Rifle", "AUTO", 30, 2, false));
        Play.input("wait 0.1", "click 1");
        Assert.InRange(int.Parse(ammo.Split('/')[0]), 21, 23);
        Play.noExceptionLogged();
    }

    [Fact]
    public void bulletsHurtEnemiesAndDamageCrates()
    {
        Transform ground = quietFight();
        Barrel crate = spawn(LevelInfo.Instance.barrelPrefabs[0], ground, -27.5f, 0.5f).GetComponent<Barrel>();
        crate.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        Play.input("mouse -27.5 0.5", "key A 1.5");
        string[] sprites = { "box0", "box1", "box2", "box3", "box4" };
        for (int hit = 1; hit <= 5; hit++)
        {
            Play.input("click", "wait 1");
            Assert.Equal(sprites[Mathf.Max(0, hit - 1)], crate.GetComponent<SpriteRenderer>().sprite.name);
        }
        Play.input("click", "wait 1");
        Assert.True(crate == null);
        Assert.Equal(3, GameObject.Find("BrokenCrate(Clone)").transform.childCount);

        Enemy trooper = spawn(LevelInfo.Instance.enemyPrefabs[0], ground, -22.5f, 0.5f).GetComponent<Enemy>();
        Play.input("mouse -22.5 0.5", "wait 0.1", "click", "wait 0.5");
        Assert.Equal("st_hurt", trooper.GetComponent<Animator>().playing);
    }
}
