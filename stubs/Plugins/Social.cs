// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and the Google
// Play Games plug-in (GooglePlayGames): a local player who signs in when asked, with achievements
// and scores kept in memory and printed.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
        public string userName => "LocalPlayer";

        /// <summary>
        /// Sign-in always succeeds here, and the callback gets true within the same call; on a
        /// device, Unity's social platform can refuse sign-in and answers on a later frame.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Console.WriteLine("Social: signed in as " + userName);
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal static readonly LocalUser s_User = new LocalUser();
        internal static readonly HashSet<string> s_Achievements = new HashSet<string>();

        public static ILocalUser localUser => s_User;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (progress >= 100) s_Achievements.Add(achievementID);
            Console.WriteLine($"Social: achievement {achievementID} {progress}");
            callback?.Invoke(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine($"Social: score {score} on {board}");
            callback?.Invoke(true);
        }

        public static void ShowAchievementsUI() => Console.WriteLine("Social: achievements screen");
        public static void ShowLeaderboardUI() => Console.WriteLine("Social: leaderboard screen");
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class PlatformUtils
    {
        /// <summary>
        /// This stub always gives true, even off an Android device, where the plug-in reports no
        /// support.
        /// </summary>
        public static bool Supported => true;
    }
}

namespace GooglePlayGames
{
    public class Achievement
    {
        public string Id { get; internal set; }
        public bool IsUnlocked => UnityEngine.Social.s_Achievements.Contains(Id);
    }

    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }
        public static PlayGamesPlatform Activate() => Instance;
        public void SetDefaultLeaderboardForUI(string leaderboardId) { }
        public Achievement GetAchievement(string achievementId) => new Achievement { Id = achievementId };

        public void SignOut()
        {
            UnityEngine.Social.s_User.authenticated = false;
            Console.WriteLine("Social: signed out");
        }
    }
}
