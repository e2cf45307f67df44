using System.Linq;

public static class Output
{
    /// <summary>The status lines the game printed, in order.</summary>
    public static string[] Statuses(this string[] output) => output.Where(l => l.StartsWith("status ")).ToArray();

    public static string Shown(this string[] output, string name) => output.Last(l => l.StartsWith("show " + name + " "));

    public static int Count(this string[] output, string start) => output.Count(l => l.StartsWith(start));

    /// <summary>Commands that roll from level 1's start to its end brick.</summary>
    public static readonly string[] CompleteLevel1 = { "wait 4", "key D", "wait 0.5", "key W", "wait 0.5", "key D", "wait 0.5", "key D", "wait 0.5" };
}
