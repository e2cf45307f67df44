/*
 * Drives sign-in, achievements and the leaderboard through Unity's Social API backed by Google
 * Play Games. SocialManager creates a SocialAndroid in Awake, then in Start initializes it and
 * signs in without prompts. Its public calls catch exceptions and log them to the console and to
 * analytics. It also switches the signed-in and signed-out images, and holds back one achievement
 * until the app regains focus.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialAndroid : ISocial
{
    #region ISocial

    public void LoadSocialServices()
    {
        // The platform is initialized before Activate. After Activate, Unity's Social calls, such
        // as Social.ReportProgress and Social.localUser, go through Google Play Games.
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(GooglePlayGames.BasicApi.PlayGamesClientConfiguration.DefaultConfiguration);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = Singleton<DebugManager>.Instance.IsDebugEnabled;
        GooglePlayGames.PlayGamesPlatform.Activate();
        GooglePlayGames.PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI("YOUR_LEADERBOARD_LEVELBOARD_ID");
    }

    public bool IsAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    /// <summary>
    /// Does nothing when the user is not signed in, so unlocks requested while signed out are not
    /// kept for later.
    /// </summary>
    public void AchievementUnlock(string i_AchievementID, string i_AchievementName)
    {
        if (this.IsAuthenticated())
        {
            var achivement = GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(i_AchievementID);
            // A null result means the platform does not know this ID; the call logs an error and
            // reports nothing.
            if (achivement == null)
            {
                Debug.LogError(string.Format("## Social-Achievement GetAchievement = null ## {0}  {1}", i_AchievementID, i_AchievementName));
                return;
            }

            if (!achivement.IsUnlocked)
            {
                // Progress 100 unlocks the achievement. The callback logs and records the
                // analytics event whatever the success flag is.
                Social.ReportProgress(i_AchievementID, 100.0f, (bool success) =>
                {
                    Debug.LogError(string.Format("Social-Achievement Unlocked {0}  {1}", i_AchievementID, i_AchievementName));
                    Singleton<GameManager>.Instance.LogEvent("Social-Achievement", Social.localUser.userName, i_AchievementName);
                });
            }
            else
            {
                Debug.LogError(string.Format("## Social-Achievement Already UNLOCKED ## {0}  {1}", i_AchievementID, i_AchievementName));
            }
        }
    }

    public void SignOut()
    {
        if (this.IsAuthenticated())
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    public bool IsPlayServicesAvailable()
    {
        return GooglePlayGames.OurUtils.PlatformUtils.Supported;
    }

    #endregion
}

public class SocialManager : Singleton<SocialManager>
{
    #region PUBLIC_MEMEBERS

    public GameObject ImageSignedIn;
    public GameObject ImageSignedOut;

    #endregion

    #region PRIVATE_MEMBERS

    /// <summary>
    /// Created in Awake and used by every method, so no method may be called before this Awake has
    /// run.
    /// </summary>
    private ISocial m_SocialServices;
    /// <summary>
    /// Set by UnlockSocial and cleared in OnApplicationFocus after the deferred achievement is
    /// sent.
    /// </summary>
    private bool m_UnlockSocialOnFocus;

    #endregion

    #region UNITY

    public override void Awake()
    {
        base.Awake();

        m_SocialServices = new SocialAndroid();
    }

    /// <summary>
    /// Runs in Start, after the scene's Awake calls, because LoadSocialServices uses DebugManager
    /// and GameManager.
    /// </summary>
    private void Start()
    {
        this.LoadSocialServices();
    }

    #endregion

    #region PUBLIC_METHODS

    public void LoadSocialServices()
    {
        try
        {
            if (m_SocialServices.IsPlayServicesAvailable())
            {
                m_SocialServices.LoadSocialServices();

                // Authenticate callback
                Authenticate(() =>
                {
                    Debug.LogError(string.Format("User is Authenticated: {0}", Social.localUser.authenticated));
                    Singleton<GameManager>.Instance.LogEvent("Social", Social.localUser.userName, "Authenticated");
                }, false);
            }
            else
            {
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("PlayServices\n is not available");
                Singleton<GameManager>.Instance.LogEvent("Social", "PlayServicesNotAvailable", "None");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Exception: SocialManager-Start: {0}", e.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "SocialManager-Start", string.Format("{0}-{1}", e.Message, e.StackTrace));
        }
    }

    public void Authenticate(System.Action i_Callback = null, bool i_ShowMsgBox = true)
    {
        try
        {
            if (m_SocialServices.IsPlayServicesAvailable())
            {
                // The result arrives in a callback. The images are updated for both outcomes, but
                // i_Callback runs only on success.
                Social.localUser.Authenticate((bool success) =>
                {
                    Debug.LogError(string.Format("User Authentication Status: {0}", success));
                    this.SetImagesSignedInOut(success);

                    if (success)
                    {
                        i_Callback.InvokeSafe();
                    }
                    else if (i_ShowMsgBox)
                    {
                        Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("GooglePlayServices\n Login Failed");
                    }
                });
            }
            else
            {
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("PlayServices\n is not available");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Exception: SocialManager-Authenticate: {0}", e.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "SocialManager-Authenticate", string.Format("{0}-{1}", e.Message, e.StackTrace));
        }
    }

    public void AchievementUnlock(string i_AchievementID, string i_AchievementName)
    {
        try
        {
            m_SocialServices.AchievementUnlock(i_AchievementID, i_AchievementName);
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Exception: SocialManager-AchievementUnlock: {0}", e.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "SocialManager-AchievementUnlock", string.Format("{0}-{1}", e.Message, e.StackTrace));
        }
    }

    public void LeaderboardReportScore(int i_UnlockedLevels, string i_LeaderboardID)
    {
        try
        {
            // Scores are sent only when the user is signed in; otherwise the report is dropped
            // without a message.
            if (m_SocialServices.IsAuthenticated())
            {
                Social.ReportScore(i_UnlockedLevels, i_LeaderboardID, (bool success) =>
                {
                    Debug.LogError(string.Format("Social-Leaderboard, Levels: {0}", i_UnlockedLevels));
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Exception: SocialManager-LeaderboardReportScore: {0}", e.Message));
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "SocialManager-LeaderboardReportScore", string.Format("{0}-{1}", e.Message, e.StackTrace));
        }
    }

    public void ShowAchievementsUI()
    {
        if (m_SocialServices.IsAuthenticated())
        {
            Singleton<GameManager>.Instance.LogEvent("Impression", Social.localUser.userName, "AchievementsImpression");
            Social.ShowAchievementsUI();
        }
        else
        {
            // Starts sign-in with no callback, so the achievements screen does not open after a
            // successful login.
            Authenticate();
        }
    }

    public void ShowLeaderboardUI()
    {
        if (m_SocialServices.IsAuthenticated())
        {
            Singleton<GameManager>.Instance.LogEvent("Impression", Social.localUser.userName, "LeaderboardImpression");
            Social.ShowLeaderboardUI();
        }
        else
        {
            Authenticate();
        }
    }

    public void SignOut()
    {
        if (m_SocialServices.IsAuthenticated())
        {
            Singleton<GameManager>.Instance.LogEvent("Social", Social.localUser.userName, "SignedOut");
            Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("Signed Out\n Successfully");
            // The images switch to signed out before the platform sign-out is called.
            this.SetImagesSignedInOut(false);

            m_SocialServices.SignOut();
        }
    }

    public void ToggleLogin()
    {
        if (m_SocialServices.IsAuthenticated())
        {
            this.SignOut();
        }
        else
        {
            this.Authenticate(() =>
            {
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("Logged In\n Successfully");
            });
        }
    }

    public void SetImagesSignedInOut(bool i_IsSignedIn)
    {
        if (ImageSignedIn != null) { ImageSignedIn.SetActive(i_IsSignedIn); }
        if (ImageSignedOut != null) { ImageSignedOut.SetActive(!i_IsSignedIn); }
    }

    public void UnlockSocial()
    {
        // Only raises the flag; the achievement is reported the next time the app gains focus.
        m_UnlockSocialOnFocus = true;
    }

    #endregion

    #region UNITY

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (m_UnlockSocialOnFocus)
            {
                // Calls the service directly, without AchievementUnlock's try/catch. The flag is
                // cleared only after this call returns.
                m_SocialServices.AchievementUnlock("YOUR_ACHIEVEMENT_SOCIAL_ENTHUSIASTIC_ID", "Social_Enthusiastic");
                m_UnlockSocialOnFocus = false;
            }
        }
    }

    #endregion
}
