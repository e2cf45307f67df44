/*
 * Shows rewarded videos through Unity Ads for one fixed placement. The constructor picks the
 * platform's ID and initializes the Advertisement SDK with it. ShowReward stores the caller's
 * callback and shows the placement only when it is ready; otherwise it shows a message box and
 * logs a no-fill event. The result handler counts a finished video in GameData, saves, and invokes
 * the stored callback with "UnityAds". Skipped and failed results are only logged.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using DG.Tweening;
using System;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class UnityVideo
{
    #region Private Members

    private string m_PlaceIdAndroid;
    private string m_PlaceIdIOS;
    /// <summary>
    /// Callback for the current show. It is cleared after a Finished result, so one stored callback
    /// yields at most one reward.
    /// </summary>
    private System.Action<string> m_RewardCallBackAction;
    private string m_GameId;
    private Action Callback;
    private string m_DebugAdUnityAndroid = "ca-app-pub-3940256099942544/5224354917";
    private string m_DebugAdUnityIOS = "ca-app-pub-3940256099942544/1712485313";
    /// <summary>
    /// Placement name used for both the readiness check and Show.
    /// </summary>
    private string m_PlacementId = "rewardedVideo";

    #endregion

    #region Public Members

    public bool IsLocked;
    public string MediationAdapterClassName = "UnityAds";
    #endregion

    #region Ctor
    public UnityVideo(string i_PlaceIDAndroid, string i_PlaceIDIos, bool i_TestAds = false)
    {
        m_PlaceIdAndroid = i_TestAds == false ? i_PlaceIDAndroid : m_DebugAdUnityAndroid;
        m_PlaceIdIOS = i_TestAds == false ? i_PlaceIDIos : m_DebugAdUnityIOS;
        // The chosen ID, with test IDs substituted when i_TestAds is true, becomes the game ID for
        // Advertisement.Initialize. Every non-iPhone platform takes the Android one.
        m_GameId = Application.platform == RuntimePlatform.IPhonePlayer ? m_PlaceIdIOS : m_PlaceIdAndroid;
        Advertisement.Initialize(m_GameId);
    }
    #endregion

    #region Public Methods
    public void ShowReward(System.Action<string> i_Callback)
    {
        try
        {
            if (IsLoaded() == true)
            {
                m_RewardCallBackAction = null;
                // The callback must be stored before Show because the result arrives later through
                // HandleShowResult.
                m_RewardCallBackAction = i_Callback;

                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;

                Advertisement.Show(m_PlacementId, options);
            }
            else
            {
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("No video available\nTry again later");
                Singleton<GameManager>.Instance.LogEvent("UnityVideoFailedToLoad", "Reason", "No-Fill");
            }
        }
        catch (Exception ex)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "Video-ShowReward", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }
    #endregion

    #region Private Methods   

    private void HandleShowResult(ShowResult i_Result)
    {
        if (i_Result == ShowResult.Finished)
        {
            Debug.LogError("Video rewarded event received");
            Singleton<GameManager>.Instance.LogEvent("Impression", "UnityVideoRewarded", "None");
            Singleton<DataManager>.Instance.GameData.TotalVideosWatched++;
            Singleton<DataManager>.Instance.Save();

            m_RewardCallBackAction.InvokeSafe("UnityAds");
            // Cleared after invoking, so a repeated Finished result cannot grant a second reward
            // through the same callback.
            m_RewardCallBackAction = null;
        }
        else if (i_Result == ShowResult.Skipped)
        {
            // A skipped result leaves the stored callback in place until the next ShowReward
            // replaces it.
            Debug.LogError(string.Format("Video closed event received"));
            Singleton<GameManager>.Instance.LogEvent("Impression", "UnityVideoClosed", "None");
        }
        else if (i_Result == ShowResult.Failed)
        {
            Debug.LogError(string.Format("Video Failed to load event received"));
            Singleton<GameManager>.Instance.LogEvent("Impression", "UnityVideoFailedToLoad", "None");
        }
    }
    #endregion

    #region Public Methods   
    public bool IsLoaded()
    {
        return Advertisement.IsReady(m_PlacementId);
    }
    #endregion
}
