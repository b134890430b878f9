/*
 * Shows the signed-in player's ID card: a record panel with a rank icon, clan mark, win rate,
 * kill/death ratio, item counts, cash and SP. The static view opens one shared card from the
 * "panel/info_idcard" prefab and, when passed null, closes and destroys it. The ST_PLAYER given to
 * view is only checked for null. Every frame, Update redraws the card from
 * UserData.instance.my_data. The buttons either leave for the shop's codename screen or return to
 * the lobby; both close the card first.
 */
using UnityEngine;

public class Info_Idcard : MonoBehaviour {

    public UIPanel panel, panel_right, panel_left;
    public PackedSprite rank_icon;
    public SpriteText txt_sp, txt_cash, str_codename, str_rank, str_clan, str_win_point, str_kill_death, str_kill, str_death, str_win, str_score, str_ranking;
    public SpriteText[] txt_subject;
    public SpriteText txt_item_primary, txt_item_secondary, txt_item_exp, txt_item_g_plus, txt_item_g_up, txt_item_hp, txt_item_knife, txt_item_respawn, txt_item_teamkill;

    public ST_PLAYER player_info;
    private int rank_grade;

    //#FOX_UI
    public Info_Idcard_Item _Info_Idcard_Item;
    public Clan_Mark _Clan_Mark;
    public SpriteText txt_title;
    
    #region INSTANCE
    public static Info_Idcard instance = null;    

    public static void view(ST_PLAYER st)
    {
        // The card opens only when none exists and a player is given. Calling view again with a
        // player while the card is open does nothing.
        if (instance == null && st != null)
        {
            GameObject idcard = (GameObject)Instantiate(Resources.Load("panel/info_idcard"));
            // The prefab must have a child named "script" that carries this component; otherwise
            // instance stays null.
            instance = idcard.transform.Find("script").GetComponent<Info_Idcard>();
            instance.panel.BringIn();
            //ui behavior script
            instance._Info_Idcard_Item.panel_info.Dismiss();
            // Registers btn_Exit as the main UI's exit handler for as long as the card is open;
            // the closing branch clears it again.
            UI_Main.setExit(instance.btn_Exit);
        }
        else if (st == null && instance != null)
        {
            instance.panel.Dismiss();
            // Clearing instance afterwards lets the next view call build a fresh card from the
            // prefab.
            DestroyImmediate(instance.panel.gameObject);
            instance = null;
            UI_Main.setExit(null);
        }
    }
    #endregion

	void Awake()
	{
        panel_left.BringIn();
        panel_right.BringIn();

        //#FOX_UI
        txt_title.Text = Constant.TXT("TXT_MYINFO");

        if (panel_left)
        {
            // The community button under the left panel is hidden on every card, so btn_Naver
            // cannot be reached through it.
            UIButton btn =  panel_left.transform.Find("btn_naver").GetComponent<UIButton>();
            btn.Hide(true);
        }
        //#FOX_UI end
	}

    void Start()
    {
    }

    void Update()
    {
        // Redrawing every frame keeps the rank, stats and the cash/SP lines below in step with any
        // change to my_data while the card is open.
        set_Detail(UserData.instance.my_data);
        rank_icon.PlayAnim(rank_grade);
        if (gameObject.active == false) DestroyImmediate(panel.gameObject);

        //#FOX_UI
        txt_cash.Text = "" + UserData.instance.my_data.cash;
        txt_sp.Text = "" + UserData.instance.my_data.sp;
    }

