/*
 * Shows the player's own clan details in a single-instance panel loaded from resources, and Update
 * refreshes the figures from UserData every frame. The static view opens or destroys the one
 * instance. init fills the localized titles and the notice, and decides what only the clan master
 * may edit. Button handlers open the member-add and rename panels or send a new notice. Server
 * replies arrive through set_Receive by packet flag, update the shared UserData clan, and call
 * init again so the panel matches.
 */
using UnityEngine;

public class Info_Guild_Info : MonoBehaviour
{
	public UIPanel panel;
	public UITextField input_info;

	public SpriteText txt_name;
	public SpriteText txt_user;
	public SpriteText txt_master;
	public SpriteText txt_rate;
	public SpriteText txt_win;
	public SpriteText txt_point;
	public SpriteText txt_rank;
	public PackedSprite mark_write;
	public UIButton btn_add;
	public UIButton btn_clan_rename;

	public SpriteText txt_master_title;
	public SpriteText txt_name_title;
	public SpriteText txt_user_title;
	public SpriteText txt_rate_title;
	public SpriteText txt_win_title;
	public SpriteText txt_point_title;
	public SpriteText txt_rank_title;
	public SpriteText txt_control;
	
	public static Info_Guild_Info instance = null;
	/// <summary>
	/// Passing true creates the panel only if none exists, so repeated calls keep one instance.
	/// Passing false dismisses it, destroys its root object and clears the static reference so a
	/// later call can load it again.
	/// </summary>
	public static void view(bool is_flag)
	{
		if(is_flag)
		{
			if(instance != null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_guild_detail"));
			instance = obj.transform.Find("script").GetComponent<Info_Guild_Info>();
			instance.panel.BringIn();
			
			return;
		}
		
		if(instance != null)
		{
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	void Start()
	{
		init();
	}
	
	void Update()
	{
		ST_PLAYER my_data = UserData.instance.my_data;
		ST_GUILD my_clan = UserData.instance.my_clan;
		txt_name.Text = my_clan.name_clan;
		txt_user.Text = my_clan.member_now + " / " + my_clan.member_max;
		txt_master.Text = my_clan.name_master;
		// Win rate is wins over total games, with the divisor floored at 1 so a clan with no games
		// shows 0.000 instead of dividing by zero; 7 wins and 3 losses give 7/10 = 0.700.
		txt_rate.Text = string.Format("{0:F3}", (float)my_clan.win/(float)Mathf.Max(1, my_clan.win+my_clan.lose));
		txt_win.Text = ""+my_clan.win;
		txt_point.Text = ""+my_clan.point;
		txt_rank.Text = ""+my_clan.rank;
		
		// Once the clan reaches 50 member slots the add button is switched off; Update never
		// switches it back on.
		if(my_clan.member_max >= 50)
		{
			if(btn_add.controlIsEnabled)
				btn_add.controlIsEnabled = false;
		}
		
		// Rename access follows master status every frame, and each check comes first so the
		// control is written only when its state changes.
		if(my_clan.is_Master(my_data.id))
		{
			if(!btn_clan_rename.controlIsEnabled)
				btn_clan_rename.controlIsEnabled = true;
		}
		else
		{
			if(btn_clan_rename.controlIsEnabled)
				btn_clan_rename.controlIsEnabled = false;
		}
	}
	
	void init()
	{
		txt_master_title.Text	= Constant.TXT("TXT_CLASS_MASTER", "마스터");
		txt_user_title.Text		= Constant.TXT("TXT_GUILD_USER", "MEMBER");
		txt_rate_title.Text		= Constant.TXT("TXT_GUILD_RATE", "승률");
		txt_win_title.Text		= Constant.TXT("TXT_GUILD_WIN", "승");
		txt_point_title.Text	= Constant.TXT("TXT_GUILD_POINT");
		txt_rank_title.Text		= Constant.TXT("TXT_GUILD_RANK", "랭킹");
		Constant.GetFontAutoSize(txt_name_title, Constant.TXT("TXT_GUILD_NAME", "클랜명"), 25);
		txt_control.Text		= Constant.TXT("TXT_GUILD_INFO_CONTROL");
		
		ST_PLAYER my_data = UserData.instance.my_data;
		ST_GUILD my_clan = UserData.instance.my_clan;
		
		// A null, empty or single-dash notice counts as unset and shows the localized default text
		// instead.
		if(my_clan.notice == null || my_clan.notice.Equals(string.Empty) || my_clan.notice.Equals("-"))
			input_info.Text = Language.getStr("CLAN_DEFAULT_INFO");
		else
			input_info.Text = my_clan.notice;
		
		// Only the clan master may edit the notice or add member slots; for everyone else the
		// field, the write mark and the add button are disabled.
		if(!my_clan.is_Master(my_data.id))
		{
			input_info.controlIsEnabled = false;
			instance.mark_write.active = false;
			btn_add.controlIsEnabled = false;
		}
		else
		{
			input_info.controlIsEnabled = true;
			instance.mark_write.active = true;
			btn_add.controlIsEnabled = true;
		}
	}
	
	public void btn_Add()
	{
		Info_Guild_Detail_Add.view(true);
		
		UI_Main.instance.snd_equip.Play();
	}
	
	public void btn_Info()
	{
		int len = UI_Util.check_StringLen(input_info.Text, 60);
		
		if(len == UI_Util.EMPTY)
		{
			if(UI_Popup.instance == null)
				UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_INFO_EMPTY"));
			
			return;
		}
		
		// Over 60 (1), or over two rendered lines, so a short text with line breaks can still be
		// rejected.
		if(len == UI_Util.OVER || input_info.spriteText.GetDisplayLineCount() > 2)
		{
			if(UI_Popup.instance == null)
				UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_INFO_INPUT_OVER"));
			
			return;
		}
		
		UserData.instance.net.send_Clan_Info(UserData.instance.my_clan.id, input_info.Text);
	}
	
	/// <summary>
	/// 183 carries the new member_max at offset 0 and refreshes user info. 181 confirms the notice
	/// change, so the field's text is copied into UserData as the stored notice. 185 confirms a
	/// rename, requests fresh user info and hides the loading bar that the rename panel shows.
	/// </summary>
	public void set_Receive(int flag, byte[] data)
	{
		switch(flag)
		{
		case 183:
			UserData.instance.my_clan.member_max = Net.readInt(data, 0);
			UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
			init();
			MessageError.view(true, Constant.TXT("EXPAND_CLAN_MEMBER", "클랜원확장"));
			break;
			
		case 181:
			UserData.instance.my_clan.notice = input_info.Text;
			init();
			MessageError.view(true, Constant.TXT("CHANGE_CLAN_INFO", "소개글변경"));
			break;
			
		case 185:
			UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
			MessageError.view(true, Language.getStr("CLAN_RENAME"));
			LoadingBar.view(false);
			break;
		}
	}
	
	public void btn_ClanRename()
	{
		Info_Guild_Rename.view(true);
	}
}
