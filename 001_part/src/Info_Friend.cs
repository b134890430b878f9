/*
 * Shows a friend-list panel with two tabs, TYPE_GAME and TYPE_KAKAO, each backed by its own
 * UIScrollList. view() creates or destroys one shared instance, and Start sets depth to 0 so the
 * next Update sends a list request for the current tab. Replies arrive through set_Receive, which
 * either parses records or hands them to helpers. Update then builds at most one list row per
 * frame and slides the tab panels toward their active positions. Button and popup callbacks send
 * delete, info and invite requests, with list_select_id and kakao_msg_player carrying the chosen
 * row from the click to the popup answer.
 */
using UnityEngine;

public class Info_Friend : MonoBehaviour {
	public const int TYPE_GAME  = 0;
	public const int TYPE_KAKAO = 1;

	const int STATE_NONE    = 0;
	const int STATE_CHANNEL = 1;
	const int STATE_LOBBY   = 2;
	const int STATE_ROOM    = 3;

	const int DEPTH_INIT        = 0;
	const int DEPTH_INIT_RCV    = 10;

    const int MAX_FRIEND_ITEM   = 5;

    /// <summary>
    /// Starts at DEPTH_INIT_RCV so Update sends nothing before Start runs; 0 means "send the list
    /// request on the next Update".
    /// </summary>
    private int depth           = DEPTH_INIT_RCV;

    public UIPanel      panel;
    public Transform    t_friend;
	public Transform    t_kakao;
	public Transform    t_left;

	public UIButton     btn_friend;
	public UIButton     btn_kakao;

	public UIScrollList scroll_friend;
	public UIScrollList	scroll_kakao;

	public Transform 	t_active_right;
	public Transform 	t_active_left;
	public Transform 	t_deactive_right;
	public Transform	t_deactive_left;

	public Transform	prefab_friend;
	public Transform	prefab_friend_add;

	public Transform	t_slider_friend;
	public Transform	t_alider_kakao;

	public int			type;

	private int			list_select_id;
	private int 		friend_cnt;
	private bool 		is_set;
	/// <summary>
	/// Row chosen in btn_List_Kakao, kept until the invite popup or the send callback uses it and
	/// sets it back to null.
	/// </summary>
	private ST_PLAYER	kakao_msg_player;

	public  SpriteText title;

	public static Info_Friend	instance = null;
    /// <summary>
    /// A second open is ignored while an instance exists. Closing dismisses the panel, destroys its
    /// root object and clears the exit handler so UI_Main no longer calls btn_Exit.
    /// </summary>
    public static void view(bool isflag, int type) {
        if (isflag)
        {
			if(instance != null)
				return;
            GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_friend"));
			// The component sits on a child named "script" of the loaded prefab, not on its root.
			instance = obj.transform.Find("script").GetComponent<Info_Friend>();
			instance.type = type;
			UI_Main.setExit(instance.btn_Exit);
        } 
		else
        {
            if(instance != null)
            {
	            instance.panel.Dismiss();
	            DestroyImmediate(instance.panel.gameObject);
				instance = null;

				UI_Main.setExit(null);
            }
        }
    }

    void Awake()
    {
		// Snaps every panel to its inactive spot so the first Updates can slide them in from
		// there.
		set_Position(t_deactive_right, t_friend, true);
		set_Position(t_deactive_right, t_kakao, true);
		set_Position(t_deactive_left, t_left, true);

		title.Text = Constant.TXT("TXT_FRIEND");
	}

    void Start()
    {
		scroll_friend.SetValueChangedDelegate(btn_List_Game);
		scroll_kakao.SetValueChangedDelegate(btn_List_Kakao);


		panel.BringIn();
		// Sliders stay hidden until a list holds more than MAX_FRIEND_ITEM rows.
		scroll_friend.slider.gameObject.SetActiveRecursively(false);
		scroll_kakao.slider.gameObject.SetActiveRecursively(false);

		depth = 0;

		friend_cnt = 0;

		// In Kakao mode the starting tab is always TYPE_KAKAO, overriding the type passed to
		// view(); otherwise the Kakao tab button is hidden.
		if(Constant.is_Kakao() == false) {
			btn_kakao.gameObject.SetActiveRecursively(false);
		} 
		else {
			type = TYPE_KAKAO;
		}
    }

