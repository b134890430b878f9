/*
 * Keeps static result delegates and passes each plugin result string to the matching one, doing
 * nothing if it is unset.
 */
using UnityEngine;

public class AdmobAndroidEvent : MonoBehaviour {

	public static AdMobDelegate ResultIntersitialAd = null;
	public static AdMobDelegate ResultBannerAd = null;

	public void ResultIntersitial(string msg) {
		if (ResultIntersitialAd != null) {
			ResultIntersitialAd (msg);
		}
	}

	public void ResultBanner(string msg) {
		if (ResultBannerAd != null) {
			ResultBannerAd (msg);
		}
	}
	
	/// <summary>
	/// Replaces both delegates, including with null, overriding those set by AdBannerObserver.
	/// </summary>
	public void SetDelegate(AdMobDelegate intersitial, AdMobDelegate banner) {
		ResultIntersitialAd = intersitial;
		ResultBannerAd = banner;
	}
}
