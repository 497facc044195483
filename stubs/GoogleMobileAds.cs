// Stand-in for the Google Mobile Ads (AdMob) plugin (GoogleMobileAds.Api): ads load at once and blank, banners show and hide, an interstitial shows once per load, a rewarded video plays to its end and rewards. Prints "[ads] ...".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public int Width { get; }
        public int Height { get; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdRequest
    {
        public List<string> TestDevices { get; } = new List<string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddTestDevice(string deviceId) { request.TestDevices.Add(deviceId); return this; }
            public AdRequest Build() { return request; }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        readonly string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        static readonly List<BannerView> shown = new List<BannerView>();
        static BannerView() { Engine.Resetting += () => shown.Clear(); }
        public static IReadOnlyList<BannerView> Shown { get { return shown; } }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        /// <summary>
        /// Loading finishes at once and always succeeds here, so OnAdFailedToLoad is never raised.
        /// The plugin loads over the network and reports the result later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Engine.Log("[ads] banner loaded (" + adUnitId + ")");
            Show();
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!loaded || shown.Contains(this)) return;
            shown.Add(this);
            Engine.Log("[ads] banner shown");
        }

        public void Hide()
        {
            if (shown.Remove(this)) Engine.Log("[ads] banner hidden");
        }

        public void Destroy()
        {
            Hide();
            loaded = false;
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public static int ShownCount { get; private set; }
        static InterstitialAd() { Engine.Resetting += () => ShownCount = 0; }

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Engine.Log("[ads] interstitial loaded (" + adUnitId + ")");
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>
        /// This stub raises no opening or closing events. The plugin's interstitial stays on screen
        /// until the user closes it.
        /// </summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            ShownCount++;
            Engine.Log("[ads] interstitial shown and closed");
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        static RewardBasedVideoAd() { Engine.Resetting += () => instance = null; }
        bool loaded;
        string adUnitId;

        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = true;
            Engine.Log("[ads] rewarded video loaded (" + adUnitId + ")");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Engine.Log("[ads] rewarded video played to its end (" + adUnitId + ")");
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward type and amount are fixed here, while the plugin passes the values set
            // for the ad unit.
            OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class NativeContentAd { }

    public class NativeAppInstallAd
    {
        readonly Texture2D icon = new Texture2D(128, 128), adChoices = new Texture2D(32, 32);
        readonly List<Texture2D> images = new List<Texture2D> { new Texture2D(320, 180) };

        public Texture2D GetIconTexture() { return icon; }
        public Texture2D GetAdChoicesLogoTexture() { return adChoices; }
        public List<Texture2D> GetImageTextures() { return images; }
        /// <summary>
        /// The text getters return empty strings here. The plugin returns the ad's own headline,
        /// body, call to action and store.
        /// </summary>
        public string GetHeadlineText() { return string.Empty; }
        public string GetBodyText() { return string.Empty; }
        public string GetCallToActionText() { return string.Empty; }
        public string GetStore() { return string.Empty; }
        /// <summary>
        /// This stub only checks for null, while the plugin registers the object so that taps on it
        /// count as ad clicks.
        /// </summary>
        public bool RegisterIconImageGameObject(GameObject gameObject) { return gameObject != null; }
    }

    public class NativeAppInstallAdEventArgs : EventArgs
    {
        public NativeAppInstallAd nativeAd;
    }

    public class NativeContentAdEventArgs : EventArgs
    {
        public NativeContentAd nativeAd;
    }

    public class AdLoader
    {
        readonly string adUnitId;
        readonly bool appInstall, content;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<NativeAppInstallAdEventArgs> OnNativeAppInstallAdLoaded;
        public event EventHandler<NativeContentAdEventArgs> OnNativeContentAdLoaded;

        AdLoader(Builder b) { adUnitId = b.AdUnitId; appInstall = b.AppInstall; content = b.Content; }

        public class Builder
        {
            internal string AdUnitId;
            internal bool AppInstall, Content;
            public Builder(string adUnitId) { AdUnitId = adUnitId; }
            public Builder ForNativeAppInstallAd() { AppInstall = true; return this; }
            public Builder ForNativeContentAd() { Content = true; return this; }
            public AdLoader Build() { return new AdLoader(this); }
        }

        public void LoadAd(AdRequest request)
        {
            if (appInstall)
            {
                Engine.Log("[ads] native app install ad loaded (" + adUnitId + ")");
                OnNativeAppInstallAdLoaded?.Invoke(this, new NativeAppInstallAdEventArgs { nativeAd = new NativeAppInstallAd() });
            }
            else if (content)
            {
                Engine.Log("[ads] native content ad loaded (" + adUnitId + ")");
                OnNativeContentAdLoaded?.Invoke(this, new NativeContentAdEventArgs { nativeAd = new NativeContentAd() });
            }
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad format requested" });
        }
    }
}
