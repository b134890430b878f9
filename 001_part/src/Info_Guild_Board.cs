/*
 * Clan board panel that shows the clan notice and up to 50 posts, lets members post, and lets the
 * master edit the notice. Opening the panel only sets flag_req_list, and Update sends the list
 * request once the panel has finished its transition. Reply 192 fills the notice and the post
 * list. Reply 193 answers a post or notice change by requesting the list again.
 */
using System;

using UnityEngine;


public class Info_Guild_Board : MonoBehaviour
{
    public static Info_Guild_Board instance = null;

	public UIPanel panel;
	
	public SpriteText txt_Control;
		
	public UIScrollList list;
	
	public UIListItem item;
	
	public PackedSprite mark_write;
	
	public UITextField input_notice;
	
	public UITextField input_board_new;
	
	public UIScrollList scroll_board;
	
	public Transform prefab;
	
	public Transform t_slider_board;

//-----------------------------------------	
	bool flag_req_list = false;

	public static void view(ST_GUILD data){
			
		// Any non-null clan opens the panel and null closes it; the clan's own fields are not read
		// here.
		if(data != null){
			// already exist
			if(instance != null) 		return;		// 중복 팝업 방지
						
			GameObject popup = (GameObject)Instantiate(Resources.Load("panel/info_guild_board"));				 
			instance = popup.transform.Find("script").GetComponent<Info_Guild_Board>();
			
			instance.input_notice.Text = string.Empty;
			
			// Only the master can edit the notice, and the write mark is shown only when the field
			// is editable.
			instance.input_notice.controlIsEnabled = UserData.instance.my_clan.is_Master(UserData.instance.my_data.id);
			
			if(instance.input_notice.controlIsEnabled){
				instance.mark_write.active = true;
			}
			else{
				instance.mark_write.active = false;
			}
			
			instance.panel.BringIn();

			instance.flag_req_list = true;
			
			// The loading bar is hidden again when reply 192 arrives.
			LoadingBar.view(3f, instance.panel.transform);
		}
		else if(instance != null){
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}
	
	void Start(){
		txt_Control.Text = Constant.TXT("TXT_INPUT_NOTICE", "게시글을 남겨주세요. 클랜마스터는 공지의 수정이 가능합니다.");
		
		list.slider.gameObject.SetActiveRecursively(false);
	}
	
	void Update(){
		
		if(flag_req_list && !panel.IsTransitioning){
			flag_req_list = false;
			
			UserData.instance.net.send_Board_List(UserData.instance.my_data.guild_id, 0, 50);
		}
		
		
	}
	
	/// <summary>
	/// The notice goes out through send_Board_Add with 1 as the second argument, while btn_New
	/// posts with 0.
	/// </summary>
	public void set_Notice(){
		
		// Text is checked against a 50-character limit; empty or too-long text shows a popup,
		// unless one is already open, and sends nothing.
		int reval = UI_Util.check_StringLen(input_notice.Text, 50);
		if(reval == UI_Util.EMPTY){	// len==0
			if(UI_Popup.instance == null)	
			UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_NOTICE_EMPTY"));
			return;
		}else
		if(reval == UI_Util.OVER){	// len>50
			if(UI_Popup.instance == null)	
			UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_NOTICE_INPUT_OVER"));
			return;
		} 
		Debug.Log("set_Notice :" + input_notice.Text);
		// 공지사항 변경
		
		UserData.instance.net.send_Board_Add(UserData.instance.my_clan.id, 1, input_notice.Text);
	}
		
	public void btn_New(){
		int reval = UI_Util.check_StringLen(input_board_new.Text, 50);
		if(reval == UI_Util.EMPTY){	// len==0
			if(UI_Popup.instance == null)
			UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_BOARD_EMPTY"));
			return;
		}else
		if(reval == UI_Util.OVER){	// len>50
			if(UI_Popup.instance == null)
			UI_Popup.view(0, "--INFO--", Language.getStr("CLAN_BOARD_INPUT_OVER"));
			return;
		} 
		
		Debug.Log("Board New :" + input_board_new.Text);
		// 쓰기
		
		UserData.instance.net.send_Board_Add(UserData.instance.my_clan.id, 0, input_board_new.Text);
	}
	
	
	public void set_Receive(int flag, byte[] data){
		switch (flag) {
		
		case 192:
			// Packet layout: a count at offset 0, the message count at 4, the 200-byte notice at
			// 8, then 230-byte posts from 208. Each post holds a 20-byte sender, a 10-byte date
			// and 200 bytes of text, so post 2 starts at 2 * 230 + 208 = 668.
			int total_num			= Net.readInt(data, 0);
			int message_num			= Net.readInt(data, 4);
			
			string message			= Net.readStringU(data, 8, 200);	// 메세지	
			// An empty notice, or one that is just "-", shows the default notice text.
			if(message == null || message.Equals(string.Empty) || message.Equals("-")){
				instance.input_notice.Text = Language.getStr("CLAN_NOTICE_DEFAULT");
	    	}else{
				instance.input_notice.Text = message;
	    	}
			
	    	int unitsize = 230;
			// The list is cleared first so that a refresh after posting does not duplicate
			// entries.
			list.ClearList( true );
			for (int i = 0; i < message_num; i++) {
				int offset	= i * unitsize + 208;
				string sender					= Net.readStringU(data, offset, 20);		// 아이디(닉네임)
				string indate					= Net.readStringU(data, offset + 20, 10);	// 날짜
				string message1					= Net.readStringU(data, offset + 30, 200);	// 공지 text
				
				GameObject itemext = null;
			    itemext = (GameObject)Instantiate(prefab.gameObject);
			    Item_Board script = itemext.transform.Find("script").GetComponent<Item_Board>();	
						
			    script.txt_sender.Text = sender;
			    script.txt_date.Text = indate;
			    script.txt_msg.Text = message1;
			    						
			    list.AddItem(itemext);
			}
			
			// The slider is shown only when there are more than three posts.
			if(list.Count > 3) list.slider.gameObject.SetActiveRecursively(true);
			else 			   list.slider.gameObject.SetActiveRecursively(false);
		
			LoadingBar.view(false);
			break;
			
		case 193:
		    // A successful add triggers the same request for posts 0 to 50, which refreshes the
		    // board through reply 192.
		    UserData.instance.net.send_Board_List(UserData.instance.my_data.guild_id, 0, 50);
			break;
			
		}
	}

}