    public void set_Detail(ST_PLAYER info)
    {
        player_info = info;

        //#FOX_UI
        txt_subject[0].Text = Language.getStr("TXT_CODENAME");
        txt_subject[1].Text = Language.getStr("TXT_RANK");
        txt_subject[2].Text = Language.getStr("TXT_CLAN");
        txt_subject[3].Text = Language.getStr("TXT_WIN_PCT");
        txt_subject[4].Text = Language.getStr("TXT_K_D");
        txt_subject[5].Text = Language.getStr("TXT_KILL");
        txt_subject[6].Text = Language.getStr("TXT_DEATH");
        txt_subject[7].Text = Language.getStr("TXT_WIN");
        txt_subject[8].Text = Language.getStr("TXT_SCORE");
        txt_subject[9].Text = Language.getStr("TXT_RANKING");

        //#FOX_UI
        txt_item_primary.Text = "" + info.get_Item(0);
        txt_item_secondary.Text = "" + info.get_Item(1);
        txt_item_exp.Text = "" + info.get_Item(2);
        txt_item_g_plus.Text = "" + info.get_Item(3);
        txt_item_g_up.Text = "" + info.get_Item(4);
        txt_item_hp.Text = "" + info.get_Item(5);
        txt_item_knife.Text = "" + info.get_Item(6);
        txt_item_respawn.Text = "" + info.get_Item(7);
        txt_item_teamkill.Text = "" + info.get_Item(8);

        int rank = info.get_Rank();
        // The denominator is clamped to at least 1, so a player with no games shows 0 instead of
        // dividing by zero. For example, 3 wins and 1 loss gives 0.75, which becomes "75%"; 2 wins
        // and 1 loss gives "66.67%".
        float pct = ((float)info.cnt_win / (float)Mathf.Max(1,info.cnt_win + info.cnt_lose)); 
        pct = Mathf.Min(100.0f, pct * 100.0f);
        // Deaths are clamped the same way: 10 kills and 0 deaths gives 10/1, shown as "10.000".
        float kd = ((float)info.cnt_kill / (float)Mathf.Max(1,info.cnt_death));
        //#FOX_UI
        _Clan_Mark.draw(info);

        str_codename.Text = info.codename;
        // The same rank value is used as the icon animation index in Update and as the index into
        // Data.grade, so it must be valid for both.
        rank_grade = rank;
        str_rank.Text = Data.grade[rank].getName();
        // A guild_id of 0 means the player has no clan.
        if (info.guild_id == 0) str_clan.Text = "---";
        else str_clan.Text = info.guild_name;

        str_win_point.Text = pct.ToString("##0.##") + "%";
        str_kill_death.Text = kd.ToString("0.000");
        str_kill.Text = "" + info.cnt_kill;
        str_death.Text = "" + info.cnt_death;
        str_win.Text = "" + info.cnt_win;
        str_score.Text = "" + info.score;
        str_ranking.Text = "" + info.rank;
    }

    #region BUTTON
    //코드네임 정보 수정으로 이동
    public void btn_MoveCodename()
    {
        UI_Popup.view(popup_MoveCodename, "--INFO--", Constant.TXT("MSG_CHANGE_CODENAME","코드네임 변경 화면으로 이동하시겠습니까?"));
    }
    public void popup_MoveCodename(IUIObject obj)
    {
        UIBtnChangePanel btn = (UIBtnChangePanel)obj;

        // The popup reports which button was pressed through its name; only "yes" leads to the
        // shop.
        if (btn.name == "yes")
        {
            UI_Main.instance.snd_equip.Play();
            // The card is closed before the shop opens. Setting panel_pre afterwards makes the
            // shop return to the lobby panel rather than to the card.
            view(null);
            UI_Shop.view(true, true, UI_Shop.TYPE_ETC);
            UI_Shop.instance.panel_pre = UI_Lobby.instance.panel;
        }
        else UI_Main.instance.snd_no.Play();
        UI_Popup.view(false);
    }
    //패널로 다시 돌아가기
    public void btn_Exit()
    {
        UI_Main.instance.snd_check.Play();
        // The card closes first, then the lobby is shown again.
        Info_Idcard.view(null);

        UI_Lobby.view(true);
    }
    //커뮤니티 주소로 이동(선택사항)
    public void btn_Naver()
    {
        UI_Main.instance.snd_check.Play();
        Application.OpenURL("http://community.example/cafe");
    }
    #endregion
}