    void Update()
    {
		UI_Main obj_main = UI_Main.instance;

		// Runs once per request: depth is set back to 0 by Start, the tab buttons and reply 101,
		// and set to DEPTH_INIT_RCV right after sending.
		if(depth == 0) {
			// 리스트 가져오기
			if(type == TYPE_KAKAO) {
				UserData.instance.net.send_ListKakao();
			} 
			else {
				scroll_friend.ClearList(true);
				// The game list is cleared and given the add-friend row first, so friend rows are
				// appended after it.
				scroll_friend.CreateItem(prefab_friend_add.gameObject);
				UserData.instance.net.send_ListRoomFriend();
			}

            depth = DEPTH_INIT_RCV;
		}

		switch(type) {
			case TYPE_GAME: 
				add_Item_Friend(scroll_friend);		
				break;
			case TYPE_KAKAO:
				// is_set becomes true only in add_ListFacebookComponent, so no Kakao rows are
				// built before that reply arrives.
				if(is_set)
				{
					add_Item_KakaoFriend(scroll_kakao);		
				}
				break;
		}

		set_Position();
		set_Btn_Tab();
	}

	/// <summary>
	/// Disables the button of the tab already shown so it can't be clicked again; each flag is only
	/// written when it differs, since this runs every frame.
	/// </summary>
	void set_Btn_Tab() {
		if(Constant.is_Kakao() == true) {
			if(type == TYPE_GAME) {
				if(btn_friend.controlIsEnabled == true)
					btn_friend.controlIsEnabled = false;
				if(btn_kakao.controlIsEnabled == false)
					btn_kakao.controlIsEnabled = true;
			}
			else {
				if(btn_friend.controlIsEnabled == false)
					btn_friend.controlIsEnabled = true;
				if(btn_kakao.controlIsEnabled == true)
					btn_kakao.controlIsEnabled = false;
			}
		}
		else {
			if(btn_friend.controlIsEnabled == true)
				btn_friend.controlIsEnabled = false;
		}
	}

	/// <summary>
	/// The active tab panel eases in while the other snaps to its hidden spot at once.
	/// </summary>
	void set_Position() {
		UI_Main obj_main = UI_Main.instance;

		Transform t_mine            = t_friend;
		Transform t_yours           = t_kakao;

		switch(type) {
		case TYPE_GAME:
			set_Position(t_active_right, t_friend, false);
			set_Position(t_deactive_right, t_yours, true);
			break;
		case TYPE_KAKAO:
			set_Position(t_active_right, t_yours, false);
			set_Position(t_deactive_right, t_friend, true);
			break;
		}
		set_Position(t_active_left, t_left, false);
	}

	/// <summary>
	/// With is_immediate false each call moves tgt 20% of the remaining gap, e.g. 10 units, then 8,
	/// then 6.4, and stops once within 1 unit, so it never lands exactly on src.
	/// </summary>
	public void set_Position(Transform src, Transform tgt, bool is_immediate) {

		if(is_immediate) {
			if(src.position != tgt.position)	tgt.position = src.position;
			return;
		}

		float dist = Vector3.Distance(src.position, tgt.position) ;
		if(dist > 1f){
			tgt.position = Vector3.Lerp(tgt.position, src.position, 0.2f);
		}
	}

