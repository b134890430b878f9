/*
 * Runs the startup logo sequence as a state machine held in DEPTH. Each Update moves at most one
 * step, and a step waits while a logo's static instance is still set. After the logos, it shows
 * the download panel and loads the Title scene once the download closes. Awake sets the language
 * code and hides ads, and Start spawns the push and Facebook helper objects and may halt the
 * sequence.
 */
using UnityEngine;

public class Menu_Logo : MonoBehaviour
{
    private const int DEPTH_INIT = 0;
    private const int DEPTH_SOLVILOR = 100;
    private const int DEPTH_EVSAVO = 110;
    private const int DEPTH_DRAGON = 120;
    private const int DEPTH_TORMERIX = 130;
    private const int DEPTH_KAKAO = 140;
    private const int DEPTH_PROMOTION = 150;
    private const int DEPTH_FINAL = 1000;
    private const int DEPTH_END = 2000;

    public Transform back;

    private int DEPTH;
    private int count;

    // Use this for initialization
    void Awake()
    {
        if(DEPTH == -1) DEPTH = DEPTH_INIT;
        switch(Application.systemLanguage)
        {
            // Maps the device language to the game's language index: French is 2, German 3,
            // Spanish 5, and every other language falls back to 0.
            case SystemLanguage.French: Constant.LANGUAGE = 2; break;
            case SystemLanguage.German: Constant.LANGUAGE = 3; break;
            case SystemLanguage.Spanish: Constant.LANGUAGE = 5; break;
            default: Constant.LANGUAGE = 0; break;
        }
        Debug.Log("SystemLanguage:"+Application.systemLanguage);
        Constant.hideAd();
    }
    void Start()
    {
        AndroidJavaObject curActivity = AndroidLib.ACTIVITY;

        Constant.startTracker();

        // The push helper is spawned only until UI_Login records that push was initialised, so
        // later launches skip it.
        if(UI_Login.is_PushRegist() == false) {
            GameObject gcm = (GameObject)Instantiate(Resources.Load("Lib/SolvilorGCM"));
            gcm.name = "SolvilorGCM";
            UI_Login.set_PushInit();
        }
        GameObject facebook = (GameObject)Instantiate(Resources.Load("Lib/FacebookControl"));
        facebook.name = "FacebookControll";
        
        if( Constant.DEV_MODE <= 0 && SystemInfo.graphicsDeviceVendor == "BlueStacks" ) {
            UI_Popup.view(UI_Popup.POPUP_QUIT,"--INFO--", Constant.TXT("MSG_EXIT_APP", "게임을 종료합니다"));
            // -1 matches no case in Update, and Escape is ignored for it, so the sequence halts
            // behind the quit popup.
            DEPTH = -1;
        }
    }
    void Update()
    {

        // Escape skips ahead, but not past the stop (-1) after the exit popup.
        if(DEPTH != -1 && Input.GetKeyDown(KeyCode.Escape) == true) {
            DEPTH = DEPTH_FINAL;
        }

        switch(DEPTH)
        {
            case DEPTH_INIT:
                // Kakao builds without Facebook show the Kakao logo first; all others go straight
                // to the Dragonfly logo.
                if(Constant.is_Kakao() == true && Constant.USE_FACEBOOK == false)
                    DEPTH = DEPTH_KAKAO;
                else
                    DEPTH = DEPTH_DRAGON;
                break;

            case DEPTH_KAKAO:
                Logo_Kakao.view(true);
                DEPTH = DEPTH_DRAGON;
                break;

            case DEPTH_DRAGON:
                // Stays in this state, one frame at a time, until the Kakao logo has closed and
                // cleared its instance.
                if(Logo_Kakao.instance != null) break;
                Logo_Dragonfly.view(true);
                DEPTH = DEPTH_FINAL;
                break;
                
            // Escape jumps here from any state; the logos must still close before the download
            // starts.
            case DEPTH_FINAL:
                if(Logo_Dragonfly.instance != null) break;
                if(Logo_Solvilor.instance != null) break;
                if(Logo_TruePromotion.instance != null) break;
                DEPTH = DEPTH_END;
                DownLoad.view ();
                break;
                
            case DEPTH_END:
                // Title loads only after the download panel has closed and cleared its instance.
                if(DownLoad.instance == null) {
                    Application.LoadLevel("Title");
                }
                break;
        }
    }

    public void CBgcmRegist(string msg)
    {
        Debug.Log(msg);
    }
}
