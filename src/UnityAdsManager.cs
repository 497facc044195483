/*
 * Wraps Unity Ads. Start initializes it when the platform is supported. ShowAd and ShowRewardedAd
 * show an ad only when it is ready. The static videoFinish event is raised only after a rewarded
 * video is watched to the end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour {
	public static UnityAdsManager Instance = null;

	public delegate void RewardVideoFinishEventHandler();

	public static event RewardVideoFinishEventHandler videoFinish;

	public Text debug;

	public static bool IsAvailable {
		get {
			// Readiness is checked only for the rewardedVideo placement.
			return Advertisement.IsReady("rewardedVideo");
		}
	}

	private string gameId = "YOUR_UNITY_ADS_GAME_ID";

	void Awake () {
		Instance = this;
	}

	void Start () {
		if (Advertisement.isSupported) {
			// The second argument is test mode, here off.
			Advertisement.Initialize(gameId, false);
		}
	}

	public void CheckAvailability () {
		if (debug) {
			debug.text += "\nUnityAds ready: " + Advertisement.IsReady("rewardedVideo");
		}
	}

	public void ShowAd () {
		if (Advertisement.IsReady()) {
			Advertisement.Show();
		}
	}

	public void ShowRewardedAd () {
		if (Advertisement.IsReady("rewardedVideo")) {
			// HandleShowResult receives the outcome once the rewarded ad closes.
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}

	void HandleShowResult (ShowResult result) {
		switch (result) {
		// Only a finished video raises videoFinish; skipped and failed results grant nothing.
		case ShowResult.Finished:
			OnVideoFinish();
			break;
		case ShowResult.Skipped:
			break;
		case ShowResult.Failed:
			break;
		}
	}

	void OnVideoFinish () {
		// The null check avoids an exception when nothing is subscribed.
		if (videoFinish != null) {
			videoFinish();
		}
	}
}
