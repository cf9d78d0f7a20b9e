// Stand-in for the Google Mobile Ads (AdMob) SDK: in-process interstitial and rewarded video ads.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static bool ready;

        public static void Initialize(string appId) { ready = true; }

        public static void Reset()
        {
            ready = false;
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }

        internal static void Load(string id, Action loaded, Action<string> failed)
        {
            string why = !ready ? "SDK not initialised" : Regex.IsMatch(id ?? "", @"^ca-app-pub-\d+/\d+$") ? null : "Bad ad unit id: " + id;
            Engine.Later(() => { if (why == null) loaded(); else failed(why); });
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class InterstitialAd
    {
        readonly string id;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { id = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Load(id, () => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                m => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = m }));
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Engine.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        internal RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            MobileAds.Load(adUnitId, () => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                m => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = m }));
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Engine.Later(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
