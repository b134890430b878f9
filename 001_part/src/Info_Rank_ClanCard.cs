/*
 * Shows a ranking card for one clan, built from the "panel/info_rank_clancard" prefab. Awake fills
 * the localized field titles. Passing a clan to view opens the card and writes the clan's mark,
 * name, master, intro, win rate, wins, points, rank and member count once. Passing null dismisses
 * and destroys the card. The card has no Update, so later changes to the ST_GUILD object are not
 * shown until it is reopened.
 */
using UnityEngine;

public class Info_Rank_ClanCard : MonoBehaviour {

    public UIPanel panel;
    public ST_GUILD clan;
    public Clan_Mark script_clan_mark;
    public Clan_Mark clan_makr;
    public SpriteText txt_name, txt_master, txt_intro, txt_rate, txt_win, txt_point, txt_rank, txt_user;
  
    //#FOX_UI
    public SpriteText txt_title;
    public SpriteText txt_master_title;
    public SpriteText txt_name_title;
    public SpriteText txt_user_title;
    public SpriteText txt_rate_title;
    public SpriteText txt_win_title;
    public SpriteText txt_point_title;
    public SpriteText txt_rank_title;
    public SpriteText txt_control;
    #region INSTANCE
    public static Info_Rank_ClanCard instance = null;
    public static void view(ST_GUILD _clan)
    {
        if (_clan != null)
        {
            // While a card is open, a request for another clan is ignored; the caller must close
            // the card first with view(null).
            if (instance != null) return;
            GameObject clancard = (GameObject)Instantiate(Resources.Load("panel/info_rank_clancard"));
            instance = clancard.transform.Find("script").GetComponent<Info_Rank_ClanCard>();
            instance.clan = _clan;
            instance.panel.BringIn();

            instance.clan_makr.draw_Clan(instance.clan);
            instance.txt_name.Text = instance.clan.name_clan;
            instance.txt_master.Text = instance.clan.name_master;
            // A missing notice, an empty one or a single "-" all count as having no introduction,
            // so the localized default text is shown.
            if (instance.clan.notice == null || instance.clan.notice.Equals(string.Empty) || instance.clan.notice.Equals("-"))
                instance.txt_intro.Text = Language.getStr("CLAN_DEFAULT_INFO");
            else
                instance.txt_intro.Text = instance.clan.notice;
            // The rate is a fraction, not a percentage, with three decimals. For example, 7 wins
            // and 3 losses gives "0.700". With no games the denominator is clamped to 1, giving
            // "0.000".
            instance.txt_rate.Text = string.Format("{0:F3}", (float)instance.clan.win / (float)Mathf.Max(1, instance.clan.win + instance.clan.lose));
            instance.txt_win.Text = "" + instance.clan.win;
            instance.txt_point.Text = "" + instance.clan.point;
            instance.txt_rank.Text = "" + instance.clan.rank;
            instance.txt_user.Text = instance.clan.member_now + " / " + instance.clan.member_max;
        }
        else if (instance != null)
        {
            instance.panel.Dismiss();
            DestroyImmediate(instance.panel.gameObject);
            instance = null;
        }
    }
    #endregion

    public void btn_Exit()
    {
        UI_Main.instance.snd_no.Play();
        // Closing works like view(null): the card is dismissed, its panel destroyed and the shared
        // instance cleared.
        view(null);
    }

	// Use this for initialization
	void Awake () 
	{
        //#FOX_UI
	    txt_title.Text = Constant.TXT("TXT_CLAN_CARD_TITLE");
        txt_master_title.Text = Constant.TXT("TXT_CLASS_MASTER");
        txt_user_title.Text = Constant.TXT("TXT_GUILD_USER");
        txt_rate_title.Text= Constant.TXT("TXT_GUILD_RATE");
        txt_win_title.Text= Constant.TXT("TXT_GUILD_WIN");
        txt_point_title.Text= Constant.TXT("TXT_GUILD_POINT");
        txt_rank_title.Text = Constant.TXT("TXT_GUILD_RANK");
        txt_name_title.Text = Constant.TXT("TXT_GUILD_NAME");
        txt_control.Text = Constant.TXT("TXT_GUILD_INFO_CONTROL");
	}
}
