using System;
using System.IO;

// The start: loads Menu (or the scene named by the first argument) and plays the typed input; PlayerPrefs
// are kept between runs.
public static class Program
{
    public static void Main(string[] args)
    {
        // where Unity keeps a game's PlayerPrefs on Linux: the user's settings folder
        string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "Program", "Tempel", "prefs");
        Host.start(args.Length > 0 ? string.Join(" ", args) : "Menu", prefs);
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            if (Host.execute(line))
            {
                Console.WriteLine(Host.screen());
            }
        }
    }
}
