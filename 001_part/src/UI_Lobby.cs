/*
 * Runs the lobby screen. A static view call creates one panel instance and reuses it, shows at
 * most one startup prompt on each show, and registers the exit button. The first Update after
 * Start builds 50 room slots. Later frames refresh the name and clan labels, slide the menu and
 * room list, request the room list while slot 0's ID is 0, and poll room info on a timer. Server
 * replies reach set_Receive keyed by flag, which fills slot IDs, switches to the room screen on
 * create or join, or counts letters, and buttons route to other screens.
 */
using UnityEngine;


public class UI_Lobby : MonoBehaviour
{
	/// <summary>
	/// The number of rows built in the room list, and the count requested from the server in
	/// set_SendRoomList.
	/// </summary>
	public const int MAX_ROOM = 50;
	static public UI_Lobby instance = null;
	
	static public void view(bool isflag)
	{
		if(isflag)
		{
			// The panel is instantiated only once; later show calls reuse the instance and only
			// bring its panel back in.
			if (instance == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load("panel/lobby_lobby"));
				
				instance = obj.transform.Find("script").GetComponent<UI_Lobby>();
			}

			Debug.Log("============== UI_LOBBY START");
			instance.txt_title.Text = "["+UserData.instance.channel.ch_name + "]";
			
			instance.panel.BringIn();
			UserData.instance.panel_display = instance.panel;
			instance.is_active = true;
			
			// When this check is false, t_kakao_btn and the balloon hint are hidden for the whole
			// visit.
			if( !Constant.is_Kakao() )	{
				instance.t_kakao_btn.gameObject.SetActiveRecursively(false);
				instance.ballon_txt.gameObject.SetActiveRecursively(false);
			}	
			
			// Incremented on every show call; the shop notice needs a value of 2 mod 12 and the
			// game notice 6 mod 12, so the shop notice can appear on the 2nd, 14th or 26th show,
			// and each CHK flag then blocks a repeat.
			Constant.DAILY_NOTI++;
			// The prompts form an else-if chain, so at most one appears per show: tutorial, shop
			// notice, game notice, codename prompt, then rating prompt. The tutorial needs rank 0,
			// no SF_TUTORIAL pref and is_Tuto_check still false.
			if(UserData.instance.my_data.get_Rank() == 0 && !PlayerPrefs.HasKey("SF_TUTORIAL") && !Tutorial.is_Tuto_check) {
				UI_Popup.view(instance.tutorial_Popup, "--INFO--", Constant.TXT("TXT_QES_TUTORIAL", "튜토리얼을 진행 하시겠습니까?\n\n(튜토리얼 완료시 SP와 경험치를 선물로 지급해 드립니다.)"));
				Tutorial.is_Tuto_check = true;
			}
			else
			if( !Constant.CHK[1] && Constant.SERVERCONFIG != null && Constant.DAILY_NOTI%12 == 2 && Constant.SERVERCONFIG.NOTI_SHOP != null && Constant.SERVERCONFIG.NOTI_SHOP.Length > 0)	{
				UI_Popup.view(instance.NoticeGameShop, "--NOTICE--", Constant.SERVERCONFIG.NOTI_SHOP );
				Constant.CHK[1] = true;
			}
			else
			if( !Constant.CHK[0] && Constant.SERVERCONFIG != null && Constant.DAILY_NOTI%12 == 6 && Constant.SERVERCONFIG.NOTI_GAME != null && Constant.SERVERCONFIG.NOTI_GAME.Length > 0)	{
				UI_Popup.view(0, "--NOTICE--", Constant.SERVERCONFIG.NOTI_GAME);
				Constant.CHK[0] = true;
			} else
			if( !PlayerPrefs.HasKey("CODENAME") && Constant.PLAYCOUNT > 5 ) {
				// The pref is written before the popup opens, so the codename prompt is not
				// offered again whatever the answer.
				PlayerPrefs.SetInt( "CODENAME", 1 );
				instance.btn_MoveCodename();
			} else
			if( Constant.SERVERCONFIG != null && Constant.SERVERCONFIG.NOTI_COMENT && 
				!PlayerPrefs.HasKey("COMMENT") && !Constant.CHK[2] && Constant.SERVERCONFIG != null && Constant.PLAYCOUNT > 10) {
				Constant.CHK[2] = true;

				// The rating prompt appears only if UI_Comment's panel already exists; OnEnable
				// creates it when NOTI_COMENT is on.
				if( UI_Comment.instance != null )
				UI_Comment.instance.btn_Click();
			}

			// Registers btn_Exit as the exit action while the lobby is shown, and hiding clears it
			// with null.
			UI_Main.setExit( instance.btn_Exit );
		}
		else
		{
			// Hiding dismisses the panel but keeps the instance for the next show.
			if(instance != null)
			{
				instance.panel.Dismiss();
				// With is_active false, set_Screen snaps the menus to their inactive anchors, and
				// UI_Comment and UI_TruEvent close themselves on their next Update.
				instance.is_active = false;
				UI_Main.setExit( null );
			}
		}
	}
	
	public UIPanel		panel;
	public UIScrollList	room_list;
	public Transform	room_item;
	public UIListItem[] room_objects;
	public SpriteText 	txt_name;
	public PackedSprite	img_rank;
	
	public SpriteText 	txt_clan;
	public SpriteText[]	txt_clan_outline;
	
	public Clan_Mark script_clan_mark;
	
	public Transform 	t_active;
	public Transform 	t_deactive;
	
	public SpriteText	txt_filter;
	public SpriteText 	txt_title;
	
	/// <summary>
	/// Seconds gathered since the last room info poll, compared against
	/// UserData.instance.refresh_lobby.
	/// </summary>
	public float refresh_time = 0;
	
	public bool	is_active = true;
	
	public Transform t_active_menu;
	public Transform t_deactive_menu;
	public Transform t_ui_left;
	
	public UIPanel	panel_chat_small;
	public UIPanel	panel_chat_big;
	
	public Transform t_kakao_btn;
	
	public SpriteText txt_msgs;
	/// <summary>
	/// Start sets this false so the next Update rebuilds the room slots, and it becomes true once
	/// all 50 exist.
	/// </summary>
	public static bool bStart = false;
	
	public Transform ballon_txt;
	/// <summary>
	/// OnEnable resets this to 200, and Update sets it to -2 after hiding the hint.
	/// </summary>
	int ballon_txtCount = 200;
	
	/// <summary>
	/// Resets the room data of each row in the scroll list before the list is cleared and rebuilt.
	/// </summary>
	public void set_RoomAllClear()
	{
		for(int i = 0; i < room_list.Count; ++i)
		{
			UIListItem item = (UIListItem)room_list.GetItem(i);
			Item_Lobby item_data = item.transform.Find("script").GetComponent<Item_Lobby>();
			item_data.st_room.init();
		}
	}
	
	/// <summary>
	/// Clears the shared room data and sets the key from a create or join reply with state 0 before
	/// the room screen opens.
	/// </summary>
	public void set_RoomInit(int room_key)
	{
		UserData.instance.room_data.init();
		UI_Main		ui_m = UI_Main.instance;
		ST_ROOM 	room = UserData.instance.room_data;
		
		room.ID = room_key;
		room.STATE = 0;
	}
	
	void Awake()
	{
		
	}
	
	void OnEnable()
	{
		// Places the left menu at its inactive anchor and the room list halfway toward its own, so
		// set_Screen slides both in from there.
		t_ui_left.position = t_deactive_menu.position;
		room_list.transform.position = Vector3.Lerp(room_list.transform.position, t_deactive.position, 0.5f);
		
		if(Constant.SERVERCONFIG != null && Constant.SERVERCONFIG.NOTI_COMENT)
			UI_Comment.view(true);
		// 트루 이벤트 (타이틀의 프로모션이 켠다)
		if(Constant.CARRRIER_IS_TH)
			UI_TruEvent.view(true);
		
		// The balloon hint is shown only for LOGIN_TYPE.GC, and the countdown restarts on every
		// enable.
		ballon_txtCount = 200;
		if( Constant.LOGIN_TYPE == LOGIN_TYPE.GC )	{
			if( !ballon_txt.gameObject.active )
				ballon_txt.gameObject.SetActiveRecursively(true);
		}
		else ballon_txt.gameObject.SetActiveRecursively(false);
		
		// Each enable resets the letter count and asks the server for the letter list, which the
		// 0xA1 reply then counts.
		send_getMessages();
	}
	
	void OnDisable()
	{
		LoadingBar.view( false );
		// Update turns the ad back on every frame, so hiding it here lasts only while the lobby is
		// disabled.
		Constant.showAd( false );
	}
	
	public bool isActive()
	{
		return this.gameObject.active;
	}

	// Use this for initialization
	void Start ()
	{
		LoadingBar.view(3);
		// Clearing bStart makes the first Update build the room slots instead of running the
		// normal refresh.
		bStart = false;
	}
	
	/// <summary>
	/// True while any listed panel or the loading bar exists; several buttons return early on it so
	/// screens don't stack.
	/// </summary>
	bool is_DisplayPanel()
	{
		if(UI_Detail.instance != null) return true;
		if(UI_Friend.instance != null) return true;
		if(UI_MakeRoom.instance != null) return true;
		if(LoadingBar.instance != null) return true;
		
		return false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Called every frame, so the ad stays shown for as long as the lobby runs.
		Constant.showAd( true );
		UI_Main		ui_m               = UI_Main.instance;
			
		// The first frame clears and rebuilds the rows, then returns, so refresh work starts on
		// the next frame.
		if( !bStart )	{
			room_list.ScrollListTo(0);
			set_RoomAllClear();
			room_list.ClearList ();
			room_objects = new UIListItem[MAX_ROOM];
			
			for(int i = 0; i < MAX_ROOM; ++i) {
				Transform item = room_list.CreateItem(room_item.gameObject).transform;
				// Rows are named "1" to "50" (slot 0 is "1"), and get_ItemScript matches room ids
				// against these names.
				item.name = "" + (i+1);
				
				UIListItem ui_item = item.GetComponent<UIListItem>();			
				room_objects[i] = ui_item;
				
				Item_Lobby item_data = item.Find("script").GetComponent<Item_Lobby>();
				item_data.st_room.init();
			}
			
			bStart = true;
			return;
		}
		
		set_Info();
		set_Clan();
		set_Screen();
		set_SendRoomList();
		
		// Polling pauses only when the rank, friend and idcard info panels all exist.
		if(Info_Rank.instance == null || Info_Friend.instance == null || Info_Idcard.instance == null)
		set_RequestRoomInfo();	
		
		if( ballon_txt.gameObject.active )	{
			// As in UI_Comment, the post-decrement means a count of 200 hides the hint on the
			// 202nd visible frame.
			if( ballon_txtCount-- < 0 ) {
				ballon_txt.gameObject.SetActiveRecursively(false);
				ballon_txtCount = -2;
			}
		}
	}
	
	public void set_Info()
	{
		txt_name.Text = UserData.instance.my_data.codename;
		// The rank value is used directly as the animation index of the rank icon.
		img_rank.PlayAnim(UserData.instance.my_data.get_Rank());
	}
	
	public void set_Clan()
	{
		txt_clan.Text = UserData.instance.my_data.guild_name;
		script_clan_mark.draw(UserData.instance.my_data);
		 
		// The outline texts copy the guild name so they match txt_clan.
		foreach( SpriteText ss in txt_clan_outline )	{
			ss.Text = txt_clan.Text;
		}
	}
	
	void set_Screen()
	{
		// Each frame covers 20% of the remaining distance to the active anchors, which eases in
		// without overshooting; while inactive, positions snap at once.
		float speed = 0.2f;
		if(is_active)
		{
			t_ui_left.position = Vector3.Lerp(t_ui_left.position, t_active_menu.position, speed);
			room_list.transform.position = Vector3.Lerp(room_list.transform.position, t_active.position, speed);
		}
		else
		{
			t_ui_left.position = t_deactive_menu.position;
			room_list.transform.position = t_deactive.position;
		}
	}

	public void set_RequestRoomInfo()
	{
		UI_Main 		ui_m      = UI_Main.instance;
		Net				net       = UserData.instance.net;
			
		// Time adds up only on frames that call this; with refresh_lobby at 5 and 60 fps, a round
		// of requests goes out about every 300 frames.
		refresh_time += Time.deltaTime;	
		
		float 			refresh_time_max = UserData.instance.refresh_lobby;
		if(refresh_time > refresh_time_max)
		{
			// Sends one request for each row with an ST_ROOM component, a nonzero ID and a row
			// that isn't hidden.
			foreach(UIListItem item in room_objects)
			{
				ST_ROOM room = item.GetComponent<ST_ROOM>();
				if(room == null || room.ID == 0) continue;
				if(!item.IsHidden())
				net.send_RoomInfo_Ex(room.ID);
			}
			
			refresh_time = 0;
		}		
	}
	
	void set_SendRoomList()
	{
		// Slot 0's ID serves as a sent flag: 0 sends a request for 50 rooms from index 0, and
		// setting it to 1 stops a resend each frame until a 0x20 reply that covers slot 0
		// overwrites it.
		ST_ROOM room = room_objects[0].GetComponent<ST_ROOM>();
		if(room.ID != 0) return;
		
		UI_Main 		ui_m      = UI_Main.instance;
		Net				net       = UserData.instance.net;
		
		net.send_RoomList(0, MAX_ROOM);
		room.ID = 1;
	}
	
	public void set_Receive(int flag, byte[] data)
	{
		UI_Main 		ui_m      = UI_Main.instance;
		Net				net       = UserData.instance.net;
		
		if(flag == 0x20) // 룸 리스트
		{
			// Payload layout: the start index and count are ints at bytes 0 and 4, then one room
			// id per int from byte 8. Start 10 with count 3 fills slots 10 to 12 from bytes 8, 12
			// and 16.
			int 	start = Net.readInt(data, 0);
			int 	count = Net.readInt(data, 4);
			
			for(int i = 0; i < count; ++i)
			{
				int offset = 8 + (i * 4);
				// A truncated payload ends the loop, and indexes outside the slot array are
				// skipped.
				if(offset + 4 > data.Length) break;
				
				int index = start + i;
				if(index < 0 || index >= room_objects.Length) continue;
				
				ST_ROOM room		= room_objects[index].GetComponent<ST_ROOM>();
				room.ID = Net.readInt(data, offset);
			}
		}
		else
		if(flag == 0x90) // 방 만들기
		{
			// The room key sits at byte 0. The room data is reset before the lobby hides and the
			// room screen opens, and the join branch below follows the same order.
			int 	room_key = Net.readInt(data, 0);
			set_RoomInit(room_key);	
	
			Debug.Log("0x22 [ Room Creat ]");
			Room_Chatting.instance.script_chat.send_SettingRoom();
			UI_Lobby.view(false);
			UI_Room.view(true, true);
			Room_Chatting.clear();
		}
		else
		if(flag == 0x23) // 방 참가
		{			
			int 	room_key = Net.readInt(data, 0);
			set_RoomInit(room_key);	
			
			Debug.Log("0x23 [ Room Join ]");
			Room_Chatting.instance.script_chat.send_SettingRoom();
			UI_Lobby.view(false);
			UI_Room.view(true, true);
			Room_Chatting.clear();
		}
		else
		if(flag == 0x24) // 퀵 참가
		{
			// A positive id joins that room; zero or a negative id shows a no-room notice instead.
			int room_id = Net.readInt(data, 0);
			
			if(room_id > 0)
			{
				net.send_RoomJoin(room_id);
			}
			else
			{
				UI_Popup.view(0, "--INFO--", Constant.TXT("MSG_NO_ADMISSION", "입장가능한 방이 없습니다"));
			}
			
			Debug.Log("0x24 [ Qucik Room Join ] id = " + room_id);
		}
		else
		if(flag == 0x95) // 방 만들기 긴급
		{
			// Goes to the make-room panel when it is open, or else, while a tutorial runs, the id
			// creates a TEST-mode tutorial room directly; with neither, the reply is ignored.
			if(UI_MakeRoom.instance != null)
			{
				UI_MakeRoom.instance.set_Receive(flag, data);
			}
			else
			if(Tutorial.instance != null && Tutorial.instance.IS_TUTO)
			{
				int room_id = Net.readInt(data, 0);
				net.send_RoomCreat_Ex(room_id, ROOM_MODE.TEST, 0, 0, MAP_SELECT.TUTORIAL);
			}
		}
		else
		if(flag == 0x31) // 룸 나가기
		{
			net.get_ReceiveData();
			
			Debug.Log("0x31 [ Romm Exit ]");
			Room_Chatting.instance.script_chat.send_SettingRoom();
		}
		else
		if(flag == 0x92) // 방정보 정보
		{
			int room_id = Net.readInt(data, 0);
			
			// get_ItemScript matches against row names "1" to "50", so an id outside that range
			// finds no row and the data is dropped.
			Item_Lobby item = get_ItemScript(room_id);			
			if(item != null)
			{
				item.st_room.init_Data(data);
			}
		}
		else
		if(flag == 0xA1) // 쪽지 수신
		{
			if(data != null)
			{
				// Each record is 42 bytes, and a record counts when its int at byte 28 is 0; 130
				// bytes give 3 records and the 4 leftover bytes are ignored.
				int data_Count = 42;
				int read_count = data.Length / data_Count;
				
				for(int i = 0; i < read_count; ++i)
				{
					int off_st = i * data_Count;
					int type = Net.readInt(data, off_st+28);
					
					if( type == 0 ) LETTER_LIST++;
				}
			}
			// LETTER_LIST resets only in send_getMessages, so each reply adds to the count since
			// the last request.
			instance.setMessages(LETTER_LIST);
		}
	}
	
	Item_Lobby get_ItemScript(int _id)
	{
		foreach(UIListItem item in room_objects)
		{
			if(item.transform.name == "" + _id)
			{
				return item.transform.Find("script").GetComponent<Item_Lobby>();
			}
		}
		
		return null;
	}
	
	public void btn_Room()
	{
		if(is_DisplayPanel()) return;
		
		UI_Main		ui_m               = UI_Main.instance;
		Net				net       = UserData.instance.net;
			
		UIListItem item = (UIListItem)room_list.SelectedItem;
		item.selected = false;
		
		
		Item_Lobby item_data = item.transform.Find("script").GetComponent<Item_Lobby>();
		int room_id = item_data.st_room.ID;
		int type = item_data.st_room.TYPE;
		
		// Type 0 opens make-room for this slot's id, types 1 to 3 join unless hide is above 0, and
		// type 4 does nothing.
		switch(type)
		{
			case 0: // nothing
				ui_m.snd_equip.Play();
				UI_MakeRoom.view(true, room_id, UI_MakeRoom.TYPE_MAKE);
				break;
			case 1:
			case 2:
			case 3: // join
				if(item_data.st_room.hide > 0)	break;
				
				LoadingBar.view(0.5f);
				ui_m.snd_equip.Play();
				net.send_RoomJoin(room_id);
				break;
			case 4: // cannot join
				break;
		}
	}
	
	public void btn_Quick()
	{
		if(is_DisplayPanel()) return;
	
		UI_Main		ui_m               = UI_Main.instance;
		Net				net       = UserData.instance.net;
			
		LoadingBar.view(1);
		// The reply arrives as flag 0x24 and is handled in set_Receive.
		net.send_Lobby_Quick();
	
		ui_m.snd_check.Play();
	}
	
	public void btn_QuickMake()
	{
		// Passes -1 as the room id with TYPE_QUICK, unlike btn_Room, which passes the slot's id.
		UI_MakeRoom.view(true, -1, UI_MakeRoom.TYPE_QUICK);
		
		UI_Main		ui_m               = UI_Main.instance;
		ui_m.snd_check.Play();
	}
	
	public void btn_Manager()
	{
		
	}
	
	// 옵션과 도움말은 로비 위에 뜬다 (UI_Back 이 그동안 캐릭터를 숨긴다)
	public void btn_Option()
	{
		if(is_DisplayPanel()) return;
		UI_Main.instance.snd_equip.Play();
		UI_Option.view(true);
	}
	
	public void btn_Help()
	{
		if(is_DisplayPanel()) return;
		UI_Main.instance.snd_equip.Play();
		UI_Help.view(true);
	}
	
	public void btn_Info()
	{
		UI_Main  ui_m = UI_Main.instance;
		
		ui_m.snd_equip.Play();
		// Like the friend, ranking, guild, letter and kakao buttons, this hides the lobby before
		// opening the next screen.
		UI_Lobby.view(false);	
		Info_Idcard.view(UserData.instance.my_data);
	}
	
	public void btn_Friend()
	{
		UI_Main  ui_m = UI_Main.instance;
		
		ui_m.snd_equip.Play();
		UI_Lobby.view(false);	
		Info_Friend.view(true, Info_Friend.TYPE_GAME);	
		// Writes capture.png one folder above the data path after the friend screen opens.
		captureScreen();	
	}
	
	public void btn_Ranking()
	{
		UI_Main  ui_m = UI_Main.instance;
		
		ui_m.snd_equip.Play();
		UI_Lobby.view(false);	
		Info_Rank.view(true);		
	}
	
	public void btn_Guild()
	{
		UI_Lobby.view(false);
		if(UserData.instance.my_data.guild_id != 0) {
				UI_Main		ui_m               = UI_Main.instance;
				ui_m.snd_equip.Play();
			Info_Guild.view(true);	
		} else { 
				UI_Main		ui_m               = UI_Main.instance;
				ui_m.snd_equip.Play();
			Info_Guild_None.view(true);	
		}	
	}
	
	public void btn_Letter()
	{
		IS_GET_MESSAGES = false;
		
		UI_Main  ui_m = UI_Main.instance;
	
		ui_m.snd_equip.Play();
		UI_Lobby.view(false);	
		Info_Letter.view(true);			
	}
	
	public void btn_Inventory()
	{
		bool is_enable = true;
	UI_Main	ui_m               = UI_Main.instance;
		if( is_DisplayPanel() )	is_enable = false;
		// UI_Shop.instance and UI_Inventory.instance must already exist here, as they are used
		// without a null check.
		if( UI_Shop.instance.is_DisplayPanel() )	is_enable = false;
		if( UI_Inventory.instance.is_DisplayPanel() )	is_enable = false;
		if( !is_enable )	return;
	
		is_active = false;
		// panel_pre tells the inventory which panel to return to, and the same holds for shop and
		// cash below.
		UI_Inventory.instance.panel_pre = instance.panel;
		ui_m.snd_equip.Play();
		UI_Lobby.view(false);
		UI_Inventory.view(true, true);
		UI_Inventory.instance.set_Init();
	}
	
	public void btn_Shop()
	{
		bool is_enable = true;
	UI_Main	ui_m               = UI_Main.instance;
		if( is_DisplayPanel() )	is_enable = false;
		if( UI_Shop.instance.is_DisplayPanel() )	is_enable = false;
		if( UI_Inventory.instance.is_DisplayPanel() )	is_enable = false;
		if( !is_enable )	return;
	
	is_active = false;
	UI_Shop.instance.panel_pre = instance.panel;
	ui_m.snd_equip.Play();
		UI_Lobby.view(false);
		UI_Shop.view(true, true, -1);
		UI_Shop.instance.set_Init();
	}
	
	public void btn_Cash()
	{
	UI_Main	ui_m               = UI_Main.instance;
	
	// Unlike shop and inventory, no open-panel guard applies here, so NoticeGameShop reaches the
	// cash screen directly.
	UI_Cash.instance.panel_pre = instance.panel;
	
	ui_m.snd_equip.Play();
		UI_Lobby.view(false);
		UI_Cash.view(true, true, -1);
		UI_Cash.instance.set_Init();
	}
	
	public void btn_Exit()
	{
	UI_Main	ui_m               = UI_Main.instance;
	
		if(UI_Inventory.instance.is_DisplayPanel()) return;
		if(UI_Shop.instance.is_DisplayPanel()) return;
		if(is_DisplayPanel()) return;
		
		// After the guards pass, the exit clears the alarm, hides the lobby, shows the channel
		// screen, tells the server, then destroys the room chat.
		LoadingBar.view(0.2f);
		UI_Alarm.view(false, 0, null);
		
		ui_m.snd_check.Play();
		UI_Lobby.view(false);
		UI_Channel.view(true);
		UserData.instance.net.send_Channel_Lobby();
		Room_Chatting.instance.setDestroy();
	}
	
	public void btn_MoveCodename()
	{
		UI_Popup.view(popup_MoveCodename, "--INFO--", Constant.TXT("MSG_CHANGE_CODENAME", "코드네임 변경 화면으로 이동하시겠습니까?"));
	}
	
	public void btn_Kakao()
	{
		UI_Main  ui_m = UI_Main.instance;
		
		ui_m.snd_equip.Play();
		UI_Lobby.view(false);	
		Info_Friend.view(true, Info_Friend.TYPE_KAKAO);	
	}
	
	
	//-----------------------------------//
	//-----------------------------------//
	//		POPUP
	//-----------------------------------//
	
	
	public void tutorial_Popup(IUIObject obj)
	{
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;

		if(btn.name == "yes"){	
			
			Tutorial.view(true);
			// IS_TUTO must be set before the quick-make reply arrives, since the 0x95 branch in
			// set_Receive checks it to create the tutorial room.
			Tutorial.instance.IS_TUTO = true;
			UserData.instance.net.send_Lobby_QuickMake();
		}
		else
		{
			
		}
		
		UI_Popup.view(false);
	}
	
	public void NoticeGameShop(IUIObject obj)
	{
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;

		if(btn.name == "yes"){	
			btn_Cash();
		}
		else
		{
			
		}
		
		UI_Popup.view(false);
	}
	
	public void popup_MoveCodename(IUIObject obj)
	{
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;

		if(btn.name == "yes")
		{
			UI_Lobby.view(false);
			UI_Shop.view(true, true, UI_Shop.TYPE_ETC);
			UI_Shop.instance.panel_pre = instance.panel;
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}

		UI_Popup.view(false);
	}
	
	public void popup_Select(IUIObject obj)
	{
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;
		UI_Main ui_m = UI_Main.instance;
		Net net = UserData.instance.net;

		if(btn.name == "yes")
		{
			// The room id comes from the popup instance, so it is read before UI_Popup.view(false)
			// closes the popup.
			int room_id = UI_Popup.instance.get_Data();
			net.send_RoomJoin(room_id);
			
			UI_Main.instance.snd_yes.Play();
			Debug.Log("invite request access");
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}

		UI_Popup.view(false);
	}
	
	void send_getMessages() {
		// The count is reset before the request so the 0xA1 reply counts from zero.
		IS_GET_MESSAGES = true;
		LETTER_LIST = 0;
		UserData.instance.net.send_Letter_List();
	}
	public static bool IS_GET_MESSAGES = false;
	public static int  LETTER_LIST = 0;
	public void setMessages(int msgs)
	{
		instance.txt_msgs.Text = string.Empty;
		
		// A count of 3 shows "(3)", and 0 leaves the label empty.
		if( msgs != 0 ) instance.txt_msgs.Text = string.Format("({0})", msgs);
	}
	
	public void captureScreen() {		
		string path = Application.dataPath + "/../";
		Application.CaptureScreenshot(path + "capture.png");
	}
}
