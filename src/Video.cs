/*
 * Wraps the shared AdMob rewarded video instance. The constructor selects the platform unit ID and
 * attaches six handlers. RequestRewardedVideo loads a video unless IsLocked is set. ShowReward
 * stores the caller's callback, then shows a loaded video or shows a message box and requests one.
 * The rewarded handler counts the view, saves and invokes the callback with the mediation adapter
 * name. The closed handler unlocks, restores sound and schedules the next request three seconds
 * later, so IsLocked spans from Show to close or load failure.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using DG.Tweening;
using System;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class Video
{
    #region Member

    private RewardBasedVideoAd m_RewardVideo;
    private string m_PlaceIdAndroid;
    private string m_PlaceIdIOS;
    private string m_AdUnityId;
    private string m_DebugAdUnityAndroid = "ca-app-pub-3940256099942544/5224354917";
    private string m_DebugAdUnityIOS = "ca-app-pub-3940256099942544/1712485313";
    /// <summary>
    /// Replaced on every ShowReward call, even when no video is loaded, and cleared after a reward
    /// is delivered.
    /// </summary>
    private System.Action<string> m_RewardCallBackAction;
    private Action Callback;
    #endregion

    #region Public Members

    public bool IsLocked = false;
    public string MediationAdapterClassName = "None";

    #endregion

    #region Ctor

    public Video(string i_PlaceIDAndroid, string i_PlaceIDIos, bool i_TestAds = false)
    {
        m_PlaceIdAndroid = i_TestAds == false ? i_PlaceIDAndroid : m_DebugAdUnityAndroid;
        m_PlaceIdIOS = i_TestAds == false ? i_PlaceIDIos : m_DebugAdUnityIOS;
        // Every non-iPhone platform uses the Android ID, with the debug IDs substituted when
        // i_TestAds is true.
        m_AdUnityId = Application.platform == RuntimePlatform.IPhonePlayer ? m_PlaceIdIOS : m_PlaceIdAndroid;
        // RewardBasedVideoAd.Instance is the shared instance, so the handlers below attach to its
        // events, not to a per-object ad.
        m_RewardVideo = RewardBasedVideoAd.Instance;
        m_RewardVideo.OnAdLoaded += new EventHandler<EventArgs>(HandleRewardBasedVideoLoaded);
        m_RewardVideo.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(HandleRewardBasedVideoFailedToLoad);
        m_RewardVideo.OnAdOpening += new EventHandler<EventArgs>(HandleRewardBasedVideoOpened);
        m_RewardVideo.OnAdStarted += new EventHandler<EventArgs>(HandleRewardBasedVideoStarted);
        m_RewardVideo.OnAdRewarded += new EventHandler<Reward>(HandleRewardBasedVideoRewarded);
        m_RewardVideo.OnAdClosed += new EventHandler<EventArgs>(HandleRewardBasedVideoClosed);
    }

    #endregion

    #region Public Methods

    public void ShowReward(System.Action<string> i_Callback)
    {
        try
        {
            // The callback is stored before the loaded check, so a call made while nothing is
            // loaded still replaces any earlier callback.
            m_RewardCallBackAction = null;
            m_RewardCallBackAction = i_Callback;

            if (m_RewardVideo.IsLoaded() == true)
            {
                // Locking here blocks RequestRewardedVideo while the video plays, until the closed
                // or failed handler clears the lock.
                IsLocked = true;
                m_RewardVideo.Show();
            }
            else
            {
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("No video available\nTry again later");
                // A load is started so a later ShowReward can succeed.
                RequestRewardedVideo();
            }

        }
        catch (Exception ex)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "Video-ShowReward", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }
    public void RequestRewardedVideo()
    {
        try
        {
            if (IsLocked == false)
            {
                Debug.LogError("Requesting Reward Video");
                AdRequest request = new AdRequest.Builder().Build();
                // The unit ID is passed with each load because the shared instance is not created
                // for one ID.
                m_RewardVideo.LoadAd(request, m_AdUnityId);
            }
            else
            {
                Debug.LogError("Requesting Reward Video is LOCKED");
            }
        }
        catch (Exception ex)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "Video-RequestRewardedVideo", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }

    #endregion

    #region Reward Video Callback Handlers

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        MediationAdapterClassName = m_RewardVideo.MediationAdapterClassName();
        // An empty adapter name is recorded as "AdMob". The started, closed and rewarded handlers
        // later report this value.
        MediationAdapterClassName = string.IsNullOrEmpty(MediationAdapterClassName) == true ? "AdMob" : MediationAdapterClassName;
        Debug.LogError("Video Loaded event received - " + MediationAdapterClassName);
    }
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Clears the lock so a failure does not block later requests.
        IsLocked = false;
        Debug.LogError(string.Format("Video Failed to load event received with message: {0}", args.Message));
        Singleton<GameManager>.Instance.LogEvent("VideoFailedToLoad", "Reason", args.Message);
    }
    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        // The closed handler undoes this through RevertMute.
        Singleton<SoundManager>.Instance.SetMute(true);
        Debug.LogError(string.Format("Video opened event received, Locked: {0}", IsLocked));
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.LogError("Video started event received - " + MediationAdapterClassName);
        Singleton<GameManager>.Instance.LogEvent("Impression", "VideoMediatorStart", MediationAdapterClassName);
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // The lock must be cleared before the delayed request, which does nothing while IsLocked
        // is true.
        IsLocked = false;
        Singleton<SoundManager>.Instance.RevertMute();
        Debug.LogError(string.Format("Video closed event received, Locked: {0}", IsLocked));
        Singleton<GameManager>.Instance.LogEvent("Impression", "VideoMediatorClosed", MediationAdapterClassName);
        // A DOTween delayed call waits 3 seconds, then requests the next video. The true argument
        // makes the delay ignore Time.timeScale, so a paused game still reloads.
        DOVirtual.DelayedCall(3, RequestRewardedVideo, true);
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Debug.LogError("Video rewarded event received");
        Singleton<GameManager>.Instance.LogEvent("Impression", "VideoMediatorRewarded", MediationAdapterClassName);
        Singleton<DataManager>.Instance.GameData.TotalVideosWatched++;
        Singleton<DataManager>.Instance.Save();
        string type = args.Type;
        double amount = args.Amount;

        // Gives the caller the adapter name captured at load time. The callback is then cleared,
        // so it runs once per ShowReward.
        m_RewardCallBackAction.InvokeSafe(MediationAdapterClassName);
        m_RewardCallBackAction = null;
    }

    public bool IsLoaded()
    {
        // Delegates to the shared instance, so the result reflects any load on that instance.
        return m_RewardVideo.IsLoaded();
    }
    #endregion
}
