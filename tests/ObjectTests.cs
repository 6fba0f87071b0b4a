/*
 * Tests breakable and explosive props in the quiet fight room from FightTests. still spawns a
 * prefab and freezes its rigidbody so that each setup stays where it was placed. The first test
 * breaks a case into debris, detonates a barrel next to a trooper, a crate and debris, and then
 * detonates one near the player. The second test throws a barrel into a wall.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ObjectTests
{
    private static GameObject still(GameObject prefab, Transform ground, float x, float y)
    {
        GameObject go = FightTests.spawn(prefab, ground, x, y);
        // FreezeAll fixes position and rotation, so gravity and contact cannot shift the setup
        // before the shots.
        go.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        return go;
    }

    [Fact]
    public void caseBreaksIntoDebrisAndABarrelBlowsUpWhatIsNear()
    {
        Transform ground = FightTests.quietFight();
        GameObject box = still(LevelInfo.Instance.barrelPrefabs[1], ground, -21.5f, 0.5f);
        GameObject barrel = still(ground.GetComponent<BattleGround>().explBarrelPrefab, ground, -20.5f, 2.3f);
        Enemy trooper = still(LevelInfo.Instance.enemyPrefabs[0], ground, -20.5f, 3.7f).GetComponent<Enemy>();
        GameObject crate = still(LevelInfo.Instance.barrelPrefabs[0], ground, -21.5f, 2.8f);
        Play.input("mouse -21.5 0.5", "key A 0.5", "click", "wait 0.5");
        Assert.True(box != null);
        // The first click leaves the case whole and the second breaks it, so it takes more than
        // one hit.
        Play.input("click", "wait 1");
        Assert.True(box == null);
        Debris[] debris = Object.FindObjectsOfType<Debris>();
        Assert.Equal(3, debris.Length);
        Assert.All(debris, d => Assert.True(d.GetComponent<BoxCollider2D>().isTrigger));

        // This piece is moved beside the barrel at y 1.2. After the blast it must be solid and
        // below 1.1.
        debris[0].transform.position = new Vector3(-20.5f, 1.2f, 0);
        int health = LevelInfo.Instance.getPlayerHealth();
        Play.input("mouse -20.5 2.3", "wait 0.3", "click", "wait 0.25");
        // Right after the blast the barrel is only inactive and the camera shake gain is 6. The
        // barrel is destroyed 0.3 s later.
        Assert.False(barrel.activeSelf);
        Assert.Equal(6, GameObject.Find("Virtual Camera").GetComponent<Cinemachine.CinemachineVirtualCamera>()
            .GetCinemachineComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain);
        Play.input("wait 0.3");
        Assert.True(barrel == null);
        Assert.Equal("st_dying", trooper.GetComponent<Animator>().playing);
        // The crate survives the blast with a changed sprite, while the trooper plays its dying
        // animation.
        Assert.Equal("box4", crate.GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(debris[0].GetComponent<BoxCollider2D>().isTrigger);
        Assert.True(debris[0].transform.position.y < 1.1f);
        Assert.Equal(health, LevelInfo.Instance.getPlayerHealth());

        // This barrel is not frozen. Spawned at x -17, its blast costs the player exactly one
        // point, while the first blast cost nothing.
        GameObject near = FightTests.spawn(ground.GetComponent<BattleGround>().explBarrelPrefab, ground, -17f, 0.5f);
        Play.input("wait 0.5", "mouse -17 0.5", "wait 0.3", "click", "wait 0.5");
        Assert.True(near == null);
        Assert.Equal(health - 1, LevelInfo.Instance.getPlayerHealth());
        Play.noExceptionLogged();
    }

    [Fact]
    public void aBarrelThrownHardIntoAWallExplodes()
    {
        Transform ground = FightTests.quietFight();
        GameObject barrel = FightTests.spawn(ground.GetComponent<BattleGround>().explBarrelPrefab, ground, -19.5f, -2.5f);
        Play.input("wait 0.5", "mouse -19.5 -2.5", "rclick 0.06 -19.5 2");
        // The barrel is still active when the input ends and has been destroyed one second later.
        Assert.True(barrel.activeSelf);
        Play.input("wait 1");
        Assert.True(barrel == null);
    }
}
