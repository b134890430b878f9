/*
 * Renames the clan. The field starts with the current clan name, and btn_Ok checks its length
 * against a limit of 6. It then sends the request with the player's guild id, shows a loading bar
 * and closes at once. The 185 reply is handled by Info_Guild_Info, which hides that bar.
 */
using UnityEngine;

public class Info_Guild_Rename : MonoBehaviour
{
	public UIPanel panel;
	public UITextField textfiled;
	public SpriteText txt_price;
	public SpriteText txt_title;
	public SpriteText txt_title_sub;
	
	public static Info_Guild_Rename instance = null;
	public static void view(bool isflag)
	{
		if(isflag)
		{
			if(instance != null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_guild_rename"));
			instance = obj.transform.Find("script").GetComponent<Info_Guild_Rename>();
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
		textfiled.Text = UserData.instance.my_data.guild_name;
		txt_price.Text = ""+Constant.SC_CLAN_RENAME;
		txt_title.Text = Constant.TXT("TXT_GUILD_RENAME_TITLE");
		txt_title_sub.Text = Constant.TXT("TXT_GUILD_RENAME_TITLE_SUB");
	}
	
	public void btn_Ok()
	{
		int len = UI_Util.check_StringLen(textfiled.Text, 6);

		// An already open popup suppresses the warning, but an empty or over-long name still
		// blocks the request.
		if(len == UI_Util.EMPTY)
		{
			if(UI_Popup.instance == null)
				UI_Popup.view(0, "--INFO--", Language.getStr("NONE_INPUT"));
			
			return;
		}
		
		if(len == UI_Util.OVER)
		{
			if(UI_Popup.instance == null)
				UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_NAME_OVER"));
			
			return;
		}

		int id = UserData.instance.my_data.guild_id;
		UserData.instance.net.send_Clan_Rename(id, textfiled.Text);
		LoadingBar.view(5f);
		UI_Main.instance.snd_yes.Play();
		
		view(false);
	}
	
	public void btn_Exit()
	{
		view(false);
		UI_Main.instance.snd_no.Play();
	}
}
