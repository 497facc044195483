/*
 * Manages ads across scenes through the Google Mobile Ads SDK. Start requests a banner, an
 * interstitial, a rewarded video and a native ad. Static methods and events let other scripts show
 * or hide the banner and react to loads, failures and rewards. Debug text and native-ad results
 * from SDK callbacks go through a queue and a flag that Update reads on the main thread, where
 * nativeAdContainer is filled from the loaded app-install ad. An interstitial shows on every
 * interstitialLimit-th call to CountIntertitial, and the countdown is kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
using UnityEngine.UI;
using TMPro;

namespace VeltaRo
{
    public class AdMobController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance's Awake; later instances hand over their scene references and
        /// destroy themselves.
        /// </summary>
        public static AdMobController _instance;
        public string bannerAdUnitID;
        public string interstitialAdUnitId;
        public string rewardedAdUnitId;
        public string nativeAdUnitId;
        public string testDeviceID;
        /// <summary>
        /// Number of CountIntertitial calls between interstitials, and the starting count when none
        /// is saved.
        /// </summary>
        public int interstitialLimit;
        /// <summary>
        /// Calls left before the next interstitial, saved under InterstitialCount.
        /// </summary>
        [SerializeField]
        int interstitialCount;

        public AdPosition bannerPosition = AdPosition.Top;

        BannerView bannerView;
        InterstitialAd interstitial;

        RewardBasedVideoAd rewardBasedVideo;
        /// <summary>
        /// Keeps handlers from being added again to the shared rewarded-video instance on each new
        /// request.
        /// </summary>
        bool rewardBasedEventHandlersSet;

        /// <summary>
        /// Written in the SDK callback and read in Update, so it is volatile to make the change
        /// visible across threads.
        /// </summary>
        volatile bool appInstallAdLoaded;
        NativeAppInstallAd appInstallAd;
        /// <summary>
        /// Stored when a content ad loads; the display path uses only appInstallAd.
        /// </summary>
        NativeContentAd contentAd;

        public AdMobNativeAdsContainer nativeAdContainer;
        public Text debug;
        // Messages of the ad callbacks, which come on the ad SDK's thread, wait here for Update.
        readonly System.Collections.Concurrent.ConcurrentQueue<string> debugQueue = new System.Collections.Concurrent.ConcurrentQueue<string>();

        public delegate void AdFailedEventHandler();
        /// <summary>
        /// Raised when the banner fails to load.
        /// </summary>
        public static AdFailedEventHandler adFailed;

        public delegate void AdLoadedEventHandler();
        /// <summary>
        /// Raised when the banner loads, right after it is hidden.
        /// </summary>
        public static AdLoadedEventHandler adLoaded;

        public delegate void RewardAdFinishEventHandler();
        /// <summary>
        /// Raised directly from the reward callback, not through the queue.
        /// </summary>
        public static RewardAdFinishEventHandler rewardAdFinish;

        #region Properties
        public static bool IsRewardAvailable
        {
            get
            {
                // Needs a live instance whose rewardedAdUnitId was non-empty when Start ran,
                // because only RequestRewardBasedVideo sets rewardBasedVideo.
                return _instance.rewardBasedVideo.IsLoaded();
            }
        }

        public static bool RemovedAds
        {
            get
            {
                return false;
            }
            set
            {
                Debug.Log(value);
            }
        }
        #endregion

        #region Monobehavior
        void Awake()
        {
            // A copy from any later scene shows the banner, gives the persistent instance its own
            // native container and debug text, and removes itself before its Start can request
            // ads.
            if (_instance != null && _instance != this)
            {
                ShowAds();
                _instance.nativeAdContainer = nativeAdContainer;
                _instance.debug = debug;
                DestroyImmediate(gameObject);

                return;
            }
            _instance = this;
            // DontDestroyOnLoad applies to root objects, so the object is detached from its parent
            // first.
            transform.parent = null;
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            if (!RemovedAds)
            {
                RequestBanner();
                RequestInterstitial();
                RequestRewardBasedVideo();
                RequestNativeAd();
                // Restores the remaining count; with no saved value it starts at
                // interstitialLimit.
                interstitialCount = PlayerPrefs.GetInt("InterstitialCount", interstitialLimit);
            }
        }

        void Update()
        {
            // Ads call back on the SDK's thread, so the UI updates are moved to Update on the main
            // thread. Throws if the debug Text is not assigned.
            string s;
            while (debugQueue.TryDequeue(out s))
                debug.text = debug.text + s + "\n";
            if (appInstallAdLoaded)
            {
                RetrieveAppInstallAd();
            }
        }

        #endregion

        #region Ads Request
        public void RequestBanner()
        {
            // Only an exactly empty id skips the request, and the other three requests use the
            // same check.
            if (bannerAdUnitID == string.Empty) return;
            ShowDebug("Request Banner Ads");
            // A new banner is created on each request, and the loaded handler hides it until
            // ShowAds is called.
            bannerView = new BannerView(bannerAdUnitID, AdSize.Banner, bannerPosition);
            bannerView.OnAdLoaded += HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoaded;
            
            // The test device is added only to banner and interstitial requests.
            AdRequest request = new AdRequest.Builder()
                .AddTestDevice(testDeviceID)
                .Build();

            bannerView.LoadAd(request);
        }

        public void RequestInterstitial()
        {
            if (interstitialAdUnitId == string.Empty) return;
            interstitial = new InterstitialAd(interstitialAdUnitId);
            AdRequest request = new AdRequest.Builder()
                .AddTestDevice(testDeviceID)
                .Build();
            interstitial.LoadAd(request);
            ShowDebug("Request Interstitial Ads");
        }

        public void RequestRewardBasedVideo()
        {
            if (rewardedAdUnitId == string.Empty) return;
            // The SDK's shared instance, so the same object loads the next video after each show.
            rewardBasedVideo = RewardBasedVideoAd.Instance;

            if (!rewardBasedEventHandlersSet)
            {
                rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
                rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
                rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
                rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

                rewardBasedEventHandlersSet = true;
            }

            AdRequest request = new AdRequest.Builder().Build();
            rewardBasedVideo.LoadAd(request, rewardedAdUnitId);

            ShowDebug("Request Reward Based Video");
        }

        public void RequestNativeAd()
        {
            if (nativeAdUnitId == string.Empty) return;
            // One loader accepts both app-install and content native ads, and each result arrives
            // on its own handler.
            AdLoader adLoader = new AdLoader.Builder(nativeAdUnitId)
                .ForNativeAppInstallAd()
                .ForNativeContentAd()
                .Build();
            adLoader.OnAdFailedToLoad += HandleNativeAdFailedToLoad;
            adLoader.OnNativeAppInstallAdLoaded += HandleNativeAppInstallAdLoaded;
            adLoader.OnNativeContentAdLoaded += HandleNativeContentAdLoaded;
            adLoader.LoadAd(new AdRequest.Builder().Build());
            ShowDebug("Request Native Ads");
        }
        #endregion

        #region NativeAd Event
        private void HandleNativeAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            ShowDebug("Native ad failed to load: " + args.Message);
        }

        private void HandleNativeAppInstallAdLoaded(object sender, NativeAppInstallAdEventArgs args)
        {
            ShowDebug("App install ad loaded.");
            // Only stores the ad and raises the flag; Update does the Unity work.
            appInstallAd = args.nativeAd;
            appInstallAdLoaded = true;
        }

        private void HandleNativeContentAdLoaded(object sender, NativeContentAdEventArgs args)
        {
            ShowDebug("Content ad loaded.");
            contentAd = args.nativeAd;
        }

        public void CheckNativeAds()
        {
            ShowDebug("Native Container " + nativeAdContainer.gameObject.activeSelf);
        }
        #endregion

        #region Native Ads Retrieve
        private void RetrieveAppInstallAd()
        {
            nativeAdContainer.gameObject.SetActive(true);
            ShowDebug("RetrieveAppInstallAd");
            // Cleared first so the next Update does not display the same ad again.
            appInstallAdLoaded = false;

            Texture2D icon = appInstallAd.GetIconTexture();
            string headline = appInstallAd.GetHeadlineText();


            nativeAdContainer.iconMat.SetTexture("_MainTex", icon);
            nativeAdContainer.adChoiceMat.SetTexture("_MainTex", appInstallAd.GetAdChoicesLogoTexture());
            // Prefers the call-to-action text and uses the body text only when that is null.
            string body = appInstallAd.GetCallToActionText() != null ? appInstallAd.GetCallToActionText() : appInstallAd.GetBodyText();
            nativeAdContainer.bodyText.text = body;
            nativeAdContainer.storeText.text = appInstallAd.GetStore();
            nativeAdContainer.headlineText.text = headline;
            // Registers the container GameObject as the ad's icon image object.
            appInstallAd.RegisterIconImageGameObject(nativeAdContainer.gameObject);

            ShowDebug("Images :" + appInstallAd.GetImageTextures().Count);
            ShowDebug("Finish show native ads");

            // Loads a new native ad 30 seconds after each display, and that ad is displayed in
            // turn once Update sees the flag.
            Invoke("RequestNativeAd", 30);
        }
        #endregion

        #region Ads Show
        public void CountIntertitial()
        {
            if (RemovedAds) return;

            // Example with interstitialLimit 3 and nothing saved: calls leave 2, then 1, then 0,
            // which shows an interstitial and resets the count to 3.
            interstitialCount--;
            if (interstitialCount <= 0)
            {
                ShowInterstitial();
                interstitialCount = interstitialLimit;
            }
            // Saved on every call, so the countdown carries over between sessions.
            PlayerPrefs.SetInt("InterstitialCount", interstitialCount);
        }

        public void ShowInterstitial()
        {
            // Never made when the unit id is empty.
            if (interstitial != null && interstitial.IsLoaded())
            {
                interstitial.Show();
                // A new interstitial is created and loaded right after showing, ready for the next
                // turn of the count.
                RequestInterstitial();
            }
        }

        #endregion

        #region Event Handler

        #region Banner Track
        void HandleOnAdLoaded(object sender, EventArgs args)
        {
            ShowDebug("Banner are loaded");
            // The banner stays hidden after loading until AdOffer or a later instance's Awake
            // shows it.
            HideAds();
            if (adLoaded != null)
            {
                adLoaded();
            }
        }

        void HandleOnAdFailedToLoaded(object sender, AdFailedToLoadEventArgs args)
        {
            ShowDebug("Banner failed to load " + args.Message);
            if (adFailed != null)
            {
                adFailed();
            }
        }

        #endregion

        #region Interstitial Track
        #endregion

        #region Reward Based Video
        void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            ShowDebug("Loaded " + args.ToString());
        }

        void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            ShowDebug("Failed " + args.Message);
        }

        void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
        }

        void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
        {
            ShowDebug("Closed " + args.ToString());
        }

        void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            string type = args.Type;
            double amount = args.Amount;
            // rewardAdFinish carries no arguments, so subscribers learn only that a reward was
            // given.
            if (rewardAdFinish != null)
            {
                rewardAdFinish();
            }
        }
        #endregion

        #endregion

        #region Static Method
        public static void PurchasedNoAds()
        {
            RemovedAds = true;
            // Hides the banner before DestroyAds releases it and the interstitial.
            HideAds();
            _instance.DestroyAds();
        }

        public static void ShowAds()
        {
            // Both helpers do nothing until an instance exists and its banner has been requested.
            if (_instance != null && _instance.bannerView != null)
                _instance.bannerView.Show();
        }

        public static void HideAds()
        {
            if (_instance != null && _instance.bannerView != null)
                _instance.bannerView.Hide();
        }

        void DestroyAds()
        {
            bannerView.Destroy();
            if (interstitial != null) interstitial.Destroy();
        }

        void ShowDebug(string s)
        {
            // Only queues the text, which Update appends to debug, so this can be called from SDK
            // callback threads.
            debugQueue.Enqueue(s);
        }

        #endregion

        #region Coroutine
        #endregion

        #region Reward Video Request
        public void ShowRewardVideoAds()
        {
            ShowDebug("Reward based video ready : " + rewardBasedVideo.IsLoaded().ToString());
            if (rewardBasedVideo.IsLoaded())
            {
                // Shows the loaded video, then immediately asks the shared instance to load the
                // next one.
                rewardBasedVideo.Show();
                RequestRewardBasedVideo();
            }
        }
        #endregion
    }




}
