/*
 * Manages one AdMob interstitial at a time for the current platform's unit ID. RequestInterstitial
 * recreates the ad object and starts a load, unless an ad is already loaded or IsLocked is set.
 * ShowInterstitial shows a loaded ad and locks; otherwise it requests a new one. The closed
 * handler unlocks, restores sound, counts the view in GameData and requests the next ad, so after
 * the first request an ad stays in the pipeline. The opening handler mutes sound and logs the
 * impression.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
public class Interstitial
{
    #region Members

    private InterstitialAd m_Interstitial;
    private string m_PlaceIdAndroid;
    private string m_PlaceIdIOS;
    private string m_AdUnityId;
    private string m_DebugAdUnityAndroid = "ca-app-pub-3940256099942544/1033173712";
    private string m_DebugAdUnityIOS = "ca-app-pub-3940256099942544/4411468910";

    #endregion

    #region Public Members

    /// <summary>
    /// True from Show until the closed or failed-to-load handler runs. While it is set,
    /// RequestInterstitial does nothing, so no new object replaces the ad on screen.
    /// </summary>
    public bool IsLocked = false;
    public string MediationAdapterClassName = "None";

    #endregion

    #region Ctor

    public Interstitial(string i_PlaceIDAndroid, string i_PlaceIDIos, bool i_TestAds = false)
    {
        m_PlaceIdAndroid = i_TestAds == false ? i_PlaceIDAndroid : m_DebugAdUnityAndroid;
        m_PlaceIdIOS = i_TestAds == false ? i_PlaceIDIos : m_DebugAdUnityIOS;
        // Every non-iPhone platform uses the Android ID, with the debug IDs substituted when
        // i_TestAds is true.
        m_AdUnityId = Application.platform == RuntimePlatform.IPhonePlayer ? m_PlaceIdIOS : m_PlaceIdAndroid;
    }
    #endregion

    #region Public Methods

    public void CreateInterstitial()
    {
        try
        {
            // The previous ad object is destroyed before it is replaced, so each call leaves only
            // one live ad object.
            if (m_Interstitial != null)
            {
                m_Interstitial.Destroy();
            }
            m_Interstitial = new InterstitialAd(m_AdUnityId);
            // Handlers are attached to every new object because each InterstitialAd has its own
            // events.
            m_Interstitial.OnAdLoaded += new EventHandler<EventArgs>(HandleOnInterstitialLoaded);
            m_Interstitial.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(HandleOnInterstitialFailedToLoad);
            m_Interstitial.OnAdOpening += new EventHandler<EventArgs>(HandleOnInterstitialOpened);
            m_Interstitial.OnAdClosed += new EventHandler<EventArgs>(HandleOnInterstitialClosed);
        }
        catch (Exception ex)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "Interstitial-Ctor", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }
    public void RequestInterstitial()
    {
        try
        {
            if (IsLocked == false)
            {
                // A loaded ad is kept. A missing or unloaded one is replaced, which also discards
                // any earlier object still loading.
                if (m_Interstitial == null || m_Interstitial.IsLoaded() == false)
                {
                    CreateInterstitial();
                    AdRequest request = new AdRequest.Builder().Build();
                    m_Interstitial.LoadAd(request);
                    Debug.LogError("Requesting Interstitial");
                }
            }
        }
        catch (Exception ex)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "Interstitial-RequestInterstitial", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }
    }
    public void ShowInterstitial()
    {
        try
        {
            Debug.LogError(string.Format("Show Interstitial, IsLoaded: {0}", m_Interstitial.IsLoaded()));
            if (m_Interstitial.IsLoaded())
            {
                IsLocked = true;
                m_Interstitial.Show();
            }
            else
            {
                // With nothing loaded, the show call becomes a request, so the caller gets no ad
                // this time but a later call may.
                RequestInterstitial();
            }
        }
        catch (Exception ex)
        {
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "Interstitial-ShowInterstitial", string.Format("{0}-{1}", ex.Message, ex.StackTrace), 0);
        }

    }
    #endregion

    #region Interstitial callback handlers

    public void HandleOnInterstitialLoaded(object sender, EventArgs args)
    {
        MediationAdapterClassName = m_Interstitial.MediationAdapterClassName();
        // An empty adapter name from the SDK is recorded as "AdMob". The opening handler later
        // uses this value for the impression event.
        MediationAdapterClassName = string.IsNullOrEmpty(MediationAdapterClassName) == true ? "AdMob" : MediationAdapterClassName;
        Debug.LogError(string.Format("Interstitial Loaded event received - {0}", MediationAdapterClassName));
    }
    public void HandleOnInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Clears the lock so a later request can retry.
        IsLocked = false;
        Debug.LogError(string.Format("Interstitial Failed to load event received with message: {0}", args.Message));
        Singleton<GameManager>.Instance.LogEvent("InterstitialFailedToLoad", "Reason", args.Message);
    }
    public void HandleOnInterstitialOpened(object sender, EventArgs args)
    {
        Singleton<SoundManager>.Instance.SetMute(true);
        Debug.LogError(string.Format("Interstitial opened event received - {0}", MediationAdapterClassName));
        Singleton<GameManager>.Instance.LogEvent("Impression", "Interstitial", MediationAdapterClassName);
    }
    public void HandleOnInterstitialClosed(object sender, EventArgs args)
    {
        IsLocked = false;
        Singleton<SoundManager>.Instance.RevertMute();
        // Each closed ad increments the persistent counter and saves immediately.
        Singleton<DataManager>.Instance.GameData.TotalInterstitialWatched++;
        Singleton<DataManager>.Instance.Save();
        Debug.LogError("Interstitial closed event received");
        // Starts loading the next ad right after the counter is saved. IsLocked was cleared above,
        // so the request is not blocked.
        RequestInterstitial();
    }
    public bool IsLoaded()
    {
        bool result = false;
        // Before the first request the field is null, and that case is reported as not loaded.
        if (m_Interstitial != null)
        {
            result = m_Interstitial.IsLoaded();
        }
        return result;
    }
    public void Destroy()
    {
        if (m_Interstitial != null)
        {
            m_Interstitial.Destroy();
        }
    }
    #endregion
}
