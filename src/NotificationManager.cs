/*
 * Persistent singleton that schedules local notifications when the app loses focus or quits. It
 * cancels them again when focus returns. The ids 4 to 7 used in SetNotification are the same ones
 * cancelled in OnApplicationFocus, so the two methods must stay in step.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour {
	public static NotificationManager Instance = null;

	void Awake () {
		// A second instance, such as one from a reloaded scene, destroys its own object so the
		// first instance keeps running.
		if(NotificationManager.Instance != null && NotificationManager.Instance != this) {
				Object.DestroyImmediate(this.gameObject);
				return;
		}
		NotificationManager.Instance = this;
		// Detaching first is needed because DontDestroyOnLoad only keeps root objects alive.
		this.transform.parent = null;
		DontDestroyOnLoad(this.gameObject);
	}   

	void OnApplicationFocus (bool focus) {
		if (focus) {
			// Regaining focus clears every notification that SetNotification may have scheduled.
			LocalNotification.CancelNotification(4);
			LocalNotification.CancelNotification(5);
			LocalNotification.CancelNotification(6);
			LocalNotification.CancelNotification(7);
		} else {
			SetNotification();
		}
	}

	void OnApplicationQuit () {
		SetNotification();
	}

	void SetNotification () {
		//save to cloud note
		var noteText = LocalizationManager.Localization == 1 ? "Jangan lupa simpan data kamu di cloud ya." : "Don't forget to save your data in cloud.";
		var longNoteText = LocalizationManager.Localization == 1 ? "Simpan data kamu di cloud secara berkala ya." : "Don't forget to save your data in cloud frequently.";

		//bonus
		var bonusText = LocalizationManager.Localization == 1 ? "Bonus Uang Tersedia!" : "Money Bonus is Available!";
		var longBonusText = LocalizationManager.Localization == 1 ? "Ambil bonus uang-mu sekarang!" : "Get your money bonus now!";
		//telolet
		var teloletText = LocalizationManager.Localization == 1 ? "Anak-anak minta telolet tuh Om, yuk bunyikan teloletnya sekarang!" : "The kids are waiting for your telolet. Let's give it to them now!";

		// Ids 4 and 6 repeat, each with equal delay and repeat arguments, 7200 and 21600. Id 5
		// below fires once at 3600 and reuses the cloud-save texts.
		LocalNotification.SendRepeatingNotification(
			4, 7200L, 7200L, 
			"Om telolet om!!!", 
			teloletText, 
			new Color32(255, 68, 68, 255),
			true, true, true, string.Empty);

		LocalNotification.SendRepeatingNotification(
			6, 21600L, 21600L,
			noteText,
			longNoteText,
			new Color32(255, 68, 68, 255),
			true, true, true, string.Empty);
		
		LocalNotification.SendNotification (
			5, 3600L,
			noteText,
			longNoteText,
			new Color32(255, 68, 68, 255),
			true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);

		// The bonus notification is scheduled only when a FreeGift save entry exists, timed by
		// FreeGift.TimeLeft.
		if (ES2.Exists ("FreeGift")) {
			LocalNotification.SendNotification(
				7, FreeGift.TimeLeft,
				bonusText,
				longBonusText,
				new Color32(255, 68, 68, 255),
				true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);
		}       
	}
}