	public void set_Receive(int flag, byte[] data) {
		UI_Main obj_main = UI_Main.instance;
		Net			net			= UserData.instance.net;

		switch(flag) {
		case 218:
			// Parses the records into ST_PLAYER components on the list object; add_Item_Friend
			// turns them into rows one frame at a time.
			add_ListComponent(data, scroll_friend);
			LoadingBar.view(false);
			break;
		case 224:
			// The reply starts with a player id; it is looked up in the list of the current tab,
			// and a reply for a row that is not there is dropped.
			int id_ = Net.readInt(data, 0);
			UIScrollList list = type == TYPE_GAME ? scroll_friend : scroll_kakao;
			ST_PLAYER player_ = get_Item(list, id_);
			if(player_ == null)
				return;
			player_.set_UserInfo(data);
			UI_Detail.view(player_);
			break;
		case 98:
			// Removes the first row whose id matches list_select_id, stored when the delete popup
			// was opened, then rechecks whether the slider is needed.
			for(int _i = 0; _i < scroll_friend.Count; ++_i) {
				UIListItemContainer item = scroll_friend.GetItem(_i);
				ST_PLAYER player = item.GetComponent<ST_PLAYER>();
				if(player == null) continue;
				if(player.id == list_select_id) {
					scroll_friend.RemoveItem(_i, true);
					break;
				}
			}
			scroll_friend.slider.gameObject.SetActiveRecursively(scroll_friend.Count > MAX_FRIEND_ITEM);
			break;
		case 101:
			// Forces a fresh list request on the next Update.
			depth = 0;
			UserData.instance.net.send_Letter_AddFriendNoti();
			break;
		case 221:
			add_ListKakaoComponent(data, scroll_kakao);
			LoadingBar.view(false);
			break;
		case 222:
			int diamond, gold;
			diamond = Net.readInt(data, 0);
			gold = Net.readInt(data, 4);
			// Two ints at offsets 0 and 4. If both are zero only a completion text is shown;
			// otherwise e.g. diamond 3, gold 0 gives "3" plus the NAME_CASH text, and the player's
			// own info is requested again.
			if(diamond == 0 && gold == 0) {
				MessageError.view(true, Constant.TXT("MSG_INVITE_FRIEND_COMPLETE", "친구 초대 완료"));
			} 
			else {
				string msg = string.Empty;
				if(diamond > 0) msg += diamond + Constant.TXT("NAME_CASH", "캐시 ") + " ";
				if(gold > 0)	msg += gold + "SP ";
				MessageError.view(true, string.Format(Constant.TXT("MSG_EARN_ITEM", "{0} 획득"), msg));

				UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
			}
			break;
		}
	}

	public void btn_List_Game(IUIObject obj) {
		if(instance == null)	return;
		UI_Main			obj_main		= UI_Main.instance;

		UIScrollList    list            = (UIScrollList)obj;

		UI_Main.instance.snd_check.Play();

		// The clicked control is a child of the row, so the row's ST_PLAYER is looked up on its
		// parent.
		Transform       t_btn           = list.LastClickedControl.transform;
		ST_PLAYER       player          = t_btn.parent.GetComponent<ST_PLAYER>();
		if(t_btn.name == "btn_select") {
			string txt_popup = string.Format(Constant.TXT("friend delete", "{0}님을 친구 리스트에서 삭제하시겠습니까?"), player.codename);
			UI_Popup.view(popup_Select, "Friend Delete", txt_popup);
			// Kept for popup_Select and for removing the row when reply 98 arrives.
			list_select_id = player.id;
		} 
		else if(t_btn.name == "btn") {
			UserData.instance.net.send_UserInfo(player.id);
		}
		else if(t_btn.name == "btn_add") {
			Info_Friend_Add.view(true);
		}
	}

	public void btn_List_Kakao(IUIObject obj) {
		if(instance == null)	return;
		UI_Main			obj_main		= UI_Main.instance;

		UIScrollList    list            = (UIScrollList)obj;

		UI_Main.instance.snd_check.Play();

		Transform       t_btn           = list.LastClickedControl.transform;
		ST_PLAYER       player          = t_btn.parent.GetComponent<ST_PLAYER>();
		if(t_btn.name == "btn_select") {
			UIButton btn = t_btn.GetComponent<UIButton>();
			// A disabled select button still reaches this delegate, so its state is checked here.
			if(btn.controlState == UIButton.CONTROL_STATE.DISABLED)
				return;
			UI_Popup.view(popup_send_kakao_msg,
			              "Message",
			              string.Format(Constant.TXT("TXT_TOKAKAO_FRIEND_INVITE", "{0}님께 카카오톡으로 초대 메시지를 보내시겠습니까?\nSP선물은 친구 1명당 1회만 가능합니다"), player.codename));
			kakao_msg_player = player;
		} 
		else if (t_btn.name == "btn" && player.id != 0){
			UserData.instance.net.send_UserInfo(player.id);
		}

	}

