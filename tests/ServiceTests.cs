/*
 * Plays a whole game run from a script of commands: waits, clicks, key presses, show and status
 * queries, a network switch, and an edit of the save. Each test then checks the printed lines:
 * analytics events, ad, store and social messages, message box text, and whether buttons are
 * active. A run's later Play calls continue the same game, so counts and summaries carry across
 * calls.
 */
using System.Linq;
using Xunit;

/// <summary>Ads, purchase, social, analytics and links, through the service stand-ins.</summary>
public class ServiceTests
{
    [Fact]
    public void BannerLoadsAndRewardedVideosCountOrAreUnavailable()
    {
        using (var run = new GameRun())
        {
            // The first video is shown and counted. The second request finds no fill, which logs a
            // failure event and opens a box saying no video is available.
            string[] output = run.Play("wait 4", "click NextLevel", "wait 1", "click LevelUnlockVideo", "click InfoYes", "wait 0.5", "click LevelUnlockVideo", "wait 0.5", "status");
            Assert.Contains(output, l => l.StartsWith("GA event Impression | Banner | AdMob"));
            Assert.Equal(1, output.Count("Ad shown: unity video"));
            Assert.Contains(output, l => l.StartsWith("GA event UnityVideoFailedToLoad | Reason | No-Fill"));
            Assert.Contains("box=InfoMessageBox:\"No video available\\nTry again later\"", output.Statuses()[0]);
            // A further four seconds in the same run emit another launch summary, which now counts
            // the one watched video.
            Assert.Contains(run.Play("wait 4"), l => l.StartsWith("GA event AppLaunch-Summary") && l.Contains("TotalVideosWatched 1"));
        }
    }

    [Fact]
    public void WithoutNetworkAdsFailAndAPacingSlotShowsTheCrossPromotionThatEscapeCloses()
    {
        using (var run = new GameRun())
        {
            // With the network off, banner and interstitial loads both fail with a network error.
            // After five rounds of S and five seconds, the GameOver line reports 5 attempts and is
            // printed just before the cross-promotion impression.
            var commands = new System.Collections.Generic.List<string> { "network off", "wait 4" };
            for (int i = 0; i < 5; i++) commands.AddRange(new[] { "key S", "wait 5" });
            commands.AddRange(new[] { "show CrossPromotionAd", "key Escape", "show CrossPromotionAd" });
            string[] output = run.Play(commands.ToArray());
            Assert.Contains(output, l => l.StartsWith("GA event BannerFailedToLoad | Reason | Network Error"));
            Assert.Contains(output, l => l.StartsWith("GA event InterstitialFailedToLoad | Reason | Network Error"));
            int ad = System.Array.FindIndex(output, l => l.StartsWith("GA event Impression | CrossPromotionAd | None"));
            Assert.StartsWith("GA event GameOver | 1 | TotalSessionAttempts | 5", output[ad - 1]);
            // The first show finds the ad open. After Escape, a later show finds it inactive.
            Assert.StartsWith("show CrossPromotionAd active=True", output.First(l => l.StartsWith("show CrossPromotionAd ")));
            Assert.StartsWith("show CrossPromotionAd active=False", output.Shown("CrossPromotionAd"));
            Assert.DoesNotContain("Ad shown: interstitial", output);
        }
    }

    [Fact]
    public void BuyingFailsUnpaidAndLevelsStayLocked()
    {
        using (var run = new GameRun())
        {
            // The declined payment opens a failure box. After dismissing it, level 1 is still
            // shown with the skip box. The restore button is active and clickable, and afterwards
            // the skip box is still there, so nothing was unlocked.
            string[] output = run.Play("wait 4", "click BuyAllLevels", "wait 1", "status", "click InfoYes", "wait 1", "click NextLevel", "wait 1", "status", "click Restore", "wait 1", "status");
            Assert.Contains("Store: purchase of unlock_all_levels declined", output);
            Assert.Contains(output, l => l.StartsWith("GA event iAP | OnPurchaseFailed | OnPurchaseFailed Reason: PaymentDeclined"));
            string[] statuses = output.Statuses();
            Assert.Contains("box=InfoMessageBox:\"Purchase Failed\"", statuses[0]);
            Assert.Contains("level=1 player=(0.0, 1.0, 0.0) box=LevelUnlockMessageBox:\"Skip Level?\"", statuses[1]);
            Assert.DoesNotContain("click Restore: no active button or toggle", output);
            Assert.Contains("box=LevelUnlockMessageBox:\"Skip Level?\"", statuses[2]);
        }
    }

