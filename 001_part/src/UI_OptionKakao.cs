/*
 * Account sub-panel of the option screen. It shows the login id and offers logout and unregister
 * buttons, each confirmed through a UI_Popup whose callback receives the pressed button.
 * view(true) opens it once and, unlike the game sub-panel, registers no exit handler. Confirming
 * logout plays a sound and, when Constant.USE_FACEBOOK is set, requests a logout from
 * FacebookController. log_out then closes UI_Quit and loads the Title scene.
 */
using UnityEngine;

public class UI_OptionKakao : MonoBehaviour {

    public UIPanel panel;

    public static UI_OptionKakao instance = null;
    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null) return;
            GameObject game_obj = (GameObject)Instantiate(Resources.Load("panel/option_kakao"));
            instance = game_obj.transform.Find("script").GetComponent<UI_OptionKakao>();

            instance.panel.BringIn();
        }
        else
        {
            if (instance != null)
            {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;
            }
        }
    }

    public SpriteText txt_id;
    public UIButton btn_logout;
    public UIButton btn_unregist;
    public SpriteText txt_logout;
    void Start()
    {
        // The id and the logout label are filled only for the matching LOGIN_TYPE; otherwise the
        // prefab's text stays.
        if (Constant.LOGIN_TYPE == Constant.eLOGIN_TYPE.eLT_KAKAO)
        {
            txt_id.Text = UserData.instance.my_data.kakao_id;
            txt_logout.Text = "Logout";

            if (Constant.USE_FACEBOOK)
            {
                btn_unregist.gameObject.SetActiveRecursively(false);
            }
        }
    }

    public void btn_Logout()
    {
        UI_Popup.view(popup_logout, "--INFO--", Constant.TXT("TXT_QES_KAKAO_LOGOUT", "로그아웃을 하면 로그인 화면으로 돌아 갑니다.\n로그아웃을 하시겠습니까?"));
    }

    public void btn_Unregist()
    {
        UI_Popup.view(popup_unregist, "--INFO--", "게임탈퇴시 더이상 같이하기 초대를 받을수 없으며 \n카카오 친구 항목에서 사라집니다.\n게임탈퇴를 하시겠습니까?");
    }
    public void popup_logout(IUIObject obj)
    {
        UI_Main ui_main = UI_Main.instance;
        // The popup hands back the pressed button. Only a button named yes counts as confirmation;
        // any other name is treated as no.
        UIBtnChangePanel tgt_btn = (UIBtnChangePanel)obj;

        if (tgt_btn.name == "yes")
        {
            UI_Main.instance.snd_yes.Play();

            if (Constant.USE_FACEBOOK)
            {
                // The request is skipped while the HANDL_REQ_LOGOUT bit is already set, so a
                // second confirm sends no second request.
                if (FacebookController.TEST_BIT(FacebookController.HANDL_REQ_LOGOUT) == false)
                {
                    FacebookController.instance.fbook_logout(log_out);
                }
            }

        }
        else
        {
            UI_Main.instance.snd_no.Play();
        }

        UI_Popup.view(false);
    }
    public void popup_unregist(IUIObject obj)
    {
        UI_Main ui_main = UI_Main.instance;
        UIBtnChangePanel tgt_btn = (UIBtnChangePanel)obj;

        if (tgt_btn.name == "yes")
        {
            UI_Main.instance.snd_yes.Play();
        }
        else
        {
            UI_Main.instance.snd_no.Play();
        }

        UI_Popup.view(false);
    }

    public void log_out(string msg)
    {
        // msg may be null; it is only logged.
        if (msg != null)
        {
            Debug.Log("msg : " + msg);
        }
        Debug.Log("Log Out!!!");
        UI_Quit.view(false);
        Application.LoadLevel("Title");
    }
    public void game_unregist(string msg)
    {
        if (msg != null)
        {
            Debug.Log("msg : " + msg);
        }
        Debug.Log("Unregist!!!");
        UI_Quit.view(false);

        UserData.instance.Quit();
    }
}
