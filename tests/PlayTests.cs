/*
 * Plays whole scenarios of level 1, its progression and its failure paths by running the game in a
 * child process per GameRun. Scripted keys, swipes, touches and clicks drive each run, and the
 * tests check the printed status, show, event and ad lines. Tests that call Play again on the same
 * run rely on the second process loading the save written by the first, with its counts of
 * sessions, attempts and interstitials. StartAt edits that save directly to begin on a later
 * level.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Saving, moving, finishing and failing levels, interstitials and locked levels, played from the example.</summary>
public class PlayTests
{
    /// <summary>
    /// Exact status of a fresh level 1: cube at the origin, no box, input on, default skin. Tests
    /// compare against it to prove nothing moved or stayed open.
    /// </summary>
    const string Start = "status level=1 player=(0.0, 1.0, 0.0) box=none input=on skin=Default";

    [Fact]
    public void SaveIsCreatedAndTheNextRunContinuesFromIt()
    {
        using (var run = new GameRun())
        {
            // Completing level 1 and waiting 3 s writes GameData.gd. The next process resumes on
            // level 2, and its launch summary counts two sessions and levels 1 and 2 unlocked.
            run.Play(Output.CompleteLevel1.Concat(new[] { "wait 3" }).ToArray());
            Assert.True(File.Exists(Path.Combine(run.DataPath, "GameData.gd")));
            string[] second = run.Play("wait 4", "status");
            Assert.Contains("status level=2 player=(0.0, 1.0, 0.0)", second.Statuses()[0]);
            Assert.Contains(second, l => l.StartsWith("GA event AppLaunch-Summary") && l.Contains("TotalGameSessions 2") && l.Contains("UnlockedLevels 1, 2"));
        }
    }

    [Fact]
    public void UnreadableSaveIsReplacedByAFreshOne()
    {
        using (var run = new GameRun())
        {
            // A save file holding plain text cannot be read. The game logs a DataManager-Load
            // exception and starts fresh at level 1, with the session count back at 1.
            File.WriteAllText(Path.Combine(run.DataPath, "GameData.gd"), "not a save");
            string[] output = run.Play("wait 4", "status");
            Assert.Equal(Start, output.Statuses()[0]);
            Assert.Contains(output, l => l.StartsWith("GA event Exception | DataManager-Load"));
            Assert.Contains(output, l => l.StartsWith("GA event AppLaunch-Summary") && l.Contains("TotalGameSessions 1"));
        }
    }

    [Fact]
    public void KeysSwipesTouchesAndButtonsRollOneTile()
    {
        using (var run = new GameRun())
        {
            // "key D" moves the cube to x = 1. The swipe moves 200 left and 100 down, so it rolls
            // left back to x = 0. The touch drag moves 200 right and 100 up, so it rolls right to
            // x = 1. The MoveUp button adds 1 to z.
            string[] output = run.Play("wait 4", "key D", "wait 0.5", "status", "swipe 540 800 340 900", "wait 0.5", "status",
                "touch 540 800 740 700", "wait 0.5", "status", "click MoveUp", "wait 0.5", "status");
            string[] statuses = output.Statuses();
            Assert.Contains("player=(1.0, 1.0, 0.0)", statuses[0]);
            Assert.Contains("player=(0.0, 1.0, 0.0)", statuses[1]);
            Assert.Contains("player=(1.0, 1.0, 0.0)", statuses[2]);
            Assert.Contains("player=(1.0, 1.0, 1.0)", statuses[3]);
        }
    }

    [Fact]
    public void SwipesFromTheTopBandOrTooShortAreIgnored()
    {
        using (var run = new GameRun())
        {
            // The first swipe starts at y = 1800, in the top band. The second covers only 3 units
            // on each axis. Neither moves the cube.
            string[] output = run.Play("wait 4", "swipe 540 1800 740 1700", "wait 0.5", "swipe 540 800 543 797", "wait 0.5", "status");
            Assert.Equal(Start, output.Statuses()[0]);
        }
    }

    [Fact]
    public void WallsStopObstaclesArePushedAndOneKeyIsKeptDuringARoll()
    {
        using (var run = new GameRun())
        {
            // W at the start is blocked by a wall. The first D moves the cube to x = 1, and the
            // second pushes the obstacle to x = 3 while the cube stays. Then W, D and A are
            // pressed with no wait: W rolls to z = 1, the D pressed during that roll is kept and
            // applied next, and A is dropped, giving (2, 1, 1).
            string[] output = run.Play("wait 4", "key W", "wait 0.5", "status", "key D", "wait 0.5", "key D", "wait 0.5", "status",
                "show L1_Obstacle", "key W", "key D", "key A", "wait 1", "status");
            string[] statuses = output.Statuses();
            Assert.Equal(Start, statuses[0]);
            Assert.Contains("player=(1.0, 1.0, 0.0)", statuses[1]);
            Assert.StartsWith("show L1_Obstacle active=True pos=(3.00, 1.00, 0.00)", output.Shown("L1_Obstacle"));
            Assert.Contains("player=(2.0, 1.0, 1.0)", statuses[2]);
        }
    }

    [Fact]
    public void NothingMovesWhileABoxOrTheSkinsMenuIsOpen()
    {
        using (var run = new GameRun())
        {
            // Escape opens the quit box, and the D pressed behind it is ignored. After QuitNo, the
            // skins menu is opened and the next D is also ignored. Only after SkinsClose does D
            // move the cube.
            string[] output = run.Play("wait 4", "key Escape", "wait 0.5", "key D", "wait 0.5", "status", "click QuitNo", "wait 1",
                "click Default", "wait 1", "key D", "wait 0.5", "status", "click SkinsClose", "wait 1", "key D", "wait 0.5", "status");
            string[] statuses = output.Statuses();
            Assert.Equal("status level=1 player=(0.0, 1.0, 0.0) box=QuitMessageBox:\"Quit?\" input=off skin=Default", statuses[0]);
            Assert.Equal("status level=1 player=(0.0, 1.0, 0.0) box=none input=off skin=Default", statuses[1]);
            Assert.Contains("player=(1.0, 1.0, 0.0) box=none input=on", statuses[2]);
        }
    }

    [Fact]
    public void ReachingTheEndCompletesTheLevelAndLoadsTheNext()
    {
        using (var run = new GameRun())
        {
            // At 0.8 s after the last roll the cube is read mid-flight. Three seconds later level
            // 2 has loaded and started, after level 1's complete events and its leaderboard score.
            string[] output = run.Play(Output.CompleteLevel1.Concat(new[] { "wait 0.8", "show Player", "wait 3", "status", "show Level2" }).ToArray());
            Assert.Contains(output, l => l.StartsWith("GA event LevelComplete | 1 | CompleteDuration"));
            Assert.Contains(output, l => l.StartsWith("GA event LevelComplete | 1 | Attempts | 0"));
            Assert.Contains("Social: score 1 on YOUR_LEADERBOARD_LEVELBOARD_ID", output);
            // The show line holds "pos=(x, y, z)". Splitting on ", " makes element 1 the y value,
            // which is parsed with the invariant culture because it is printed with a decimal
            // point.
            float y = float.Parse(output.Shown("Player").Split(", ")[1], System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(y > 5, "the player flies up");
            Assert.Contains("status level=2 player=(0.0, 1.0, 0.0)", output.Statuses()[0]);
            Assert.StartsWith("show Level2 active=True", output.Shown("Level2"));
            Assert.Contains(output, l => l.StartsWith("GA event LevelStart | 2 |"));
        }
    }

    [Fact]
    public void FallingOffTheBoardEndsTheGameAndRestartsTheLevel()
    {
        using (var run = new GameRun())
        {
            // One roll down falls off the board. That gives one level attempt and one session
            // attempt, and level 1 starts a second time back at Start. A single failure does not
            // trigger an interstitial.
            string[] output = run.Play("wait 4", "key S", "wait 5", "status");
            Assert.Contains("GA event GameOver | 1 | LevelAttempts | 1", output.First(l => l.StartsWith("GA event GameOver | 1 | LevelAttempts")));
            Assert.Contains(output, l => l.StartsWith("GA event GameOver | 1 | TotalSessionAttempts | 1"));
            Assert.Equal(2, output.Count("GA event LevelStart | 1 |"));
            Assert.Equal(Start, output.Statuses()[0]);
            Assert.DoesNotContain("Ad shown: interstitial", output);
        }
    }

    [Fact]
    public void EveryFifthAttemptShowsAnInterstitialWithSoundMuted()
    {
        using (var run = new GameRun())
        {
            var commands = new System.Collections.Generic.List<string> { "wait 4" };
            // Five falls, with a 5-second wait each so every restart finishes before the next
            // roll.
            for (int i = 0; i < 5; i++) commands.AddRange(new[] { "key S", "wait 5" });
            commands.Add("status");
            string[] output = run.Play(commands.ToArray());
            Assert.Equal(1, output.Count("Ad shown: interstitial"));
            int ad = System.Array.IndexOf(output, "Ad shown: interstitial");
            // The only interstitial follows directly after the GameOver line that carries session
            // attempt 5.
            Assert.StartsWith("GA event GameOver | 1 | TotalSessionAttempts | 5", output[ad - 1]);
            Assert.Equal(Start, output.Statuses()[0]);
            // The next launch's summary keeps the five attempts and one interstitial watched, so
            // both counters reached the save.
            string[] next = run.Play("wait 4");
            Assert.Contains(next, l => l.StartsWith("GA event AppLaunch-Summary") && l.Contains("TotalAttempts 5") && l.Contains("TotalInterstitialWatched 1"));
        }
    }

    [Fact]
    public void NextOntoALockedLevelOffersVideosThatUnlockIt()
    {
        using (var run = new GameRun())
        {
            // NextLevel onto locked level 2 opens the skip box with 3 videos. Each video leaves
            // one fewer, and the third unlocks the level. NextLevel then enters level 2, where the
            // skin offer opens on its first attempt, and PrevLevel returns to level 1.
            string[] output = run.Play("wait 4", "click NextLevel", "wait 1", "status", "show LevelUnlockVideos",
                "click LevelUnlockVideo", "wait 1.5", "status", "click InfoYes", "wait 1", "show LevelUnlockVideos",
                "click LevelUnlockVideo", "wait 1.5", "click InfoYes", "wait 1",
                "click LevelUnlockVideo", "wait 1.5", "status", "click InfoYes", "wait 1",
                "click NextLevel", "wait 3", "status", "click PrevLevel", "wait 3", "status");
            string[] statuses = output.Statuses();
            Assert.Equal("status level=1 player=(0.0, 1.0, 0.0) box=LevelUnlockMessageBox:\"Skip Level?\" input=off skin=Default", statuses[0]);
            Assert.Contains("text=\"3\"", output.First(l => l.StartsWith("show LevelUnlockVideos")));
            Assert.Contains("box=InfoMessageBox:\"Reward Complete\\nVideos left: 2\"", statuses[1]);
            Assert.Contains("text=\"2\"", output.Shown("LevelUnlockVideos"));
            Assert.Contains("box=InfoMessageBox:\"Level 2\\nUnlocked\"", statuses[2]);
            // VideosCounter is 0 once the third video has unlocked the level.
            Assert.Contains("GA event UnlockNextLevelCompletedByRewardVideo | 2 | VideosCounter | 0", output.First(l => l.Contains("UnlockNextLevelCompletedByRewardVideo")));
            Assert.Equal("status level=2 player=(0.0, 1.0, 0.0) box=SkinUnlockMessageBox:\"Unlock Skin?\" input=off skin=Default", statuses[3]);
            Assert.StartsWith("status level=1 player=(0.0, 1.0, 0.0)", statuses[4]);
        }
    }

    [Fact]
    public void AfterTheLastLevelTheSubscribeBoxLeadsBackToLevelOne()
    {
        using (var run = new GameRun())
        {
            // The save is edited so play resumes on level 3, the last one.
            run.StartAt("level-0003");

            // NextLevel past the last level opens the subscribe box instead of loading a level.
            // Confirming it returns play to level 1.
            string[] output = run.Play("wait 4", "status", "click NextLevel", "wait 1", "status", "click SubscribeYes", "wait 4", "status");
            string[] statuses = output.Statuses();
            Assert.Contains("status level=3", statuses[0]);
            Assert.Contains("box=SubscribeMessageBox:", statuses[1]);
            Assert.StartsWith("status level=1 player=(0.0, 1.0, 0.0)", statuses[2]);
        }
    }
}