    [Fact]
    public void SaveWithAllLevelsUnlockedHidesTheBuyButtonAndOpensEveryLevel()
    {
        using (var run = new GameRun())
        {
            run.Play("wait 1");
            // The save is edited after the first second, before the menu is used.
            run.EditSave(data => data.AllLevelsUnlocked = true);
            // With all levels unlocked, the buy button is hidden and NextLevel reaches level 2
            // without a skip box.
            string[] output = run.Play("wait 4", "show BuyAllLevels", "click NextLevel", "wait 3", "status");
            Assert.StartsWith("show BuyAllLevels active=False", output.Shown("BuyAllLevels"));
            Assert.Contains("status level=2 player=(0.0, 1.0, 0.0)", output.Statuses()[0]);
        }
    }

    [Fact]
    public void SignInToggleAndScreensAskForSignInFirst()
    {
        using (var run = new GameRun())
        {
            // The player signs in at launch. Clicking SignIn signs out and shows a box. The first
            // Leaderboard click signs in again, so "signed in" appears twice, and only the second
            // click opens the leaderboard screen. A final SignIn signs out once more.
            string[] output = run.Play("wait 4", "show ImageSignedIn", "click SignIn", "wait 0.5", "status", "show ImageSignedIn", "show ImageSignedOut",
                "click InfoYes", "wait 1", "click Leaderboard", "click Leaderboard", "click Achievements", "click SignIn", "wait 0.5", "status");
            Assert.Contains(output, l => l.StartsWith("GA event Social | LocalPlayer | Authenticated"));
            Assert.StartsWith("show ImageSignedIn active=True", output.First(l => l.StartsWith("show ImageSignedIn ")));
            Assert.Contains("box=InfoMessageBox:\"Signed Out\\n Successfully\"", output.Statuses()[0]);
            Assert.StartsWith("show ImageSignedIn active=False", output.Shown("ImageSignedIn"));
            Assert.StartsWith("show ImageSignedOut active=True", output.Shown("ImageSignedOut"));
            Assert.Equal(2, output.Count("Social: signed in as LocalPlayer"));
            Assert.Equal(1, output.Count("Social: leaderboard screen"));
            Assert.Equal(1, output.Count("Social: achievements screen"));
            Assert.Contains("box=InfoMessageBox:\"Signed Out\\n Successfully\"", output.Statuses()[1]);
        }
    }

    [Fact]
    public void GameCenterSignatureFailsOffIos()
    {
        string reason = null;
        // Away from iOS, only the failure callback runs, with this fixed message.
        Online.GameCenterSignature.Generate((url, time, signature, salt, player, alias, bundle) => reason = "succeeded", failure => reason = failure);
        Assert.Equal("GameCenter authentication is only available for iOS", reason);
    }

    [Fact]
    public void EveryEventCarriesTheDeviceAndLinksOpen()
    {
        using (var run = new GameRun())
        {
            string[] output = run.Play("wait 4", "click StoreLink", "click FacebookLink", "click StairzLink", "click JumpyLink", "show StairzLink", "show JumpyLink", "show StoreLink");
            // The device value is the second " | " field of the launch summary, and every
            // analytics line must end with cd2 set to it.
            string device = output.First(l => l.StartsWith("GA event AppLaunch-Summary")).Split(" | ")[1];
            Assert.All(output.Where(l => l.StartsWith("GA event ")), l => Assert.EndsWith("cd2=" + device, l));
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=YOUR_MAZIT_PACKAGE_ID", output);
            Assert.Contains("OpenURL https://www.facebook.com/peltenix", output);
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=YOUR_STAIRZ_PACKAGE_ID", output);
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=YOUR_JUMPY_PACKAGE_ID", output);
            // Two of the links are hidden while the store link stays active.
            Assert.StartsWith("show StairzLink active=False", output.Shown("StairzLink"));
            Assert.StartsWith("show JumpyLink active=False", output.Shown("JumpyLink"));
            Assert.StartsWith("show StoreLink active=True", output.Shown("StoreLink"));
        }
    }
}
