/*
 * Offers clan creation to a player without a clan. It shows the cost and the player's SP, checks
 * the SP and the name, and sends the create request. Flag 176 only refreshes user info, which the
 * per-frame Update then shows as the new SP. Flag 177 closes this panel and opens the clan info
 * panel.
 */
using UnityEngine;

public class Info_Guild_None : MonoBehaviour
{
	public UIPanel panel;
	public UITextField input_name;
	public SpriteText txt_price;
	public SpriteText txt_sp;

	public SpriteText txt_title;
	public SpriteText txt_title_sub;
	public SpriteText txt_title_back;

	public static Info_Guild_None instance = null;
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance != null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_guild_none"));
			instance = obj.transform.Find("script").GetComponent<Info_Guild_None>();
			
			return;
		}
		
		if(instance != null)
		{
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	void Awake()
	{
		txt_title.Text 		= Constant.TXT("TXT_GUILD_CREATE_TITLE");
		txt_title_sub.Text	= Constant.TXT("TXT_GUILD_CREATE_TITLE_SUB");
		txt_title_back.Text = Constant.TXT("TXT_TITLE_CLAN");
	}
	
	void Update()
	{
		txt_price.Text = "" + Constant.SC_CLAN_CREAT;
		txt_sp.Text = "" + UserData.instance.my_data.sp;
	}
	
	public void set_Receive(int flag, byte[] data)
	{
		switch(flag)
		{
		case 176:
			UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
			break;
		case 177:
			view(false);
			LoadingBar.view(false);
			
			Info_Guild.view(true);
			break;
		}
	}
	
	public void btn_Send()
	{
		UI_Main.instance.snd_yes.Play();
		int my_sp 		= UserData.instance.my_data.sp;
		int req_sp		= Constant.SC_CLAN_CREAT;
		
		// SP is checked before the name, so a player short of SP sees only that notice.
		if(req_sp > my_sp)
		{
			string notice = string.Format(Language.getStr("SP_NOT_ENNOUGH"), ("" + (req_sp - my_sp)));
			UI_Popup.view(0, "-NOTICE-", notice);
			return;
		}
		
		// Names must pass check_StringLen with a limit of 6. Empty and over-limit names each get
		// their own popup, and an already open popup suppresses the new one while still blocking
		// the request.
		int len = UI_Util.check_StringLen(input_name.Text, 6);
		
		if(len == UI_Util.EMPTY)
		{
			if(UI_Popup.instance == null)
				UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_NAME_EMPTY"));
			
			return;
		}
		
		if(len == UI_Util.OVER)
		{
			if(UI_Popup.instance == null)
				UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_NAME_OVER"));
			
			return;
		}
		
		UserData.instance.net.send_Clan_Creat(input_name.Text);
		LoadingBar.view(2f);
	}
	
	public void btn_Exit()
	{
		view(false);
		UI_Lobby.view(true);
	}
}
