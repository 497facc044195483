/*
 * Shows a smoothed frame rate and offers static logging and ray-drawing helpers. DrawRay depends
 * on the scene instance registered in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiscManager : MonoBehaviour {

	private static MiscManager _Instance;
	public Text fpsLabel;
	public bool isFPS;
	public bool isDebug;

	private int frameCount = 0;
	private float dt = 0.0f, fps = 0;
	private float updateRate = 4.0f;

	void Awake()
	{ 
		_Instance = this;
	}

	void Update () 
	{
		if(isFPS)
		{
			frameCount++;
			dt += Time.deltaTime;

			// The label refreshes four times per second; for example, 15 frames over 0.26 s show
			// 57.69, and the extra 0.01 s carries into the next window.
			if (dt > 1.0f/updateRate)
			{
				fps = frameCount / dt ;
	    		frameCount = 0;

				dt -= 1.0f/updateRate;

				fpsLabel.text = "FPS: " + fps.ToString("F2");
			}
		}
	}

	public static void DebugLog(object obj, eLogType type=eLogType.TYPE_DEFAULT)
    {
        // Messages are emitted only in development builds.
        if (Debug.isDebugBuild)
        {
            switch (type)
            {
                case eLogType.TYPE_WARNING:
                    Debug.LogWarning(obj);
                    break;
                case eLogType.TYPE_ERROR:
                    Debug.LogError(obj);
                    break;
                default:
                    Debug.Log(obj);
                    break;
            }
        }
    }

	public static void DrawRay(Vector3 start, Vector3 direction, Color col)
    {
        if (_Instance != null && _Instance.isDebug)
            Debug.DrawRay(start, direction, col);
    }
}
