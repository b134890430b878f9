/*
 * Shows AdMob banner and interstitial ads on Android by calling a Java plugin class through
 * Unity's JNI bridge, always passing the current activity. The first load builds one hidden,
 * persistent GameObject holding the single instance and stores its settings and the banner result
 * delegate. Every load then starts a coroutine that asks the plugin to create a banner.
 * Interstitial requests store the plugin class in a static field, which showInterstitialAd needs
 * before it can do anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdBannerObserver : MonoBehaviour {

	private static AdBannerObserver sInstance = null;
	private static AndroidJavaClass plugin;

	public string mAdMobPublisherId = null;
	public string mAdMobTestDeviceId = null;

	public int mLayoutParam;

	//새로고침주기( 30초 )
	public float mRefreshTime;

	public static void load() {
		// Passes null ids, zero refresh and layout 81, so toStart falls back to its 30-second
		// floor.
		load (null, null, 0, 81, null);
	}

	public static void load(string publisherId, string testDeviceId, float refresh, int layoutParam, AdMobDelegate _delegate) {
		// Settings and the delegate are applied only on the first call; later calls keep the first
		// values but still start the coroutine.
		if (sInstance == null) {
			GameObject __obj = new GameObject("_AdBannerObserver");
			// HideAndDontSave keeps the object out of the hierarchy and scene saves, and
			// DontDestroyOnLoad keeps it across scene loads.
			__obj.hideFlags = HideFlags.HideAndDontSave;
			GameObject.DontDestroyOnLoad(__obj);

			sInstance = __obj.AddComponent<AdBannerObserver>();
			sInstance.mAdMobPublisherId = publisherId;
			sInstance.mAdMobTestDeviceId = testDeviceId;
			sInstance.mLayoutParam = layoutParam;
			sInstance.mRefreshTime = refresh;
			AdmobAndroidEvent.ResultBannerAd = _delegate;
		}
		sInstance.StartCoroutine (sInstance.toStart ());
	}

	public static void SetVisibleAdmobView (int visible) {
		AndroidJavaClass pluginClass = new AndroidJavaClass("kr.co.solvilor.unityplugin.admob.AdBannerController");
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		pluginClass.CallStatic ("SetVisible", jo, visible);
	}
	public static void IsVisibleAdmobView () {
	}

	IEnumerator toStart(){
		AndroidJavaClass pluginClass = new AndroidJavaClass("kr.co.solvilor.unityplugin.admob.AdBannerController");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		pluginClass.CallStatic("tryCreateBanner", activity, mAdMobPublisherId, mAdMobTestDeviceId, mLayoutParam);
		// Waits max(30, mRefreshTime) seconds, e.g. refresh 10 gives 30 and 45 gives 45.
		yield return new WaitForSeconds (Mathf.Max (30.0f, mRefreshTime));
	}

	public static void requestInterstitalAd(string publisherId, string testDevice, bool isAuto, AdMobDelegate _delegate) {
		AdmobAndroidEvent.ResultIntersitialAd = _delegate;
		// Setting this field is what lets showInterstitialAd reach the plugin.
		plugin = new AndroidJavaClass("kr.co.solvilor.unityplugin.admob.AdBannerController");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		plugin.CallStatic("requestInterstitalAd", activity, publisherId, testDevice, isAuto);
	}

	public static void showInterstitialAd() {
		// Until requestInterstitalAd has run, plugin is null and the show call is skipped.
		if (plugin != null) {	
				plugin.CallStatic ("ShowInterstitialAd");
		}	
	}
}
