/*
 * Panel where the player leaves the clan, or disbands it if they are the master. The button asks
 * for confirmation in a popup, and "yes" sends the destroy request. Reply 184 closes the panel,
 * announces the change in room chat, refreshes user info, clears the local clan, and swaps the
 * clan window for the no-clan screen.
 */
using UnityEngine;


public class Info_Guild_Destroy : MonoBehaviour
{
    public static Info_Guild_Destroy instance = null;

	public UIPanel panel;
	
	public SpriteText txt_btn_title;

	public SpriteText txt_title;

	public SpriteText txt_titleSub;

	public SpriteText txt_desc;

	public SpriteText txt_descSub;

	public static void view(bool isflag){
			
		if(isflag){
			// already exist
			if(instance != null) return;		// 중복 팝업 방지
						
			GameObject popup = (GameObject)Instantiate(Resources.Load("panel/info_guild_destroy"));				 
			instance = popup.transform.Find("script").GetComponent<Info_Guild_Destroy>();
			instance.panel.BringIn();

		}else if(instance != null){
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	public void btn_Destroy(){
		
		UI_Popup.view(new EZValueChangedDelegate(popup_Select), "-WARNING-", Language.getStr("CLAN_BREAKOUT"));
		UI_Main.instance.snd_equip.Play();
	}
	
	public void set_Receive(int flag, byte[] data){
		switch (flag) {
		case 184:
			view (false);
			
			Debug.Log ("클랜탈퇴");
			
			NetChat room_chat 					= Room_Chatting.instance.script_chat;
			ST_GUILD local_clan					= UserData.instance.my_clan;
			ST_PLAYER my_data					= UserData.instance.my_data;
			
			// Master status is checked before set_ClanInfo(null) clears the clan, so the chat
			// message reflects the role the player held.
			if(local_clan.is_Master(my_data.id)){
		    	room_chat.send_Chat( "R", my_data.codename, Language.getStr("CLAN_DESTROY"));
			}
			else{
		    	room_chat.send_Chat( "R", my_data.codename, Language.getStr("CLAN_WITHDRAW"));
			}
	   		
			// 클랜원들의 길드id 갱신을 위해
			
			UserData.instance.net.send_UserInfo(my_data.id);
			
			local_clan.set_ClanInfo(null);
			
			Info_Guild.view (false);
			Info_Guild_None.view (true);
			break;
		}
	}
	
	public void popup_Select(IUIObject obj) {
    	UIBtnChangePanel script = (UIBtnChangePanel)obj;

        // Popup buttons are told apart by GameObject name; any button not named "yes" counts as a
        // refusal.
        if(script.name == "yes"){
        	UserData.instance.net.send_Clan_Destroy(UserData.instance.my_clan.id);
    		UI_Main.instance.snd_yes.Play();
        }else{
    		UI_Main.instance.snd_no.Play();
        }
		// The popup closes whichever button was pressed.
		UI_Popup.view(false);
    }

	void  Awake(){
		txt_btn_title.Text = Constant.TXT("TXT_GUILD_NEXT", "Next");
		txt_title.Text = Constant.TXT("TXT_TITLE_GUILD_DESTROY", "ABOUT BREAK AWAY");
		txt_titleSub.Text = Constant.TXT("TXT_TITLE_GUILD_DESTROY_SUB", "탈퇴에 대하여");
		txt_desc.Text = Constant.TXT("TXT_DESC_GUILD_DESTROY");
		txt_descSub.Text = Constant.TXT("TXT_DESC_GUILD_DESTROY_SUB");

	}
}
