/*
 * Drives the option screen, which holds two tabbed sub-panels, UI_OptionGame and UI_OptionKakao.
 * view(true) builds the screen once and registers btn_Exit as the exit handler; view(false)
 * destroys it along with both sub-panels. The tab buttons only set DEPTH. Each Update then opens
 * the chosen sub-panel if its instance is missing, closes the other, sets which tab button is
 * clickable, and eases the left marker toward its active position.
 */
using UnityEngine;

public class UI_Option : MonoBehaviour {

    const int DEPTH_GAME = 0;
    const int DEPTH_KAKAO = 1;

    public UIPanel panel;
    public UIPanel panel_game;
    public UIPanel panel_kakao;
    

    public AudioSource snd_check;

    public static UI_Option instance = null;
    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null) return;
            GameObject game_obj = (GameObject)Instantiate(Resources.Load("panel/option"));
            instance = game_obj.transform.Find("script").GetComponent<UI_Option>();

            instance.panel.BringIn();

            Debug.Log("UI_Option Exit true");
            UI_Main.setExit(instance.btn_Exit);
        }
        else
        {
            if (instance != null)
            {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;

                UI_OptionGame.view(false);
                UI_OptionKakao.view(false);

                Debug.Log("UI_Option Exit false");
                UI_Main.setExit(null);
            }
        }
    }

    public UIButton btn_game;
    public UIButton btn_kakao;
    void Start()
    {
        // The second tab button is hidden unless Constant.is_Kakao() returns true, which leaves
        // only the game tab reachable.
        if (!Constant.is_Kakao())
        {
            btn_kakao.gameObject.SetActiveRecursively(false);
        }
    }

    public Transform t_active_left;
    public Transform t_deactive_left;
    public Transform t_left;
    void Awake()
    {
        // Awake snaps the left marker to its inactive spot, so Update's easing starts from there.
        set_Position(t_deactive_left, t_left, true);
        txt_title.Text = Language.getStr("TXT_OPTION_TITLE");
    }

    int DEPTH = DEPTH_GAME;
    void Update()
    {
        set_Position();
    }

    void set_Position()
    {
        // The null check makes a branch run once per tab change, not every frame.
        // setExitPopUp(null) runs after UI_OptionGame.view(true), so it clears the popup exit
        // handler that view just set.
        if (DEPTH == DEPTH_GAME && UI_OptionGame.instance == null)
        {
            UI_OptionGame.view(true);
            UI_OptionKakao.view(false);
            btn_game.controlIsEnabled = false;
            btn_kakao.controlIsEnabled = true;
            UI_Main.setExitPopUp(null);
        }
        else if (DEPTH == DEPTH_KAKAO && UI_OptionKakao.instance == null)
        {
            UI_OptionGame.view(false);
            UI_OptionKakao.view(true);
            btn_game.controlIsEnabled = true;
            btn_kakao.controlIsEnabled = false;
            UI_Main.setExitPopUp(null);
        }

        set_Position(t_active_left, t_left, false);
    }
    public SpriteText txt_title;
    public void set_Position(Transform src, Transform tgt, bool is_immediate)
    {
        if (is_immediate)
        {
            if (src.position != tgt.position)
            {
                tgt.position = src.position;
            }
        }
        else
        {
            // Each frame moves the marker 20% of the remaining gap and stops once it is within 1
            // unit; a gap of 10 shrinks to 8, then 6.4, and so on.
            float dist = Vector3.Distance(src.position, tgt.position);
            if (dist > 1)
            {
                tgt.position = Vector3.Lerp(tgt.position, src.position, 0.2f);
            }
        }
    }
    public void btn_Game()
    {
        DEPTH = DEPTH_GAME;
    }
    public void btn_Kakao()
    {
        DEPTH = DEPTH_KAKAO;
    }
    // Button layout screen (UI_OptionBtn) replaces the option screen.
    public void btn_Control()
    {
        if (instance == null) return;
        snd_check.Play();
        view(false);
        UI_OptionBtn.view(true);
    }
    public void btn_Exit()
    {
        Debug.Log("==== UI_Option.btn_Exit():" + instance);
        // A null instance means the screen is already closed, so repeated exit calls do nothing.
        if (instance == null) return;
        
        snd_check.Play();

        view(false);
    }
}
