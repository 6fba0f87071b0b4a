using System;

// The start: loads Menu (or the scene named by the first argument) and plays the typed input.
public static class Program
{
    public static void Main(string[] args)
    {
        Host.start(args.Length > 0 ? string.Join(" ", args) : "Menu");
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
