/*
 * A Unity test scene that draws buttons to load, hide and show an AdMob banner and to request and
 * show an interstitial ad, all through AdBannerObserver. Load callbacks set a readiness flag,
 * which gates the show-interstitial button and is shown in a label.
 */
using UnityEngine;




public delegate void ExpansionDel(string msg);





public delegate void GcmDelegate(string msg);


public class SampleScene : MonoBehaviour {

    #region GUI

    // each platform use admob id
    string publisherId = "YOUR_ADMOB_PUBLISHER_ID";
    string testDevice = "YOUR_TEST_DEVICE_ID";
    /// <summary>
    /// Passed to the banner load together with the publisher id and test device.
    /// </summary>
    float refreshRate = 60;
    /// <summary>
    /// Set true by the load callbacks and cleared when a new interstitial is requested or one is
    /// shown.
    /// </summary>
    bool isReadyInterstitalAd = false;
    string testDeviceInterstitial = "YOUR_INTERSTITIAL_TEST_DEVICE_ID";

    void Start()
    {
        Debug.Log("Admob Sample 130625_1");
    }

    /// <summary>
    /// Each GUI.Button returns true only on the event when it is clicked; the buttons sit in one
    /// column, 100 pixels apart.
    /// </summary>
    void OnGUI()
    {
        if( GUI.Button( new Rect( 10, 10, 100, 100), "Load AdMob Banner")){

            AdBannerObserver.load( publisherId, testDevice, refreshRate, 53, LoadedBannerAd );
        }

        if( GUI.Button( new Rect( 10, 110, 100, 100), "Hide AdMob")){

            AdBannerObserver.SetVisibleAdmobView( AdViewPosition.TopHidden );
        }        

        if( GUI.Button( new Rect( 10, 210, 100, 100), "Show AdMob")){

            AdBannerObserver.SetVisibleAdmobView( AdViewPosition.Top );
        }        

        if( GUI.Button( new Rect( 10, 310, 100, 100), "Load Interstital AdMob")){

            isReadyInterstitalAd = false;
            bool testMode = false;
            AdBannerObserver.requestInterstitalAd( publisherId, testDeviceInterstitial, testMode, LoadedInterstitalAd );
        }        

        // The button is drawn before the flag is tested, so it always appears, but a click does
        // nothing until a load callback has set the flag.
        if( GUI.Button( new Rect( 10, 410, 100, 100), "Show Interstital AdMob") && isReadyInterstitalAd){

            AdBannerObserver.showInterstitialAd();
            // Cleared after showing, so another show needs a fresh load callback.
            isReadyInterstitalAd = false;
        }        

        GUI.Label( new Rect( 10, 500, 100, 100), "Is Ready Interstital Ad : " + isReadyInterstitalAd);
        
    }

    void LoadedInterstitalAd (string msg)
    {
        print("LoadedInterstitalAd");

        isReadyInterstitalAd = true;
    }

    /// <summary>
    /// The banner is moved to TopHidden as soon as it loads; the Show AdMob button reveals it.
    /// </summary>
    void LoadedBannerAd(string msg){

        print("LoadedInterstitalAd");

        isReadyInterstitalAd = true;
        AdBannerObserver.SetVisibleAdmobView( AdViewPosition.TopHidden );
    }

    #endregion


}
