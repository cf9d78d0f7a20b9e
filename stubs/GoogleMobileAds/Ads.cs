// Stand-in for the Google Mobile Ads (AdMob) SDK: in-process interstitial and rewarded video ads.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static bool ready;

        public static void Initialize(string appId) { ready = true; }

        public static void Reset()
        {
            ready = false;
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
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

    // What both ad kinds share: loading by ad unit id, and being used up when shown.
    public class Ad
    {
        protected bool loaded, destroyed;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected void Load(string id)
        {
            string why = !MobileAds.ready ? "SDK not initialised" : Regex.IsMatch(id ?? "", @"^ca-app-pub-\d+/\d+$") ? null : "Bad ad unit id: " + id;
            Engine.Later(() =>
            {
                if (destroyed) return;
                if (why != null) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = why });
                else { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
            });
        }

        public bool IsLoaded() { return loaded; }

        // A destroyed ad answers nothing more and can't be shown.
        public void Destroy() { destroyed = true; loaded = false; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            // Closes on the next frame without showing anything; the real SDK reports closing only
            // when the user dismisses the full-screen ad.
            Engine.Later(() => { Pay(); OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }

        protected virtual void Pay() { }
    }

    public class InterstitialAd : Ad
    {
        readonly string id;
        public InterstitialAd(string adUnitId) { id = adUnitId; }
        public void LoadAd(AdRequest request) { Load(id); }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;

        internal RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId) { Load(adUnitId); }

        /// <summary>
        /// The reward is always one unit of type Reward here; the real SDK reports the reward set
        /// for the ad unit.
        /// </summary>
        protected override void Pay() { OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 }); }
    }
}
