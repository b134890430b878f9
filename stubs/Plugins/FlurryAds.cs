// Stand-in for the Flurry ads plugin: ads do nothing.
using System.Collections.Generic;

public class FlurryAds
{
	public static readonly FlurryAds Instance = new FlurryAds();

	public void requestInterstitalAd(string apiKey, string adSpace, string userCookie, Dictionary<string, string> keywords) { }

	public void removetInterstitalAd(string adSpace, bool unused) { }
}
