using UnityEngine;
using UnityEngine.UI;
using VeltaRo;

public class RateManager : MonoBehaviour {
	public static RateManager Instance;
	public GameObject          ratePopup;
	public int				   rateCounter = 0;

	private const int rateLimit = 5;

	public string androidLink;
	public string appstoreLink;

    public Button noButton;

	void Awake () {
		Instance = this;
	}

	/// <summary>
	/// Shows the popup unless the stored answer is "Already" or "Never"; after "Later" it counts
	/// down first. Instance must be set by Awake first.
	/// </summary>
	public static void Check () {

		string rate = PlayerPrefs.GetString ("Rate");
		if (rate == "Later") {
			Instance.CountingDown (1);
		} else if (rate != "Already" && rate != "Never") {
			Instance.Ask();
		}
	}


	void CountingDown (int i) {
		rateCounter -= 1;
		Debug.Log ("counting " + rateCounter);
		if(rateCounter <= 0) {
			Ask ();
		}
	}

	void Ask () {
		ratePopup.SetActive(true);
        AndroidBackButtonHandler.ActionButton = noButton;
    }
	
	public void Agree () {
		string appLink = string.Empty;

		appLink = androidLink;

		Application.OpenURL(appLink);
	    PlayerPrefs.SetString("Rate", "Already");
		ratePopup.SetActive(false);
	}

	public void Never () {
		PlayerPrefs.SetString ("Rate", "Never");
		ratePopup.SetActive(false);
	}
	
	public void Later () {
		PlayerPrefs.SetString ("Rate", "Later");
		// After "Later", CountingDown asks again once it has been called five times.
		rateCounter = rateLimit;
		ratePopup.SetActive(false);
	}  
}
