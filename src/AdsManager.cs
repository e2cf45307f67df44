/*
 * Creates and drives a banner, an interstitial and a rewarded-video wrapper from one manager
 * object. Awake starts the mobile ads SDK with the app id for the current platform, builds the
 * three wrappers, and requests the banner and the interstitial. Update then checks their load
 * state on a growing interval, re-requests whichever is missing and widens the wait. A successful
 * check, or any show call, resets the interval to its Inspector value. Exceptions are sent to the
 * GameManager's GA log instead of being rethrown.
 */
using UnityEngine;

public class AdsManager : Singleton<AdsManager>
{
    /*==================================================================================*/
    #region Inspector
    public string AppIdAndroid = "YOUR_ADMOB_ANDROID_APP_ID";
    public string AppIdIOS = "YOUR_ADMOB_IOS_APP_ID";

    public string BannerPlaceIDAndroid = "YOUR_ADMOB_ANDROID_BANNER_ID";
    public string BannerPlaceIdIOS = "YOUR_ADMOB_IOS_BANNER_ID";

    public string InterstitialPlaceIDAndroid = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
    public string InterstitialPlaceIdIOS = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";

    public string UnityRewardPlaceIDAndroid = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
    public string UnityRewardPlaceIdIOS = "YOUR_UNITY_ADS_IOS_GAME_ID";

    public bool IsTestAds = false;
    public bool IsLoggingEnabledInEditor = false;
    /// <summary>
    /// Seconds between load checks in Update. Each failed check adds 15, capped at 120, so a start
    /// of 15 runs 30, 45 … 120.
    /// </summary>
    [Tooltip("How long to check if an Ad was loaded successfully")]
    public int AdsKeepAlive = 15;

    public Banner Banner;
    public Interstitial Interstitial;
    public UnityVideo Video;

    // Cross promotion
    public GameObject CrossPromotionAd;
    #endregion

    /*==================================================================================*/
    #region Event
    public System.Action OnBannerShown;
    public System.Action OnBannerHidden;
    #endregion

    /*==================================================================================*/
    #region Private Members
    private int m_AdsKeepAliveOrginal;
    /// <summary>
    /// Cleared by any exception in the polling block. After that, checks and re-requests stop for
    /// the object's life, but the banner's OnUpdate still runs.
    /// </summary>
    private bool m_IsUpdateEnabled = true;
    /// <summary>
    /// Seconds gathered since the last load check; set back to zero each time a check fires.
    /// </summary>
    private float m_TimePassed;
    #endregion

    /*==================================================================================*/
    #region MonoBehavior

    public override void Awake()
    {
        base.Awake();

        try
        {
            // Saved before anything can change AdsKeepAlive, so every reset returns to the
            // Inspector value.
            m_AdsKeepAliveOrginal = AdsKeepAlive;
            // Only the iPhone player gets the iOS id; every other platform, the editor included,
            // passes the Android id.
            GoogleMobileAds.Api.MobileAds.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? AppIdIOS : AppIdAndroid);

            Banner = new Banner(BannerPlaceIDAndroid, BannerPlaceIdIOS, IsTestAds);
            Video = new UnityVideo(UnityRewardPlaceIDAndroid, UnityRewardPlaceIdIOS, IsTestAds);
            Interstitial = new Interstitial(InterstitialPlaceIDAndroid, InterstitialPlaceIdIOS, IsTestAds);

            // Only the banner and the interstitial are requested here; the video wrapper is just
            // constructed.
            Banner.RequestBannerAndShow();
            Interstitial.RequestInterstitial();
        }
        catch (System.Exception ex)
        {
            // The object survives a failed Awake. A wrapper left unassigned makes the first check
            // in Update throw, and that catch then turns the polling off.
            Singleton<GameManager>.Instance.GA.LogEvent("Exception", "AdsManager-Awake", string.Format("{0}-{1}", ex.Message, ex.StackTrace));
            Debug.LogError(ex.Message + " " + ex.StackTrace);
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (Banner != null)
        {
            // Runs on both gaining and losing focus, putting the banner back at the bottom each
            // time.
            Banner.SetBottomPosition();
        }
    }

    private void Update()
    {
        if (Banner != null)
        {
            Banner.OnUpdate();
        }

        if (m_IsUpdateEnabled)
        {
            try
            {
                m_TimePassed += Time.deltaTime;

                // The comparison is strict, so with 15 the first check comes on the first frame
                // past 15 seconds.
                if (m_TimePassed > AdsKeepAlive)
                {
                    m_TimePassed = 0;

                    bool bannerLoaded = Banner.IsLoaded();
                    bool interstitialLoaded = Interstitial.IsLoaded();
                    bool videoLoaded = Video.IsLoaded();

                    // The interval goes back to its original value only when both the banner and
                    // the interstitial report loaded.
                    if (bannerLoaded && interstitialLoaded)
                    {
                        AdsKeepAlive = m_AdsKeepAliveOrginal;
                    }
                    else
                    {
                        if (!bannerLoaded) Banner.RequestBannerAndShow();
                        if (!interstitialLoaded) Interstitial.RequestInterstitial();

                        // Example: starting at 15, seven failed checks in a row reach 120, and
                        // later failures stay there.
                        AdsKeepAlive = Mathf.Clamp(AdsKeepAlive + 15, 0, 120);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Singleton<GameManager>.Instance.GA.LogEvent("Exception", "AdsManager-Update (Severe)", string.Format("{0}-{1}", ex.Message, ex.StackTrace));
                m_IsUpdateEnabled = false;
            }
        }
    }
    #endregion

    /*==================================================================================*/
    #region Ads Control
    public void ShowInterstitial()
    {
        if (Interstitial != null)
        {
            Interstitial.ShowInterstitial();
        }
        // Reset even when Interstitial is null, so the next check waits the original interval.
        AdsKeepAlive = m_AdsKeepAliveOrginal;
    }

    public void ShowRewardVideo()
    {
        ShowRewardVideo(null);
    }

    public void ShowRewardVideo(System.Action<string> i_Callback)
    {
        if (Video != null)
        {
            // The callback is passed through unchanged, so the parameterless overload hands the
            // wrapper a null.
            Video.ShowReward(i_Callback);
        }
        AdsKeepAlive = m_AdsKeepAliveOrginal;
    }

    public void ShowCrossPromotionAd()
    {
        Singleton<GameManager>.Instance.LogEvent("Impression", "CrossPromotionAd", "None");
        // The impression is logged before the promotion object is activated.
        CrossPromotionAd.SetActiveRecursivelyF(true);
    }

    #endregion

    /*==================================================================================*/
    #region Exit Functions

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (Interstitial != null)
        {
            Interstitial.Destroy();
        }

        if (Banner != null)
        {
            Banner.Destroy();
        }
    }

    #endregion
}
