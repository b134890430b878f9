/*
 * Runs the mailbox window: view(true) instantiates the panel prefab and registers btn_Exit, and
 * Awake shows a loading bar and arms a one-shot list request that Update sends once the right
 * panel stops transitioning. Replies come in through set_Receive, which builds rows from packet
 * 161 and passes write, gift and detail replies on to the matching sub-panel instances. set_Check
 * and set_Delete find rows by letter id. The list reply and set_Delete both show the scroll slider
 * only when the row count exceeds MAX_LETTER_ITEM.
 */
using UnityEngine;

public class Info_Letter : MonoBehaviour {
	/* =============================================================
	/* public by Inspector
	============================================================= */
	public UIPanel			panel;
	public UIPanel			panel_right;
	public UIPanel			panel_left;
	public UIScrollList		list;
	public Transform 		item;
	public SpriteText		txt_none;
	public SpriteText		txt_title;
	/// <summary>
	/// Threshold for the scroll slider; with exactly 5 rows it stays hidden.
	/// </summary>
	const int MAX_LETTER_ITEM = 5;
	
	/* =============================================================
	/* private & protected & others
	============================================================= */
	bool flag_req_list;
	
	/* =============================================================
	/* static function
	============================================================= */
	public static Info_Letter instance = null;
	/// <summary>
	/// Opening is a no-op while a panel exists, so only one mailbox instance lives at a time;
	/// closing also shuts the detail, write, gift and error panels before destroying this one.
	/// </summary>
	public static void view(bool isflag){
		if(isflag){
			if(instance!=null) return;
			GameObject pb = (GameObject)Instantiate(Resources.Load("panel/info_letter"));
			// The component sits on a child named script rather than on the prefab root, so it is
			// found through Find.
			instance = pb.transform.Find("script").GetComponent<Info_Letter>();
			instance.panel.BringIn();
			UI_Main.setExit(instance.btn_Exit);
		}else if(instance!=null){
			Info_Letter_Detail.view(false);
			Info_Letter_Write.view(false);
			Info_Letter_Gift.view(false);
			MessageError.view(false, null);
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			// Clearing instance lets a later view(true) build a fresh window, since the open
			// branch returns early while it is set.
			instance = null;
			UI_Main.setExit(null);
		}
	}
	
	/* =============================================================
	/* Unity Function
	============================================================= */
	void Awake(){
		txt_title.Text = Language.getStr("help_letter_title");
		txt_none.active = false;
		txt_none.Text = string.Empty;
		panel_left.BringIn();
		panel_right.BringIn();
		flag_req_list = true;

		// Hidden again by LoadingBar.view(false) when the 161 list reply is handled.
		LoadingBar.view(2f,panel_right.transform);
	}
	
