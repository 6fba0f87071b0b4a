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
            Host.execute(command);
        }
    }

    public static string scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    public static void noExceptionLogged()
    {
        Assert.DoesNotContain(Engine.log, line => line.Contains("Exception"));
    }
}
