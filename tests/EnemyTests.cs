using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    // each enemy type, alone in the west room's fight, five units from the player
    private static Enemy alone(string type)
    {
        Transform ground = FightTests.quietFight();
        return FightTests.spawn(prefab(type), ground, -22.5f, 0.5f).GetComponent<Enemy>();
    }

    private static GameObject prefab(string type)
    {
        return LevelInfo.Instance.getEnemyPrefabs().Single(p => p.name == type);
    }

    private static List<int> volleys(List<int> perFrame)
    {
        return perFrame.Where(n => n > 0).ToList();
    }

    [Fact]
    public void shootersTurnAlertThenFireTheirOwnPatterns()
    {
        alone("Trooper");
        List<int> trooper = FightTests.shots("EnemyProjectile", 4);
        Assert.True(trooper.IndexOf(1) >= 45);
        Assert.Equal(new[] { 1, 1, 1 }, volleys(trooper).Take(3));
        Assert.True(trooper.LastIndexOf(1) - trooper.IndexOf(1) >= 100);

        alone("ShotgunTrooper");
        Assert.Equal(5, volleys(FightTests.shots("EnemyProjectile", 3)).First());

        alone("BurstTrooper");
        List<int> burst = FightTests.shots("EnemyProjectile", 3);
        int first = burst.IndexOf(1);
        Assert.Equal(3, burst.Skip(first).Take(15).Sum());
        Assert.Equal(0, burst.Skip(first + 15).Take(30).Sum());

        alone("DualieTrooper");
        List<int> dualie = FightTests.shots("EnemyProjectile", 2);
        int shot = dualie.IndexOf(1);
        Assert.Equal(1, dualie[shot + 6]);
        Assert.Equal(2, dualie.Skip(shot).Take(10).Sum());

        alone("MinigunTrooper");
        Assert.True(FightTests.shots("EnemyProjectile", 5).Sum() >= 8);
        Play.noExceptionLogged();
    }

    [Fact]
    public void ahpTrooperStandsToShootOnceInRange()
    {
        Enemy ahp = alone("AHPTrooper");
        List<int> shots = FightTests.shots("EnemyProjectile", 4);
        Assert.Equal(2, shots.Sum());
        Assert.Equal(-22.5f, ahp.transform.position.x, 1);
    }

    [Fact]
    public void meleeTroopersFireNothingButHurtUpClose()
    {
        foreach (string type in new[] { "BatonTrooper", "StaffTrooper" })
        {
            Enemy melee = alone(type);
            Assert.Equal(0, FightTests.shots("EnemyProjectile", 4).Sum());
            Assert.True(LevelInfo.Instance.getPlayerHealth() < LevelInfo.Instance.getMaxPlayerHealth());
            Assert.True((melee.transform.position - GameObject.Find("hero1").transform.position).magnitude < 1);
        }
    }

    [Fact]
    public void anEnemyPushesTheCaseOnItsPathAlongToReachThePlayer()
    {
        Transform ground = FightTests.quietFight();
        GameObject box = FightTests.spawn(LevelInfo.Instance.barrelPrefabs[1], ground, -19.5f, 0.5f);
        Enemy staff = FightTests.spawn(prefab("StaffTrooper"), ground, -22.5f, 0.5f).GetComponent<Enemy>();
        Play.input("key S 0.3", "wait 6");
        Assert.True(box.transform.position.x > -18);
        Assert.True(LevelInfo.Instance.getPlayerHealth() < LevelInfo.Instance.getMaxPlayerHealth());
        Assert.True((staff.transform.position - GameObject.Find("hero1").transform.position).magnitude < 1);
        Play.noExceptionLogged();
    }

    [Fact]
    public void aDualieTrooperDashingIntoTheSouthWallStaysInTheRoom()
    {
        Transform ground = FightTests.quietFight();
        Play.input("key S 3");
        // the trooper faces the player along the wall, so its dashes to either side run north or into the wall
        float wall = GameObject.Find("hero1").transform.position.y;
        Enemy dualie = FightTests.spawn(prefab("DualieTrooper"), ground, -22.5f, wall).GetComponent<Enemy>();
        float lowest = wall;
        for (int i = 0; i < 10 / Engine.frameTime && dualie != null; i++)
        {
            lowest = Mathf.Min(lowest, dualie.transform.position.y);
            Engine.step();
        }
        Assert.True(dualie != null);
        Assert.True(lowest > wall - 0.5f);
        Play.noExceptionLogged();
    }
}