	public void popup_send_kakao_msg(IUIObject obj) {
		// With USE_FACEBOOK set, the answer is handled by popup_send_Facebook_msg instead.
		if(Constant.USE_FACEBOOK){
			popup_send_Facebook_msg(obj);
			return;
		}
		UI_Main obj_main = UI_Main.instance;

		UIBtnChangePanel item = (UIBtnChangePanel)obj;
		if(item.name == "yes") {
			UI_Main.instance.snd_yes.Play();
			string msg = string.Format(Constant.TXT("TXT_TOKAKAO_ME_INVITE", "님이 당신을 초대 합니다.\n\n"), UserData.instance.my_data.kakao_name);
			msg += Constant.SC_KAKAO_MSG;
			
			// The invite flag is set both on the shared entry in UserData and on the row's own
			// component.
			UserData.get_KakaoPlayer(kakao_msg_player.kakao_id).kakao_is_invite = true;
			kakao_msg_player.kakao_is_invite = true;			
			
			UserData.instance.net.send_Recommend(kakao_msg_player.kakao_id);
			UserData.instance.kakao_Recommend(kakao_msg_player.kakao_id);
			
			kakao_msg_player = null;
		} else {
			UI_Main.instance.snd_no.Play();
		}
		UI_Popup.view(false);
	}

	public void popup_Select(IUIObject obj) {
		UI_Main obj_main = UI_Main.instance;

		UIBtnChangePanel item = (UIBtnChangePanel)obj;
		if(item.name == "yes") {
			UI_Main.instance.snd_yes.Play();
			UserData.instance.net.send_FriendDel(list_select_id);
		} else {
			UI_Main.instance.snd_no.Play();
		}
		UI_Popup.view(false);
	}

	public void btn_Exit() {
		UI_Main.instance.snd_check.Play();
		view(false, 0);
		UI_Lobby.view(true);
	}

	public void btn_Friend() {
		if(type == TYPE_GAME)	return;
		UI_Main.instance.snd_check.Play();

		type  = TYPE_GAME;
		depth = 0;
	}

	public void btn_Kakao() {
		if(type == TYPE_KAKAO)	return;
		UI_Main.instance.snd_check.Play();

		type = TYPE_KAKAO;
		depth = 0;
	}

	/// <summary>
	/// Each call turns one ST_PLAYER component that add_ListComponent placed on the list object
	/// into a row, copies its fields and destroys it. Destroy takes effect at the end of the frame,
	/// so the next Update finds the next component. The loading bar stays up until t_friend is
	/// within 1 unit of world origin.
	/// </summary>
	public void add_Item_Friend(UIScrollList list) {
		LoadingBar.view(true);

		if(Vector3.Magnitude(t_friend.position) > 1f) {
			return;
		}

		LoadingBar.view(false);

		if(Time.frameCount % 1 != 0)
			return;
		ST_PLAYER pl = list.GetComponent<ST_PLAYER>();
		if(pl == null)
			return;

        Transform       t_prefab    = list.CreateItem(prefab_friend.gameObject).transform;
		Item_Friend     item        = t_prefab.Find("script").GetComponent<Item_Friend>();
		ST_PLAYER       target		= item.user;

		target.id   		 = pl.id;
		target.codename 	 = pl.codename;
		target.guild_mark[0] = pl.guild_mark[0];
		target.guild_mark[1] = pl.guild_mark[1];
		target.guild_mark[2] = pl.guild_mark[2];
		target.guild_mark[3] = pl.guild_mark[3];
		target.guild_name    = pl.guild_name;
		target.score    	 = pl.score;
		
		Destroy(pl);

		list.slider.gameObject.SetActiveRecursively(list.Count > MAX_FRIEND_ITEM ? true : false);
    }
	
