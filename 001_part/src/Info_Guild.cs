/*
 * Opens and closes the clan main window as one static instance loaded from a resource prefab. It
 * also switches among the info, board, list and destroy sub-panels, each a static singleton with
 * its own view method. A tab button closes the other sub-panels, opens its own, and disables only
 * its own button. Server replies enter through set_Receive, which forwards each packet flag to
 * whichever sub-panel is open. Every frame it redraws the player's emblem and slides the left
 * panel toward its active spot. Once the local clan id is 0, it swaps itself for the no-clan
 * screen.
 */
using UnityEngine;


public class Info_Guild : MonoBehaviour
{
    public static Info_Guild instance = null;

    public UIPanel panel;

    public Transform t_active_left;

    public Transform t_deactive_left;
	
    public Transform t_left;

    public UIButton btn_clan;
	
	public UIButton btn_info;
			
	public UIButton btn_board;
	
	public UIButton btn_list;
	
	public UIButton btn_destroy;
		
	public Clan_Mark clan_mark;
	
	public SpriteText title;


	//-------------------------------------
	public static void view(bool isflag){
			
		if(isflag){
			// already exist
			if(instance != null) return;
						
			GameObject popup = (GameObject)Instantiate(Resources.Load("panel/info_guild"));				 
			// The component sits on a child named "script" inside the prefab, not on the prefab
			// root.
			instance = popup.transform.Find("script").GetComponent<Info_Guild>();
			instance.panel.BringIn();
			
			// Only the clan master may open the emblem editor, so the clan button follows master
			// status each time the window opens.
			if (UserData.instance.my_clan.is_Master(UserData.instance.my_data.id)) {
				instance.btn_clan.controlIsEnabled = true;
			}else{
				instance.btn_clan.controlIsEnabled = false;
			}
			
			// The info tab is the default, so its button starts disabled while the other tabs stay
			// pressable.
			Info_Guild_Info.view(UserData.instance.my_clan != null);
			instance.btn_info.controlIsEnabled = false;
			instance.btn_board.controlIsEnabled = true;
			instance.btn_list.controlIsEnabled = true;
			instance.btn_destroy.controlIsEnabled = true;
			
			// Registers btn_Exit as the shared exit handler; closing clears it again so the main
			// UI does not call into a destroyed window.
			UI_Main.setExit(new delegateExitView(instance.btn_Exit));
		}else{
			if(instance != null){
				
				// Closing tears down every sub-panel and popup first, so none outlives the window;
				// Board and List close on a null argument rather than false.
				Info_Guild_Info.view(false);
				Info_Guild_Detail_Add.view(false);
				Info_Guild_Board.view(null);
				Info_Guild_List.view(null);
				Info_Guild_List_Class.view(false);
				Info_Guild_Destroy.view(false);
				Info_Guild_Mark.view(false);
				
				MessageError.view(false,null);
				
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
				
				UI_Main.setExit(null);
			}
		}
	}
	
	void Awake(){
		
		// Clan details are requested only when the player already has a guild; the matching reply
		// (flag 177) is only logged here.
		if (UserData.instance.my_data.guild_id != 0) {
			UserData.instance.net.send_Clan_Detail(UserData.instance.my_data.guild_id);			
		}
		// Snaps the left panel to its hidden position at once, so that Update can then slide it in
		// toward t_active_left.
		set_Position(t_deactive_left, t_left, true);
		
		title.Text = Language.getStr("TXT_TITLE_CLAN");
		
	}
	
	void Update(){
		set_Display();
		
		// 가입된 클랜원이 아닐 경우 배제!
		if(UserData.instance.my_clan.id == 0){
			view(false);
			Info_Guild_None.view(true);
		}
		
		set_Position();
	}
	
	void set_Position(){
		set_Position(t_active_left, t_left, false);			
	}
		
	/// <summary>
	/// When not immediate, each call covers 20% of the remaining gap: a 100-unit gap becomes 80,
	/// then 64. Movement stops once the gap is 1 unit or less, so the panel does not keep creeping.
	/// </summary>
	public void set_Position(Transform src, Transform tgt, bool is_immediate){
		if (is_immediate) {
			if(src.position != tgt.position) tgt.position = src.position;
		}else{
			float dist = Vector3.Distance(src.position, tgt.position);
			if(dist > 1) tgt.position = Vector3.Lerp(tgt.position,src.position, 0.2f);
		}
	}
	
