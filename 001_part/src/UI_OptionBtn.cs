/*
 * Lets the player rearrange seven on-screen control buttons and keeps their positions in
 * PlayerPrefs. view(true) opens the screen once. set_Init records each button's layout position
 * before set_Load applies any saved positions, so that btn_Init can restore the layout. Exit
 * writes the positions with set_Save, then view(false) saves the user options and destroys the
 * screen. Each position is stored as two floats, under the button key plus _X and _Y.
 */
using UnityEngine;

public class UI_OptionBtn : MonoBehaviour {
    public const string KEY_GRENADE = "GRENADE";
    public const string KEY_SHOT = "SHOT";
    public const string KEY_ZOOM = "ZOOM";
    public const string KEY_RUN = "RUN";
    public const string KEY_JUMP = "JUMP";
    public const string KEY_STAND = "STAND";
    public const string KEY_TURN = "TURN";
    public UIPanel panel;
    public static UI_OptionBtn instance = null;
    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null) return;
            GameObject game_obj = (GameObject)Instantiate(Resources.Load("panel/option_btn"));
            instance = game_obj.transform.Find("script").GetComponent<UI_OptionBtn>();

            instance.panel.BringIn();
            // set_Init must run before set_Load. Swapped, it would record the saved positions as
            // the defaults, and btn_Init could no longer restore the prefab layout.
            instance.set_Init();
            instance.set_Load();

            Debug.Log("UI_Option Exit true");
            UI_Main.setExit(instance.btn_Exit);
        }
        else
        {
            if (instance != null)
            {
                UserData.instance.option.set_OptionSave();
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;

                Debug.Log("UI_Option Exit false");
                UI_Main.setExit(null);
            }
        }
    }

    public Vector3 pos_grenade;
    public Vector3 pos_shot;
    public Vector3 pos_zoom;
    public Vector3 pos_run;
    public Vector3 pos_jump;
    public Vector3 pos_stand;
    public Vector3 pos_turn;

    public UIButton btn_grenade;
    public UIButton btn_shot;
    public UIButton btn_zoom;
    public UIButton btn_run;
    public UIButton btn_jump;
    public UIButton btn_stand;
    public UIButton btn_turn;
    public AudioSource snd_check;
	
    public SpriteText txt_title;
    public SpriteText txt_desc;

    void Awake()
    {
        txt_title.Text = Language.getStr("TXT_CONTROL_SETTING_TITLE");
        txt_desc.Text = Language.getStr("TXT_CONTROL_SETTING_DESC");
    }
    void Update()
    {
        // DropHandled is set again on all seven buttons every frame, not just once at startup.
        btn_grenade.DropHandled = true;
        btn_shot.DropHandled = true;
        btn_zoom.DropHandled = true;
        btn_run.DropHandled = true;
        btn_jump.DropHandled = true;
        btn_stand.DropHandled = true;
        btn_turn.DropHandled = true;
    }

    public void btn_Exit()
    {
        // Positions are written before view(false) destroys the panel, because the button
        // transforms are destroyed with it.
        set_Save();
        snd_check.Play();
        view(false);
    }

    public void set_Init()
    {
        pos_grenade = btn_grenade.transform.position;
        pos_shot = btn_shot.transform.position;
        pos_zoom = btn_zoom.transform.position;
        pos_run = btn_run.transform.position;
        pos_jump = btn_jump.transform.position;
        pos_stand = btn_stand.transform.position;
        pos_turn = btn_turn.transform.position;
    }
    public void btn_Init()
    {
        // Restores the layout recorded by set_Init, not the saved one. Nothing is written until
        // exit calls set_Save.
        btn_grenade.transform.position = pos_grenade;
        btn_shot.transform.position = pos_shot;
        btn_zoom.transform.position = pos_zoom;
        btn_run.transform.position = pos_run;
        btn_jump.transform.position = pos_jump;
        btn_stand.transform.position = pos_stand;
        btn_turn.transform.position = pos_turn;
        UI_Main.instance.snd_no.Play();
    }
    void set_Load()
    {
        // Only the grenade X key is checked. Its presence is taken to mean all seven buttons were
        // saved, since set_Save writes them as one set.
        if (PlayerPrefs.HasKey(KEY_GRENADE + "_X"))
        {
            btn_grenade.transform.position = _load(KEY_GRENADE);
            btn_shot.transform.position = _load(KEY_SHOT);
            btn_zoom.transform.position = _load(KEY_ZOOM);
            btn_run.transform.position = _load(KEY_RUN);
            btn_jump.transform.position = _load(KEY_JUMP);
            btn_stand.transform.position = _load(KEY_STAND);
            btn_turn.transform.position = _load(KEY_TURN);
        }
    }
    public Vector3 _load(string key)
    {
        // Z is forced to 0 because only X and Y are stored, so a button whose layout Z is nonzero
        // ends up at Z 0 after a load. A missing key reads as 0.
        return new Vector3(
            PlayerPrefs.GetFloat(key+"_X"),
            PlayerPrefs.GetFloat(key + "_Y"),
            0
            );

    }
    public void set_Save()
    {
        _save(KEY_GRENADE, btn_grenade.transform.position);
        _save(KEY_SHOT, btn_shot.transform.position);
        _save(KEY_ZOOM, btn_zoom.transform.position);
        _save(KEY_RUN, btn_run.transform.position);
        _save(KEY_JUMP, btn_jump.transform.position);
        _save(KEY_STAND, btn_stand.transform.position);
        _save(KEY_TURN, btn_turn.transform.position);
    }
    public void _save(string key, Vector3 pos)
    {
        // Keys are the button key plus a suffix; SHOT gives SHOT_X and SHOT_Y.
        PlayerPrefs.SetFloat(key + "_X", pos.x);
        PlayerPrefs.SetFloat(key + "_Y", pos.y);
    }
}