	public void add_Item_KakaoFriend(UIScrollList list) {
		
		if(Constant.USE_FACEBOOK){
			add_Item_FacebookFriend(scroll_kakao);
			return;
		}
		
		LoadingBar.view(true);
		
		if(Vector3.Magnitude(t_kakao.position) > 1f) {
			return;
		}
		
		LoadingBar.view(false);

		if(Time.frameCount % 1 != 0)
			return;

		// Both arrays are read again each frame; rows are built only up to their combined length.
		ST_PLAYER[] kakao_players  = UserData.instance.kakao_list.GetComponents<ST_PLAYER>();
		ST_PLAYER[] app_players  = UserData.instance.kakao_app_list.GetComponents<ST_PLAYER>();

		// friend_cnt counts rows already built across both arrays; app_players entries come first,
		// then kakao_players entries indexed from friend_cnt - app_players.Length.
		if(kakao_players.Length + app_players.Length <= friend_cnt)	{
			return;
		}

		// Index example: with 3 app players and friend_cnt 4, the row comes from kakao_players[1].
		if(friend_cnt < app_players.Length) {
			Transform       t_prefab    = list.CreateItem(prefab_friend.gameObject).transform;
			ST_PLAYER       player      = t_prefab.GetComponent<ST_PLAYER>();
			player.kakao_set_Data(app_players[friend_cnt]);
		}
		else {
			Transform       t_prefab    = list.CreateItem(prefab_friend.gameObject).transform;
			ST_PLAYER       player      = t_prefab.GetComponent<ST_PLAYER>();
			player.kakao_set_Data(kakao_players[friend_cnt - app_players.Length]);
		}

		if(kakao_players.Length + app_players.Length > MAX_FRIEND_ITEM)
			scroll_kakao.slider.gameObject.SetActiveRecursively(true);		
		// friend_cnt is only reset to 0 in Start.
		friend_cnt++;
	}