	public void set_Display(){
		clan_mark.draw(UserData.instance.my_data);
	}

	/// <summary>
	/// Flags are routed by number to the sub-panel that handles them; a reply whose target panel is
	/// not open is dropped.
	/// </summary>
	public void set_Receive(int flag, byte[] data){
		switch (flag) {
		case 180:
			if(Info_Guild_Mark.instance != null) Info_Guild_Mark.instance.set_Receive( flag,  data);
			break;
		case 181:
		case 183:
		case 185:
			if(Info_Guild_Info.instance != null) Info_Guild_Info.instance.set_Receive( flag,  data);
			break;
		
		case 182:
		case 213:
			if(Info_Guild_List.instance != null) Info_Guild_List.instance.set_Receive( flag,  data);
			break;
		
		case 184:
			if(Info_Guild_Destroy.instance != null) Info_Guild_Destroy.instance.set_Receive( flag,  data);
			break;
		
		case 192:
		case 193:
			if(Info_Guild_Board.instance != null) Info_Guild_Board.instance.set_Receive( flag,  data);
			break;		
			
		case 177:
			Debug.Log("Info_Guild PK_CLAN_DETAIL!!");
			break;

		}
	}

	//----------------------------------------
	public void btn_Clan(){
		// Opens the emblem editor on top of the current tab without closing it.
		UI_Main.instance.snd_check.Play();
		MessageError.view(false,null);
		Info_Guild_Mark.view(true);
	}

	public void btn_Info(){
		// Pressing the tab that is already open returns before any sound or change.
		if(Info_Guild_Info.instance != null) 						return;
		
		UI_Main.instance.snd_check.Play();
		MessageError.view(false,null);
	
		Info_Guild_Board.view(null);
		Info_Guild_List.view(null);
		Info_Guild_Destroy.view(false);
		
		Info_Guild_Info.view(UserData.instance.my_clan != null);
		
		instance.btn_info.controlIsEnabled = false;
		instance.btn_board.controlIsEnabled = true;
		instance.btn_list.controlIsEnabled = true;
		instance.btn_destroy.controlIsEnabled = true;

	}
	
	public void btn_Board(){
		if(Info_Guild_Board.instance != null) 						return;

		UI_Main.instance.snd_check.Play();
		MessageError.view(false,null);
	
		Info_Guild_Info.view(false);
		Info_Guild_List.view(null);
		Info_Guild_Destroy.view(false);
		
		Info_Guild_Board.view(UserData.instance.my_clan);
		
		instance.btn_info.controlIsEnabled = true;
		instance.btn_board.controlIsEnabled = false;
		instance.btn_list.controlIsEnabled = true;
		instance.btn_destroy.controlIsEnabled = true;

	}
	
	public void btn_List(){
		if(Info_Guild_List.instance != null) 						return;

		UI_Main.instance.snd_check.Play();
		MessageError.view(false,null);
	
		Info_Guild_Info.view(false);
		Info_Guild_Board.view(null);
		Info_Guild_Destroy.view(false);
				
		Info_Guild_List.view(UserData.instance.my_clan);
		
		instance.btn_info.controlIsEnabled = true;
		instance.btn_board.controlIsEnabled = true;
		instance.btn_list.controlIsEnabled = false;
		instance.btn_destroy.controlIsEnabled = true;

	}
	
	public void btn_Destroy(){
		if(Info_Guild_Destroy.instance != null) 					return;

		UI_Main.instance.snd_check.Play();
		MessageError.view(false,null);
		
		Info_Guild_List.view(null);
		Info_Guild_Info.view(false);
		Info_Guild_Board.view(null);
		
		Info_Guild_Destroy.view(true);
		
		instance.btn_info.controlIsEnabled = true;
		instance.btn_board.controlIsEnabled = true;
		instance.btn_list.controlIsEnabled = true;
		instance.btn_destroy.controlIsEnabled = false;
	}
	
	/// <summary>
	/// Leaving the clan window always lands the player back in the lobby.
	/// </summary>
	public  void btn_Exit(){ // exit scene
		UI_Main.instance.snd_check.Play();
		view(false);
		UI_Lobby.view(true);
	}
}
