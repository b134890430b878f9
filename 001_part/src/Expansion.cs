/*
 * Bridges Unity scripts to the current Android activity for expansion-file handling. Start caches
 * the activity from UnityPlayer, and the static calls then forward readiness checks, download
 * requests and extraction requests to Java methods on it. Replies come back as string messages to
 * GetMeesageFromAndroid, which passes them to the delegate stored by SetDelegate.
 */
using UnityEngine;

public class Expansion : MonoBehaviour
{
	public const int NOT_DOWNLOADED = 0;
	public const int DOWNLOADED = 1;
	public const int EXTRACTED = 2;
	public const int DOWNLOADING = 3;
	public const int EXTRACTING = 4;
	public const string defaultPath = "/Android/data/com.solvilor.sf2.th/";
	
	private static ExpansionDel mDelegate;
    private static AndroidJavaObject _activity;
	private static AndroidJavaClass jc;
	
	void Start()
	{
		Debug.Log("Expansion Start START");
		jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		_activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		Debug.Log("Expansion Start END");
	}

	public static void SetDelegate (ExpansionDel _delegate)
	{
		Debug.Log("Init Complete START");
		mDelegate = _delegate;
		Debug.Log("Init Complete END");
	}

    public static int CallIsReady(int mainVersion, int patchVersion)
    {
		Debug.Log ("CALL READY");
		// Start must have run first, since _activity is only assigned there; the result is the
		// activity method's int, returned unchanged.
		return _activity.Call<int>("UnityCallIsReady", mainVersion, patchVersion);
	}
	
	public static void StartObbDownload()
    {
		Debug.Log("StartObbDownload START");
		_activity.Call("UnityCallDownLoadObb");
		Debug.Log("StartObbDownload END");
	}
	
	public static void StartExtractObb()
    {
		Debug.Log("StartExtractObb START");
		_activity.Call ("UnityCallExtractFiles");
		Debug.Log("StartExtractObb END");
    }

	/// <summary>
	/// Hands the incoming string unchanged to the delegate from SetDelegate, so SetDelegate must be
	/// called before any message arrives.
	/// </summary>
	public void GetMeesageFromAndroid(string msg)
	{
		Debug.Log("GetMeesageFromAndroid");
		mDelegate (msg);
	}
}
