/*
 * Fetches the current Android activity from UnityPlayer on every access and calls its Java
 * getAssetData method to read an asset file's text.
 */
using UnityEngine;

public class AndroidLib {
	public static AndroidJavaObject ACTIVITY {
		get {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			return jc.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}

	// assets 폴더 파일 내용
	public static string getAssetData(string fname) {
		return ACTIVITY.Call<string>("getAssetData", fname);
	}
}
