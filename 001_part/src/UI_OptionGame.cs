/*
 * Game-option sub-panel of the option screen, bound to UserData.instance.option. view(true) opens
 * it once and registers btn_Exit as the popup exit handler; view(false) saves the options and
 * destroys the panel. The first Update copies stored values into the toggle, the control image and
 * the sliders. Every later Update writes the widgets back into the options and applies the sound
 * slider to AudioListener.volume, so changes take effect at once.
 */
using UnityEngine;

public class UI_OptionGame : MonoBehaviour {
    public UIPanel panel;
    public static UI_OptionGame instance = null;
    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null) return;
            GameObject game_obj = (GameObject)Instantiate(Resources.Load("panel/option_game"));
            instance = game_obj.transform.Find("script").GetComponent<UI_OptionGame>();

            instance.panel.BringIn();

            Debug.Log("============ UI OPTION GAME");
            UI_Main.setExitPopUp(instance.btn_Exit);
        }
        else
        {
            if (instance != null)
            {
                UserData.instance.option.set_OptionSave();

                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;
                
                UI_Main.setExitPopUp(null);
            }
        }
    }
    

    public bool isActive()
    {
        return gameObject.active;
    }

    public GameObject obj_gyro;
    public UIButton btn_close;
    public PackedSprite img_control;
    public UISlider slider_sound;
    public UISlider slider_speed;
    public UISlider slider_gyro;
    public SpriteText txt_control;
    public SpriteText txt_sound;
    public SpriteText txt_speed;
    public SpriteText txt_gyro;
    public UIPanel panel_option;
    public GameObject back_lobby;
    public GameObject back_play;
    public AudioSource snd_check;
    public AudioSource snd_no;
    public UIStateToggleBtn btn_auto_shooting;
    void Start()
    {
        //backgound setting(lobby/play)
        UI_Main ui = UI_Main.instance;
        // An active UI_Main is taken to mean the lobby, which selects the lobby or play
        // background.
        bool is_lobby = (ui.gameObject.active) ? true : false;
        back_lobby.SetActiveRecursively((is_lobby) ? true : false);
        back_play.SetActiveRecursively((is_lobby) ? false : true);
        if (!Constant.is_Gyro())
        {
            obj_gyro.SetActiveRecursively(false);
        }

        txt_sound.Text = Language.getStr("HELP_SOUND");
        txt_speed.Text = Language.getStr("HELP_AIM");
        txt_gyro.Text = Language.getStr("HELP_GYRO");
        txt_autoshot.Text = Language.getStr("HELP_AUTOSHOOTING");
    }

    int DEPTH = 0;
    public SpriteText txt_autoshot;
    void Update()
    {
        // DEPTH works as a one-shot flag. At 0 the widgets load from the options; at 100 they stop
        // reloading, so the player's edits are not overwritten.
        if (DEPTH == 0)
        {
            if (UserData.instance.option.is_auto_shooting == false)
            {
                btn_auto_shooting.SetToggleState("OFF");
            }
            else
            {
                btn_auto_shooting.SetToggleState("ON");
            }
            img_control.CurAnimIndex = UserData.instance.option.shooting_mode;
            
            img_control.PlayAnim(img_control.CurAnimIndex);
            slider_sound.Value = UserData.instance.option.sound;
            slider_speed.Value = UserData.instance.option.speed;
            slider_gyro.Value = UserData.instance.option.gyro;
            DEPTH = 100;
        }

        // This write-back runs every frame, so slider changes reach the options at once. They are
        // saved only when view(false) calls set_OptionSave.
        AudioListener.volume = slider_sound.Value;
        UserData.instance.option.shooting_mode = img_control.CurAnimIndex;
        UserData.instance.option.sound = slider_sound.Value;
        UserData.instance.option.speed = slider_speed.Value;
        UserData.instance.option.gyro = slider_gyro.Value;

        // The label shows a 1-based number: animation index 0 displays as the HELP_CONTROL text
        // followed by 1.
        txt_control.Text = Language.getStr("HELP_CONTROL")+(1 + img_control.CurAnimIndex) + "";
    }
    void btn_Control_Left()
    {
        if (instance == null) return;

        int count = img_control.animations.Length;
        // Adding count before subtracting keeps the modulo non-negative. With 3 animations and
        // index 0, (3+0-1)%3 gives 2, wrapping to the last animation.
        int cur_index = (count + img_control.CurAnimIndex - 1) % count;
        snd_check.Play();
        img_control.PlayAnim(cur_index);
    }
    void btn_Control_Right()
    {
        if (instance == null) return;

        int count = img_control.animations.Length;
        // Wraps forward: with 3 animations, index 2 gives (2+1)%3 = 0. Update reads the new index
        // back into shooting_mode.
        int cur_index = (img_control.CurAnimIndex + 1) % count;
        snd_check.Play();
        img_control.PlayAnim(cur_index);
    }
    public void btn_Exit()
    {
        if (instance == null) return;

        snd_check.Play();

        view(false);
    }
    public void btn_AutoShooting()
    {
        if (instance == null) return;

        // The toggle's current state name decides the stored value. ON stores true and shows a
        // warning through MessageError; any other name stores false.
        if (btn_auto_shooting.StateName == "ON")
        {
            UserData.instance.option.is_auto_shooting = true;
            MessageError.view(true, Constant.TXT("TXT_AUTOSHOOT", "자동발사는 계급이 올라 갈 수록 성능이 하락 합니다."));
        }
        else
        {
            UserData.instance.option.is_auto_shooting = false;
        }
        snd_check.Play();
    }
}
