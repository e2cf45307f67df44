/*
 * Drives the menus, message boxes, settings, sound, HUD and debug panel by running the game in a
 * child process per GameRun. "click" names a UI object, "show" prints that object's state, and
 * "status" prints the level, cube position, open box, input state and skin. Several tests call
 * Play more than once on the same run, so a later process reads the save and PlayerPrefs left by
 * an earlier one. That is how remembered skins, mute state and rating are checked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Skins, prompts, message boxes, settings and sound, HUD, debug.</summary>
public class MenuTests
{
    [Fact]
    public void SkinsMenuLocksInputWhileOpen()
    {
        using (var run = new GameRun())
        {
            // Clicking the current skin's button ("Default") opens the skins menu. The status
            // taken while it is open shows input off, and closing the menu turns input back on.
            string[] output = run.Play("wait 4", "click Default", "wait 1", "show SkinsSelection", "status", "click SkinsClose", "wait 1",
                "show SkinsSelection", "show SkinsPanel", "status");
            string[] menus = output.Where(l => l.StartsWith("show SkinsSelection ")).ToArray();
            Assert.StartsWith("show SkinsSelection active=True", menus[0]);
            Assert.Contains("input=off", output.Statuses()[0]);
            Assert.StartsWith("show SkinsSelection active=False", menus[1]);
            // This is the panel position the test expects once the menu has closed.
            Assert.Contains("pos=(-1080.00, 0.00, 0.00)", output.Shown("SkinsPanel"));
            Assert.Contains("input=on", output.Statuses()[1]);
        }
    }

    [Fact]
    public void SelectedSkinIsSavedAndItsAchievementReportedOnce()
    {
        using (var run = new GameRun())
        {
            // Tv is clicked twice. The achievement line still appears only once, while the
            // selection event and the saved skin follow the click.
            string[] output = run.Play("wait 4", "click Default", "wait 1", "click Tv", "wait 0.5", "show TvSelection", "click Tv", "wait 0.5", "status");
            Assert.Contains(output, l => l.StartsWith("GA event SkinChange | SkinType | Tv"));
            Assert.Equal(1, output.Count("Social: achievement ACHIEVEMENT_ID_TV_UNLOCKED"));
            Assert.StartsWith("show TvSelection active=True", output.Shown("TvSelection"));
            Assert.EndsWith("skin=Tv", output.Statuses()[0]);
            // A fresh process in the same folder reports skin=Tv, so the choice reached the save.
            Assert.EndsWith("skin=Tv", run.Play("wait 4", "status").Statuses()[0]);
        }
    }

    [Fact]
    public void LockedSkinsUnlockByLinkByVideosOnceTheLevelIsDoneOrNotYet()
    {
        using (var run = new GameRun())
        {
            // The link button logs an OpenURL line and a social achievement. Rubik is shown as
            // gated by level 2 and refuses with a message. Burger needs videos: one click drops
            // its counter from 2 to 1, matching "Videos left: 1".
            string[] output = run.Play("wait 4", "click Default", "wait 1", "show BurgerVideos", "show RubikLevel", "click Facebook", "focus on",
                "click Rubik", "wait 0.5", "status", "click InfoYes", "wait 1", "click Burger", "wait 0.5", "status", "show BurgerVideos");
            Assert.Contains("OpenURL https://www.facebook.com/peltenix", output);
            Assert.Contains("Social: achievement YOUR_ACHIEVEMENT_SOCIAL_ENTHUSIASTIC_ID 100", output);
            Assert.Contains("text=\"Level 2\"", output.Shown("RubikLevel"));
            Assert.Contains("box=InfoMessageBox:\"Must complete level 2\"", output.Statuses()[0]);
            Assert.Contains("box=InfoMessageBox:\"Reward Complete\\nVideos left: 1\"", output.Statuses()[1]);
            Assert.Contains("text=\"2\"", output.First(l => l.StartsWith("show BurgerVideos ")));
            Assert.Contains("text=\"1\"", output.Shown("BurgerVideos"));
        }
    }

    [Fact]
    public void SkinOfferedOnTheNextLevelsFirstAttemptUnlocksByVideos()
    {
        using (var run = new GameRun())
        {
            // After level 1 is completed, the first attempt on level 2 opens the skin offer with
            // input off. Accepting it plays one video ("Videos left: 1"). A second video, started
            // from the Burger button in the skins menu, unlocks the skin and reports its
            // achievement.
            string[] output = run.Play(Output.CompleteLevel1.Concat(new[] { "wait 3.5", "status", "click SkinUnlockYes", "wait 1.5", "status",
                "click InfoYes", "wait 1", "click Default", "wait 1", "click Burger", "wait 1", "status" }).ToArray());
            string[] statuses = output.Statuses();
            Assert.Equal("status level=2 player=(0.0, 1.0, 0.0) box=SkinUnlockMessageBox:\"Unlock Skin?\" input=off skin=Default", statuses[0]);
            Assert.Contains("box=InfoMessageBox:\"Reward Complete\\nVideos left: 1\"", statuses[1]);
            Assert.Contains("box=InfoMessageBox:\"Reward Complete\\nSkin Unlocked\"", statuses[2]);
            Assert.Contains("Social: achievement ACHIEVEMENT_ID_BURGER_UNLOCKED 100", output);
        }
    }

    static string[] GameOvers(int count)
    {
        // Starts with the usual four-second wait before the first input.
        var commands = new List<string> { "wait 4" };
        // Each attempt is one downward roll off the board, a four-second wait for the restart, one
        // status line, and a No on both offer boxes so the next attempt begins with input on. With
        // exactly one status per attempt, Statuses()[i] belongs to attempt i + 1 of that run.
        for (int i = 0; i < count; i++) commands.AddRange(new[] { "key S", "wait 4", "status", "click SkinUnlockNo", "click LevelUnlockNo", "wait 0.5" });
        return commands.ToArray();
    }

    [Fact]
    public void RatePromptEveryTenAttemptsUntilRated()
    {
        using (var run = new GameRun())
        {
            // Ten game overs in a fresh folder bring up the skin offer once.
            string[] first = run.Play(GameOvers(10));
            Assert.Equal(1, first.Statuses().Count(s => s.Contains("box=SkinUnlockMessageBox")));
            // The second run in the same folder does twenty more, and the skin offer appears four
            // times.
            string[] second = run.Play(GameOvers(20).Concat(new[] { "click RateYes", "wait 1" }).ToArray());
            string[] offers = second.Statuses().Where(s => s.Contains("box=SkinUnlockMessageBox")).ToArray();
            Assert.Equal(4, offers.Length);
            // Index 19 is the status of the second run's last game over, and that is where the
            // rate box is open.
            Assert.Contains("box=RateMessageBox", second.Statuses()[19]);
            // Pressing RateYes without choosing stars or typing sends a rating of 1 with empty
            // text. The PlayerPrefs file then records Rated=1.
            Assert.Contains(second, l => l.StartsWith("GA event RateData | 1 | Text:   Rating: 1 | 1"));
            Assert.Equal("1", File.ReadAllLines(Path.Combine(run.DataPath, "PlayerPrefs.txt")).First(l => l.StartsWith("Rated=")).Split('=')[1]);
            // A third run of thirty attempts never shows the rate box.
            Assert.DoesNotContain(run.Play(GameOvers(30)).Statuses(), s => s.Contains("box=RateMessageBox"));
        }
    }

    [Fact]
    public void EscapeClosesBoxesThenTheSkinsMenuThenAsksToQuit()
    {
        using (var run = new GameRun())
        {
            // Each Escape closes the topmost layer first: first the hints box, then the skins
            // menu, and only when nothing is open does it raise the quit box. After QuitYes the
            // output ends with "Application.Quit", and the trailing status command prints nothing.
            string[] output = run.Play("wait 4", "click Hints", "wait 1", "status", "key Escape", "wait 1", "status", "click Default", "wait 1",
                "key Escape", "wait 1", "show SkinsSelection", "key Escape", "wait 1", "status", "click QuitYes", "status");
            string[] statuses = output.Statuses();
            Assert.Contains("box=InfoMessageBox:\"Hints\\nComing Soon!\" input=off", statuses[0]);
            Assert.Contains("box=none input=on", statuses[1]);
            Assert.StartsWith("show SkinsSelection active=False", output.Shown("SkinsSelection"));
            Assert.Contains("box=QuitMessageBox:\"Quit?\"", statuses[2]);
            Assert.Equal(1, output.Count("GA event QuitApplication"));
            Assert.Equal("Application.Quit", output.Last());
        }
    }

    [Fact]
    public void RateFormSendsStarsAndText()
    {
        using (var run = new GameRun())
        {
            // This first run repeats the rate test's ten attempts, so the rate box opens on the
            // last attempt of the next run.
            run.Play(GameOvers(10));
            // Picking four stars and typing text before RateYes yields a rating of 4 with the
            // typed text. An impression event is logged, and the box then closes with input on.
            string[] output = run.Play(GameOvers(20).Concat(new[] { "click Star4", "type RateInput Nice cube", "click RateYes", "wait 1", "status" }).ToArray());
            Assert.Contains(output, l => l.StartsWith("GA event RateData | 1 | Text: Nice cube  Rating: 4 | 4"));
            Assert.Contains(output, l => l.StartsWith("GA event Impression | MessageBoxRateGame | True"));
            Assert.Contains("box=none input=on", output.Statuses().Last());
        }
    }

    [Fact]
    public void SubscribeFormLogsATypedAddressOnly()
    {
        using (var run = new GameRun())
        {
            // Level 3 is the last level, so NextLevel from there opens the subscribe box. The
            // address is typed and confirmed once. Further navigation brings the box up again, and
            // declining it with SubscribeNo adds no event, so the count stays at 1.
            run.StartAt("level-0003");
            string[] output = run.Play("wait 4", "click NextLevel", "wait 1", "type SubscribeInput player@example.com", "click SubscribeYes", "wait 4",
                "click NextLevel", "wait 4", "click PrevLevel", "wait 4", "click PrevLevel", "wait 4", "click NextLevel", "wait 1", "click SubscribeNo", "wait 1");
            Assert.Equal(1, output.Count("GA event Subscribe |"));
            Assert.Contains(output, l => l.StartsWith("GA event Subscribe | player@example.com | None"));
        }
    }

    [Fact]
    public void SettingsPanelSlidesInAndClosesOnTheNextMove()
    {
        using (var run = new GameRun())
        {
            // Index 0 is the closed panel and index 1 the panel after the settings button. A roll
            // closes it again (index 2). Reopening it and then losing the level leaves it closed
            // as well (index 3).
            string[] output = run.Play("wait 4", "show SettingsPanel", "click SettingsButton", "wait 1", "show SettingsPanel", "key D", "wait 1",
                "show SettingsPanel", "click SettingsButton", "wait 1", "key S", "wait 5", "show SettingsPanel");
            string[] panels = output.Where(l => l.StartsWith("show SettingsPanel ")).ToArray();
            Assert.Contains("pos=(-200.00, 960.00, 0.00)", panels[0]);
            Assert.Contains("pos=(120.00, 960.00, 0.00)", panels[1]);
            Assert.Contains("pos=(-200.00, 960.00, 0.00)", panels[2]);
            Assert.Contains("pos=(-200.00, 960.00, 0.00)", panels[3]);
        }
    }

    [Fact]
    public void MusicToggleMutesEverythingAndIsRemembered()
    {
        using (var run = new GameRun())
        {
            // The SoundManager line prints two mute flags. One toggle turns both from False to
            // True and switches the toggle's sprite to MusicOff.
            string[] output = run.Play("wait 4", "show SoundManager", "click MusicToggle", "show SoundManager", "show MusicToggle");
            Assert.Contains("mute=False,False", output.First(l => l.StartsWith("show SoundManager ")));
            Assert.Contains("mute=True,True", output.Shown("SoundManager"));
            Assert.Contains("sprite=MusicOff", output.Shown("MusicToggle"));
            // A fresh process reads both the mute state and the sprite back from what the first
            // run stored.
            string[] next = run.Play("wait 4", "show SoundManager", "show MusicToggle");
            Assert.Contains("mute=True,True", next.Shown("SoundManager"));
            Assert.Contains("sprite=MusicOff", next.Shown("MusicToggle"));
        }
    }

    [Fact]
    public void HudShowsLevelTimerAndTutorial()
    {
        using (var run = new GameRun())
        {
            // The level number is read after 1 s and the timer after 3 more, so the timer shows
            // "00:03". The level 1 script skips its own opening "wait 4" because 1 + 3 seconds
            // have already passed. On level 2, 3.5 s after completion, the timer reads "00:02" and
            // the tutorial is hidden. PrevLevel back to level 1 shows it again.
            string[] output = run.Play(new[] { "wait 1", "show LevelNumber", "wait 3", "show LevelTimer", "show Tutorial1" }
                .Concat(Output.CompleteLevel1.Skip(1)).Concat(new[] { "wait 3.5", "show LevelNumber", "show LevelTimer", "show Tutorial1", "click PrevLevel", "wait 3.5", "show Tutorial1" }).ToArray());
            string[] tutorial = output.Where(l => l.StartsWith("show Tutorial1 ")).ToArray();
            Assert.Contains("text=\"1\"", output.First(l => l.StartsWith("show LevelNumber ")));
            Assert.Contains("text=\"00:03\"", output.First(l => l.StartsWith("show LevelTimer ")));
            Assert.StartsWith("show Tutorial1 active=True", tutorial[0]);
            Assert.Contains("text=\"2\"", output.Shown("LevelNumber"));
            Assert.Contains("text=\"00:02\"", output.Shown("LevelTimer"));
            Assert.StartsWith("show Tutorial1 active=False", tutorial[1]);
            Assert.StartsWith("show Tutorial1 active=True", tutorial[2]);
        }
    }

    [Fact]
    public void DebugPanelTogglesAndExceptionsReachAnalytics()
    {
        using (var run = new GameRun())
        {
            // The debug panel is inactive until its toggle is clicked. After one roll right, "key
            // J" ends in an Exception event that carries the level, the brick L1_1_0, the last
            // direction, the session attempts and the exception type.
            string[] output = run.Play("wait 4", "show DebugPanel", "click DebugToggle", "show DebugPanel", "key D", "wait 0.5", "key J", "wait 0.1");
            Assert.StartsWith("show DebugPanel active=False", output.First(l => l.StartsWith("show DebugPanel ")));
            Assert.StartsWith("show DebugPanel active=True", output.Shown("DebugPanel"));
            Assert.Contains(output, l => l.StartsWith("GA event Exception | LevelID: 1, Bricks: Brick: L1_1_0, Direction: Right, TotalSessionAttempts: 0, ErrorLog: ArgumentOutOfRangeException"));
        }
    }
}
