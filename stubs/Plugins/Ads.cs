// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api) and Unity Ads
// (UnityEngine.Advertisements), with no ad network: every request is filled on a later frame, or
// fails there while the device has no network (EngineHost.NetworkOn); a shown ad opens and closes
// at once, a rewarded video finishes and rewards. Each shown ad is printed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>The ad events; a load is answered on the next frame, an ad already loaded stays so.</summary>
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        protected bool m_Loaded;
        protected bool m_Destroyed;

        protected void Load(Action onLoaded = null)
        {
            Engine.NextFrame(() =>
            {
                if (m_Destroyed) return;
                if (!EngineHost.NetworkOn)
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                    return;
                }
                m_Loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
                onLoaded?.Invoke();
            });
        }

        protected void Open(string kind)
        {
            Console.WriteLine("Ad shown: " + kind);
            m_Loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        protected void Close() => OnAdClosed?.Invoke(this, EventArgs.Empty);
        public bool IsLoaded() => m_Loaded;
        public void Destroy() => m_Destroyed = true;
        public string MediationAdapterClassName() => "AdMob";
    }

    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) => Load(() => Console.WriteLine("Ad shown: banner"));

        public void SetPosition(AdPosition position) { }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => Load();

        public void Show()
        {
            if (!m_Loaded) return;
            Open("interstitial");
            Close();
        }
    }

    public class RewardBasedVideoAd : AdBase
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) => Load();

        public void Show()
        {
            if (!m_Loaded) return;
            Open("rewarded video");
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            Close();
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool s_Ready;

        /// <summary>The first video is ready on the next frame.</summary>
        public static void Initialize(string gameId) => Engine.NextFrame(() => s_Ready = true);

        /// <summary>No video is ready while the device has no network; every placement shares one fill.</summary>
        public static bool IsReady(string placementId) => s_Ready && EngineHost.NetworkOn;

        /// <summary>The video plays to its end; the next one is ready a second later.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady(placementId))
            {
                options?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            s_Ready = false;
            Console.WriteLine("Ad shown: unity video " + placementId);
            Engine.NextFrame(() => s_Ready = true, 60);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