	// Use this for initialization
	void Start () {
		// The slider starts hidden, and the row count decides its visibility later.
		list.slider.gameObject.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	void Update () {
		// Waiting for the slide-in to finish keeps the request from going out mid-transition, and
		// clearing the flag first makes it a single send.
		if( flag_req_list && panel_right.IsTransitioning==false ){
			flag_req_list = false;
			UserData.instance.net.send_Letter_List();
		}
	}
	
	/* =============================================================
	/* User Function
	============================================================= */
	public void set_Check(int _id){
		// Linear search by id that stops at the first match and does nothing if no row matches.
		for(int i=0; i<list.Count; ++i){
			UIListItemContainer container = (UIListItemContainer)list.GetItem(i);
			ST_LETTER letter = container.GetComponent<ST_LETTER>();
			if(_id==letter.id){
				letter.check = 1;
				break;
			}
		}
	}
	
	public void set_Delete(int _id){

			for(int i=0; i<list.Count; ++i){
				UIListItemContainer container = (UIListItemContainer)list.GetItem(i);
				ST_LETTER letter = container.GetComponent<ST_LETTER>();
				if(_id==letter.id){
				// Removes only the first matching row, and the empty-text and slider checks below
				// run even when nothing matched.
				list.RemoveItem(i, true);
				break;
				}
			}
			if(list.Count<=0){
			txt_none.active = true;
			txt_none.Text = Language.getStr("NONE_LETTER_LIST");
			}
			// Example: 6 rows with one deleted leaves 5, which is not above 5, so the slider is
			// hidden.
			if(list.Count > MAX_LETTER_ITEM)  list.slider.gameObject.SetActiveRecursively(true);
			else list.slider.gameObject.SetActiveRecursively(false);
	}
	
	public void btn_List(){
		UI_Main.instance.snd_equip.Play();
		MessageError.view(false, null);
		// Relies on the clicked control being a direct child of the row container that carries
		// ST_LETTER.
		Transform row = list.LastClickedControl.transform.parent;
		ST_LETTER letter = row.GetComponent<ST_LETTER>();
		UserData.instance.net.send_Letter_Detail(letter);
	}
	
	public void btn_Write(){
		UI_Main.instance.snd_equip.Play();
		MessageError.view(false, null);
		Info_Letter_Write.view(true);
	}
	
	public void btn_Gift(){
		UI_Main.instance.snd_equip.Play();
		MessageError.view(false, null);
		Info_Letter_Gift.view(true);
	}
	
	public void set_Receive(int flag, byte[] data){
		
		switch(flag){
			case 161: {	// 161 편지 리스트 받아오기
				if(data!=null) Debug.Log("[RCV] PK_LETTER_LIST data len = " + data.Length);
				
					// Each record is 42 bytes: the id at 0, the type at 4, the sender at 8 running
					// 20 long, check at 28, and the date at 32 running 10 long, ending at 42.
					int size = 42;
					if(data!=null){
						// Integer division drops a trailing partial record, so an 86-byte payload
						// gives two rows and the last 2 bytes are ignored.
						for(int i=0; i<data.Length/size; ++i){
							int rp = i*size;
							GameObject unit = (GameObject)Instantiate(item.gameObject);
							ST_LETTER letter = unit.GetComponent<ST_LETTER>();
							letter.id = Net.readInt(data,rp); 			// 편지 DB.id
							letter.type = Net.readInt(data,rp+4);			// 타입 (편지=1, 선물=2)
							letter.sender = Net.readStringU(data,rp+8,20); 	// 보낸 사람
							letter.check = Net.readInt(data,rp+28);
							Debug.Log("== Letter list:"+letter.check);
							letter.date = Net.readStringU(data, rp+32, 10);
							list.AddItem(unit);
						}
						
						txt_none.active = false;
						txt_none.Text = string.Empty;
					}else{
						txt_none.active = true;
						txt_none.Text = Language.getStr("NONE_LETTER_LIST");
					}
					if(list.Count > MAX_LETTER_ITEM)  list.slider.gameObject.SetActiveRecursively(true);
					else list.slider.gameObject.SetActiveRecursively(false);
				
					LoadingBar.view(false);
				}
			break;
			
			// Goes to whichever of the write and gift panels is open, or to both if both are open.
			case 160: {	// 편지쓰기, 선물하기
				if(Info_Letter_Write.instance!=null) Info_Letter_Write.instance.set_Receive(flag, data);
				if(Info_Letter_Gift.instance!=null) Info_Letter_Gift.instance.set_Receive(flag, data);
			}
			break;
			
			case 163:
			case 164: {	// 편지 보기, 선물 보기
				if(Info_Letter_Detail.instance!=null) Info_Letter_Detail.instance.set_Receive(flag, data);
			}
			break;
			
			case 162: {	// 선물 DB 보기
				// Unlike 163 and 164, this reply opens the detail panel itself before handing it
				// the data.
				Info_Letter_Detail.view(true);
				Info_Letter_Detail.instance.set_Receive(flag, data);
			}	break;
			
		}
	}
	
	public void btn_Exit(){
		UI_Main.instance.snd_check.Play();
			// Closes this window and its sub-panels first, then shows the lobby.
			view(false);
			UI_Lobby.view(true);
	}
}
