/*
 * Wraps one bottom-anchored, smart-size AdMob banner. The constructor picks the unit ID for the
 * running platform and subscribes the handlers. RequestBannerAndShow starts a load. The load
 * handler records the mediation adapter, logs an impression through GameManager, marks the banner
 * loaded and re-anchors it. The owner calls OnUpdate once per frame, which re-applies the bottom
 * position about every five seconds, and calls Destroy to release the native view.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
using DG.Tweening;
public class Banner
{
    #region Members

    private BannerView m_Banner;
    private string m_PlaceIdAndroid;
    private string m_PlaceIdIOS;
    private string m_AdUnityId;
    private string m_DebugAdUnityAndroid = "ca-app-pub-3940256099942544/6300978111";
    private string m_DebugAdUnityIOS = "ca-app-pub-3940256099942544/2934735716";
    /// <summary>
    /// Set true by the loaded handler and false by the failed handler. It starts false, so IsLoaded
    /// reports false until the first successful load.
    /// </summary>
    private bool m_IsLoaded;
    /// <summary>
    /// Seconds accumulated by OnUpdate since the last position reset.
    /// </summary>
    private float m_TimePassed;

    #endregion

    #region Public Members

    /// <summary>
    /// Adapter name reported by the SDK on load. It stays "None" until the first load, and an empty
    /// report is stored as "AdMob".
    /// </summary>
    public string MediationAdapterClassName = "None";

    #endregion

    #region Ctor

    public Banner(string i_PlaceIDAndroid, string i_PlaceIDIos, bool i_TestAds = false)
    {
        // When i_TestAds is true, the fixed debug IDs in the fields above replace the IDs passed
        // by the caller.
        m_PlaceIdAndroid = i_TestAds == false ? i_PlaceIDAndroid : m_DebugAdUnityAndroid;
        m_PlaceIdIOS = i_TestAds == false ? i_PlaceIDIos : m_DebugAdUnityIOS;
        // Every platform other than the iPhone player, including the editor, uses the Android ID.
        m_AdUnityId = Application.platform == RuntimePlatform.IPhonePlayer ? m_PlaceIdIOS : m_PlaceIdAndroid;
        m_Banner = new BannerView(m_AdUnityId, AdSize.SmartBanner, AdPosition.Bottom);
        // Handlers are attached right after the view is created, so they are in place before
        // RequestBannerAndShow triggers the first load.
        m_Banner.OnAdLoaded += new EventHandler<EventArgs>(HandleOnAdLoaded);
        m_Banner.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(HandleOnAdFailedToLoad);
        m_Banner.OnAdOpening += new EventHandler<EventArgs>(HandleOnAdOpened);
        m_Banner.OnAdClosed += new EventHandler<EventArgs>(HandleOnAdClosed);
    }
    #endregion

    #region Public Methods
    public void RequestBannerAndShow()
    {
        try
        {
            AdRequest request = new AdRequest.Builder().Build();
            m_Banner.LoadAd(request);
            Debug.LogError("Requesting Banner");
        }
        catch (Exception ex)
        {
            // Exceptions thrown during the request are reported to analytics and not rethrown.
            // Load failures that happen later arrive through HandleOnAdFailedToLoad.
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "Banner-RequestBannerAndShow", string.Format("{0}-{1}",ex.Message, ex.StackTrace), 0);
        }
    }
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        MediationAdapterClassName = m_Banner.MediationAdapterClassName();
        MediationAdapterClassName = string.IsNullOrEmpty(MediationAdapterClassName) == true ? "AdMob" : MediationAdapterClassName;
        Debug.LogError(string.Format("Banner Loaded event received - {0}", MediationAdapterClassName));
        Singleton<GameManager>.Instance.LogEvent("Impression", "Banner", MediationAdapterClassName);
        m_IsLoaded = true;
        SetBottomPosition();
    }
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {        
        Debug.LogError(string.Format("Banner failed to load: {0}", args.Message));
        Singleton<GameManager>.Instance.LogEvent("BannerFailedToLoad", "Reason", args.Message);
        m_IsLoaded = false;
    }
    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        Debug.LogError("Banner Opened event received");
    }
    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        Debug.LogError("Banner Closed event received");
    }
    public bool IsLoaded()
    {
        return m_IsLoaded;
    }
    public void SetBottomPosition()
    {
        m_Banner.SetPosition(AdPosition.Bottom);
    }
    public void OnUpdate()
    {
        m_TimePassed += Time.deltaTime;
        // For example, at 60 frames per second deltaTime is about 0.0167, so the total passes 5
        // after roughly 300 frames. Resetting to 0 rather than subtracting 5 drops the small
        // overshoot.
        if (m_TimePassed > 5)
        {
            SetBottomPosition();
            m_TimePassed = 0;
        }
    }
    public void Destroy()
    {
        if (m_Banner != null)
        {
            m_Banner.Destroy();
        }
    }
    #endregion
}
