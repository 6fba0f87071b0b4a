using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays typed input through the host, as a player would.
public static class Play
{
    public static void start(string scene)
    {
        Engine.output = null;
        Host.start(scene);
    }

    public static void input(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Commands run in order, and each finishes before the next one starts.
            Host.execute(command);
        }
    }

    public static string scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    public static void noExceptionLogged()
    {
        // Any logged line containing "Exception" fails the test.
        Assert.DoesNotContain(Engine.log, line => line.Contains("Exception"));
    }

    // seed 4 lays the start room at the origin with a straight corridor west into a room 16 wide at x = -21
    public static void enterWestRoom()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3", "mouse -20 0.5", "key W 0.12", "key A 4.2");
    }

    public static RoomManager roomAt(float x, float y)
    {
        // Positions are compared exactly. Single throws unless exactly one room sits there.
        return Object.FindObjectsOfType<RoomManager>().Single(r => (Vector2)r.transform.position == new Vector2(x, y));
    }
}
