/*
 * Starts a fresh game and checks, after four seconds, that launch and level-start events were
 * sent, the loader canvas no longer exists, and only level 1 is active.
 */
using System.Linq;
using Xunit;

/// <summary>The game starts from the Loader and shows level 1.</summary>
public class StartTests
{
    [Fact]
    public void LaunchUnloadsTheLoaderAndDropsThePlayerOntoLevelOne()
    {
        using (var run = new GameRun())
        {
            // The status line shows the player resting at (0, 1, 0) with no box open, input on and
            // the default skin.
            string[] output = run.Play("show Player", "wait 4", "show LoaderCanvas", "show Level1", "show Level2", "status");
            Assert.Contains(output, l => l.StartsWith("GA event AppLaunch-Summary"));
            Assert.Contains("GA event LevelStart | 1 | TotalSessionAttempts | 0", output.First(l => l.StartsWith("GA event LevelStart")));
            Assert.Contains("show LoaderCanvas: not found", output);
            Assert.Contains(output, l => l.StartsWith("show Level1 active=True"));
            Assert.Contains(output, l => l.StartsWith("show Level2 active=False"));
            Assert.Contains("status level=1 player=(0.0, 1.0, 0.0) box=none input=on skin=Default", output);
        }
    }
}