	/// <summary>
	/// Returns the first row whose ST_PLAYER id matches, or null; containers without ST_PLAYER are
	/// skipped.
	/// </summary>
	public ST_PLAYER get_Item(UIScrollList list, int id) {
		int cnt = list.Count;
		for (int _i = 0 ; _i < cnt ; _i++)  {
			UIListItemContainer item = list.GetItem(_i);
			ST_PLAYER player = item.GetComponent<ST_PLAYER>();
			if(player != null) {
				if(player.id == id) {
					return player;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Updates the state of the first row in the current tab whose codename equals user; when no
	/// row matches, nothing happens.
	/// </summary>
	public void set_Receive_ConnectInfo(string user, int status, string  status_info) {
		UIScrollList list = type == TYPE_GAME ? scroll_friend : scroll_kakao;
		int cnt = list.Count;
		for (int _i = 0 ; _i < cnt ; _i++)  {
			UIListItemContainer item = list.GetItem(_i);
			ST_PLAYER player = item.GetComponent<ST_PLAYER>();
			if(player == null)
				continue;
			if(user == player.codename) {
				player.state      = status;
				player.state_info = status_info;
				break;
			}

		}
		
	}

	private ST_PLAYER get_ListkakaoComponent(ST_PLAYER[] list, string id_kakao) {// 카카오톡 리스트
		foreach (ST_PLAYER player in list) {
			if(player.kakao_id == id_kakao) {
				return player;
			}
		}

		return null;
	}
      
	public void add_ListComponent(byte[] data, UIScrollList list) {
		// Layout: a 4-byte count, then 60-byte records. Record 2 starts at 4 + 120 = 124, so its
		// score is read at 172.
		int cnt = Net.readInt(data, 0);

		for(int _i = 0 ; _i < cnt ; _i++) {
            ST_PLAYER player= list.gameObject.AddComponent<ST_PLAYER>();
			int adv = 4 + (_i * 60);
			player.id			= Net.readInt(data, adv + 0);
			player.codename		= Net.readStringU(data, adv + 4, 20);
			player.guild_mark[0] = Net.readByte(data, adv + 24);
			player.guild_mark[1] = Net.readByte(data, adv + 25);
			player.guild_mark[2] = Net.readByte(data, adv + 26);
			player.guild_mark[3] = Net.readByte(data, adv + 27);
			player.guild_name	= Net.readStringU(data, adv + 28, 20);
			player.score		= Net.readInt(data, adv + 48);

		}
    }

	public void add_ListKakaoComponent(byte[] data, UIScrollList list) {
		if(Constant.USE_FACEBOOK){
			add_ListFacebookComponent(data, list);
			return;
		}
		
		
	}
	
	/// <summary>
	/// Like add_Item_KakaoFriend but only app players are used, one row per frame, and no loading
	/// bar is shown.
	/// </summary>
	public void add_Item_FacebookFriend(UIScrollList list) {
		
		if(Vector3.Magnitude(t_kakao.position) > 1f) {
			return;
		}
		

		if(Time.frameCount % 1 != 0)
			return;

		ST_PLAYER[] kakao_players  = UserData.instance.kakao_list.GetComponents<ST_PLAYER>();
		ST_PLAYER[] app_players  = UserData.instance.kakao_app_list.GetComponents<ST_PLAYER>();

		if(app_players.Length <= friend_cnt) {
			return;
		}

		Transform       t_prefab    = list.CreateItem(prefab_friend.gameObject).transform;
		ST_PLAYER       player      = t_prefab.GetComponent<ST_PLAYER>();
		player.kakao_set_Data(app_players[friend_cnt]);
		if(friend_cnt < app_players.Length && app_players[friend_cnt].codename == null) {

		}

		if(app_players.Length > MAX_FRIEND_ITEM)
			scroll_kakao.slider.gameObject.SetActiveRecursively(true);		
		friend_cnt++;
	}
	
	/// <summary>
	/// Uses the same 60-byte records as add_ListComponent plus a long at offset 52. Its decimal
	/// text is matched against kakao_id of the existing kakao_app_list entries, and records with no
	/// match are skipped. Matched entries get the record fields, and is_set then lets Update start
	/// building rows.
	/// </summary>
	public void add_ListFacebookComponent(byte[] data, UIScrollList list) {
		int cnt = Net.readInt(data, 0);
		ST_PLAYER[] fb_list  = UserData.instance.kakao_app_list.GetComponents<ST_PLAYER>();
		for(int _i=0 ; _i<cnt ; _i++) {
			int adv = 4 + (_i * 60);
			string user_id = Net.readLong(data, adv + 52) + string.Empty;
			ST_PLAYER player = get_ListkakaoComponent(fb_list, user_id);
			if(player == null){
				continue;
			}
			player.id			= Net.readInt(data, adv + 0);
			player.codename		= Net.readStringU(data, adv + 4, 20);
			Debug.Log("COde Name="+ player.codename);
			player.guild_mark[0] = Net.readByte(data, adv + 24);
			player.guild_mark[1] = Net.readByte(data, adv + 25);
			player.guild_mark[2] = Net.readByte(data, adv + 26);
			player.guild_mark[3] = Net.readByte(data, adv + 27);
			player.guild_name	= Net.readStringU(data, adv + 28, 20);
			player.score		= Net.readInt(data, adv + 48);
			// A record with a codename counts as downloaded and is marked as not yet invited.
			if(player.codename != null){
				player.kakao_is_download = true;
				player.kakao_is_invite = false;
			}
		}
		is_set=true;
	}
	
	
	public void popup_send_Facebook_msg(IUIObject obj){
		UI_Main obj_main = UI_Main.instance;

		UIBtnChangePanel item = (UIBtnChangePanel)obj;
		if(item.name == "yes") {
			UI_Main.instance.snd_yes.Play();


			string msg = string.Format(Constant.TXT("TXT_TOKAKAO_ME_INVITE", "님이 당신을 초대 합니다.\n\n"), UserData.instance.my_data.kakao_name);
			msg += Constant.SC_KAKAO_MSG;

			FacebookController.instance.fbook_toSend(msg, kakao_msg_player.kakao_id);
			
			// Registers the callback that checks the send result; kakao_msg_player stays set until
			// that callback matches it.
			FacebookController.fbooK_postEvent(cbSend_Facebook_msg);
			
		} else {
			UI_Main.instance.snd_no.Play();
		}
		UI_Popup.view(false);
	}
	
	
	void cbSend_Facebook_msg(string message){
		Debug.Log("cbSend_Facebook_msg("+message+") debug:"+Constant.DEV_MODE);
		// Counts as sent only when the reply text contains the invitee's kakao_id. The invite is
		// recorded and sent to the server only when DEV_MODE is 0. Passing null afterwards
		// unregisters this callback.
		if(message != null && message.IndexOf(kakao_msg_player.kakao_id) != -1){
			if(Constant.DEV_MODE == 0){
				UserData.get_KakaoPlayer(kakao_msg_player.kakao_id).kakao_is_invite = true;
				kakao_msg_player.kakao_is_invite = true;			
				
				UserData.instance.net.send_Recommend(kakao_msg_player.kakao_id);
				UserData.instance.kakao_Recommend(kakao_msg_player.kakao_id);
			}
			kakao_msg_player = null;
			FacebookController.fbooK_postEvent(null);
		}
	}
}
