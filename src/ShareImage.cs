/*
 * Captures the screen to a PNG in persistentDataPath and, outside the editor, shares it through an
 * Android ACTION_SEND intent with text and a subject. The isProcessing flag ignores share requests
 * while a capture coroutine is still running.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using VeltaRo;

public class ShareImage : MonoBehaviour {
	private bool                        isProcessing = false;

	string shareText = "Realistic bus driving with simple control, so much FUN!!\n";
	string gameLink = "Download now https://play.google.com/store/apps/details?id=com.example.bussim";
	string subject = "Play Now!";
	string imageName = "test";
	
	public void shareImage () {
		if (!isProcessing) {
			AudioController.Play ("Camera_Click");
			StartCoroutine (ShareScreenshot ());
		}
	}

	IEnumerator ShareScreenshot () {
		isProcessing = true;

		// Waiting for the end of the frame lets ReadPixels read the finished frame buffer rather
		// than a partly drawn one.
		yield return new WaitForEndOfFrame();
		
		// create the texture 
		var screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		// put buffer into texture
		screenTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		// apply
		screenTexture.Apply();
		//convert to png
		byte[] dataToSave = screenTexture.EncodeToPNG();
		// The PNG bytes are already encoded, so the texture is destroyed at once; Texture2D memory
		// is not freed by garbage collection.
		Destroy(screenTexture);
		// save texture to file
		var destination = Path.Combine(Application.persistentDataPath, DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png" );
		File.WriteAllBytes( destination, dataToSave );
		
		// In the editor only the file is written; the intent code needs the Android Java bridge.
		if( !Application.isEditor ) {
			// block to open the file and share it
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse","file://" + destination);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
			
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText + gameLink);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
			intentObject.Call<AndroidJavaObject>("setType", "image/png");
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			// startActivity hands the intent to the system, which lets the user pick the app that
			// receives the image and text.
			currentActivity.Call ("startActivity", intentObject);
		}

		// The flag is cleared right after the intent is sent, so another share can start at once.
		isProcessing = false;
	}
}
