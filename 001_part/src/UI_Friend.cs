/*
 * Shows a pop-up panel of players in four tabs: friends, lobby users, clan members and Kakao
 * friends. Each tab button clears its list and sends a network request. set_Receive parses the
 * reply into ST_PLAYER components staged on the list's GameObject, or into existing Kakao
 * components. Update then turns staged entries into rows, one per list per frame, while is_set is
 * true. Clicking a row either asks the server for that player's details or sends an invite, and
 * `item` and `kakao_msg_player` carry the clicked row into the Kakao confirm callback.
 */
using System;

using UnityEngine;

using Prime31;

public class UI_Friend : MonoBehaviour
{
	/// <summary>
	/// Tab identifiers stored in `state`; 0 means no tab chosen yet, and set_Screen and
	/// get_ScrollList only recognise these four values.
	/// </summary>
	public const int STATE_FRIEND = 100;
	public const int STATE_LOBBY = 200;
	public const int STATE_CLAN = 300;
	public const int STATE_KAKAO = 400;
	public const int STATE_GUILD_SELECT = 500;
	public const int TYPE_FRIEND = Info_Friend.TYPE_GAME;
	public const int TYPE_GUILD = ST_LETTER.TYPE_GUILD_INVITE;
	
	public UIPanel panel;
	
	public UIScrollList scroll_friend;
	public UIScrollList scroll_user;
	public UIScrollList scroll_clan;
	public UIScrollList scroll_kakao;
	
	public Transform t_enable;
	public Transform t_disable;
	public Transform t_friend;
	public Transform t_user;
	public Transform t_clan;
	public Transform t_kakao;

	public Transform prefab;
	
	public UIButton btn_friend;
	public UIButton btn_user;
	public UIButton btn_clan;
	
	public UIButton btn_kakao;
	
	public Transform t_slider_friend;
	public Transform t_slider_user;
	public Transform t_slider_clan;
	public Transform t_slider_kakao;
	
	public UIRadioBtn[] btn_radio;
	
	public SpriteText txt_listnone;
	
	/// <summary>
	/// Selects the visible tab, which list a user-info reply is searched in, and which button is
	/// disabled in Update.
	/// </summary>
	public int state = 0;
	
	/// <summary>
	/// Index of the next Kakao component to show; add_ListKakao advances it by one per frame and
	/// btn_Kakao resets it to 0.
	/// </summary>
	private int friend_cnt;
	private int list_select_id;
	
	/// <summary>
	/// Gates Update's row building: every tab button sets it false before clearing its list, and a
	/// list reply sets it true.
	/// </summary>
	private bool is_set;
	
	private ST_PLAYER kakao_msg_player;
	
	/// <summary>
	/// Row last clicked in btn_List, kept so popup_send_kakao_msg can mark that same row as invited
	/// after the confirm popup.
	/// </summary>
	private Item_Friend item;
	
	/// <summary>
	/// Single open panel; null while closed, and every button handler returns early in that case.
	/// </summary>
	public static UI_Friend instance = null;

	/// <summary>
	/// Opening does nothing if a panel already exists, and closing does nothing if none exists, so
	/// repeated calls are harmless.
	/// </summary>
	public static void view(bool isflag)
	{
		if (isflag)
		{
			if (instance != null) return ;
			GameObject root = (GameObject)Instantiate(Resources.Load("panel/lobby_friend"));
			// The component lives on a child named "script" of the loaded prefab, not on its root.
			instance = root.transform.Find("script").GetComponent<UI_Friend>();
			
			instance.state = STATE_LOBBY;
			// Registers btn_Exit as the exit handler while the panel is open; closing clears it
			// again.
			UI_Main.setExitPopUp(new delegateExitView(instance.btn_Exit));
		}
		else
		{
			if (instance == null) return;
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
			UI_Main.setExitPopUp(null);
		}
	}
	
	void Start()
	{
		Net net = UserData.instance.net;
		
		t_friend.position = t_disable.position;	
		t_user.position = t_disable.position;	
		
		btn_friend.controlIsEnabled = false;
		btn_user.controlIsEnabled = true;
		
		// All four lists share one click handler, which tells them apart by the list it is given.
		scroll_friend.SetValueChangedDelegate(btn_List);
		scroll_user.SetValueChangedDelegate(btn_List);
		scroll_kakao.SetValueChangedDelegate(btn_List);
		scroll_clan.SetValueChangedDelegate(btn_List);
		
		txt_listnone.Text = string.Empty;
		
		panel.BringIn();
		
		// Opens on the lobby tab, which also sends the first list request.
		btn_User();
		
		LoadingBar.view(2f, panel.transform);
		
		if (!Constant.is_Kakao())
		{
			btn_kakao.gameObject.SetActiveRecursively(false);
		}
	}
	
	void Update()
	{
		set_Screen();
		
		// The button of the active tab is disabled, so pressing it again cannot re-request the
		// list already shown.
		btn_friend.controlIsEnabled = (state == STATE_FRIEND ? false : true);
		btn_user.controlIsEnabled = (state == STATE_LOBBY ? false : true);
		btn_clan.controlIsEnabled = (state == STATE_CLAN ? false : true);
		btn_kakao.controlIsEnabled = (state == STATE_KAKAO ? false : true);
		
		// Each call takes at most one staged entry per list, so a reply of 30 players fills its
		// list over 30 frames.
		if (is_set)
		{
			add_ListItem(scroll_friend);
			add_ListItem(scroll_user);
			add_ListItem(scroll_clan);
			
			add_ListKakao(scroll_kakao);
		}
	}

	// 수신
	public void set_Receive(int flag, byte[] data)
	{
		UI_Main main = UI_Main.instance;
		Net net = UserData.instance.net;

		if (flag == (int)P31NetCoreProtocol.RES_USER_INFO_MIN)
		{
			// The first int of the reply is the player id, looked up only in the list of the
			// current tab; if no row has it, the reply is dropped.
			int id = Net.readInt(data, 0);
			UIScrollList scroll = null;
			ST_PLAYER user = null;

			switch (state)
			{
			case STATE_FRIEND:
				user = get_Item(scroll_friend, id);
				break;
			case STATE_LOBBY:
				user = get_Item(scroll_user, id);
				break;
			case STATE_CLAN:
				user = get_Item(scroll_clan, id);
				break;
			case STATE_KAKAO:
				user = get_Item(scroll_kakao, id);
				break;
			}

			if (user == null) return;
			
			user.set_UserInfo(data);

			if (user.id == UserData.instance.my_data.id)
			{
				UI_Detail.view(user);
			}
			else
			{
				UI_Detail.view(user);
			}
		}
		else if (flag == (int)P31NetMainProtocol.LIST_USER_ROOM_LOBBY ||
				flag == (int)P31NetMainProtocol.LIST_USER_ROOM_FRIEND ||
				flag == (int)P31NetMainProtocol.LIST_USER_ROOM_CLAN)
		{
			// The list is chosen from the reply's type, so a reply that arrives after a tab switch
			// still fills the tab that asked for it.
			add_ListComponent(data, flag == (int)P31NetMainProtocol.LIST_USER_ROOM_LOBBY ? scroll_user :
				flag == (int)P31NetMainProtocol.LIST_USER_ROOM_FRIEND ? scroll_friend : scroll_clan);
			LoadingBar.view(false);
		}
		else if (flag == (int)P31NetMainProtocol.LIST_USER_ROOM_KAKAO)
		{
			// Kakao data fills the existing Kakao components; is_set then lets Update show them
			// through add_ListKakao.
			add_ListKakaoComponent(data, scroll_kakao);
			is_set = true;
			LoadingBar.view(false);
		}
	}
	
	/// <summary>
	/// Runs every frame: all four tab transforms are parked at t_disable, the active one is moved
	/// to t_enable, and only its scroll list stays active. With state 0 every tab is parked and no
	/// list is switched.
	/// </summary>
	private void set_Screen()
	{
		UI_Main main = UI_Main.instance;
		
		t_friend.position = t_disable.position;	
		t_user.position = t_disable.position;	
		t_clan.position = t_disable.position;	
		t_kakao.position = t_disable.position;
		
		if (state == STATE_FRIEND)
		{
			t_friend.position = t_enable.position;	
			
			if (!scroll_friend.active)
			{
				scroll_friend.gameObject.SetActiveRecursively(true);
			}
			
			if (scroll_user.active)
			{
				scroll_user.gameObject.SetActiveRecursively(false);
			}
			if (scroll_clan.active)
			{
				scroll_clan.gameObject.SetActiveRecursively(false);
			}
			if (scroll_kakao.active)
			{
				scroll_kakao.gameObject.SetActiveRecursively(false);
			}
		} else if (state == STATE_LOBBY)
		{
			
			t_user.position = t_enable.position;
			if (scroll_friend.active)
			{
				scroll_friend.gameObject.SetActiveRecursively(false);
			}
			
			if (!scroll_user.active)
			{
				scroll_user.gameObject.SetActiveRecursively(true);
			}
			if (scroll_clan.active)
			{
				scroll_clan.gameObject.SetActiveRecursively(false);
			}
			if (scroll_kakao.active)
			{
				scroll_kakao.gameObject.SetActiveRecursively(false);
			}
		} else if (state == STATE_CLAN)
		{
			t_clan.position = t_enable.position;
			
			if (scroll_friend.active)
			{
				scroll_friend.gameObject.SetActiveRecursively(false);
			}
			
			if (scroll_user.active)
			{
				scroll_user.gameObject.SetActiveRecursively(false);
			}
			
			if (!scroll_clan.active)
			{
				scroll_clan.gameObject.SetActiveRecursively(true);
			}
			if (scroll_kakao.active)
			{
				scroll_kakao.gameObject.SetActiveRecursively(false);
			}
		}
		else if(state == STATE_KAKAO)
		{
			t_kakao.position = t_enable.position;
			
			if (scroll_friend.active)
			{
				scroll_friend.gameObject.SetActiveRecursively(false);
			}
			
			if (scroll_user.active)
			{
				scroll_user.gameObject.SetActiveRecursively(false);
			}
			
			if(scroll_clan.active)
			{
				scroll_clan.gameObject.SetActiveRecursively(false);
			}
			if (!scroll_kakao.active)
			{
				scroll_kakao.gameObject.SetActiveRecursively(true);
			}
		}
	}
	
	//접속자리스트 선택
	public void btn_List(IUIObject obj)
	{
		if (instance == null)
		{
			return;
		}
		
		UI_Main.instance.snd_check.Play();
		UIScrollList list = (UIScrollList)obj;
		Transform t = list.LastClickedControl.transform;
			
		// The clicked control is a child of the row; the row holds the player data and its
		// "script" child holds the invite flag.
		ST_PLAYER user = t.parent.GetComponent<ST_PLAYER>();
		
		item = t.parent.Find("script").GetComponent<Item_Friend>();
		 
		// Only the row's "btn_select" button invites; a click anywhere else requests the player's
		// details, which come back through set_Receive.
		if (t.name == "btn_select")
		{
			UIButton btn = t.GetComponent<UIButton>();
			
			ST_PLAYER my_data = UserData.instance.my_data;
			ST_CHANNEL ch = UserData.instance.channel;
			ST_ROOM room = UserData.instance.room_data;
			
			string str = string.Empty;
			
			// Each row accepts one invite; the flag stays set until the list is cleared and
			// rebuilt.
			if (item.is_invite)
			{
				str += Constant.TXT("TXT_MSG_INVITED", "이미 초대하였습니다");
				MessageError.view(true, str);
				return;
			}
			
			// 카카오 상태일시
			if (state == STATE_KAKAO &&
				user.state == (int)P31NetUserRoomState.ST_USER_ROOM_STATE_LOGOUT)
			{
				if (btn.controlState == UIButton.CONTROL_STATE.DISABLED)
				{
					str = string.Format(Constant.TXT("TXT_RES_KAKAO_NOT_INVITE", "{0}님은 현재 초대를 받기 원하지 않습니다"), user.kakao_name);
					MessageError.view(true, str);
					return;
				}
				
				UI_Popup.view(popup_send_kakao_msg, "Message",
					string.Format(Constant.TXT("TXT_QES_KAKAO_TO_INVITE", "{0}님께 초대 메시지를 카카오톡으로 보내시겠습니까?"), user.kakao_name));
				kakao_msg_player = user;	
			}
			else if (user.state != (int)P31NetUserRoomState.ST_USER_ROOM_STATE_ROOM_START) // 방에 있는지
			{
				// The current room is rendered in the same text format the server puts in
				// state_info, so the two can be compared to detect a player already in this room.
				string room_id = String.Format(Constant.TXT("TXT_FRIEND_ROOM_ID", "{0}번방"), UserData.instance.room_data.ID);
				if (user.state == (int)P31NetUserRoomState.ST_USER_ROOM_STATE_ROOM_RUNNING && user.state_info == room_id)
				{
					MessageError.view(true, Constant.TXT("TXT_FRIEND_SAME_ROOM", "동일한 방에 있는 유저입니다"));
					return;
				}
				
				str = string.Empty;
				str = string.Format(Constant.TXT("TXT_FRIEND_PRIVATE_INVITE", "{0}님이 [{1} {2} 번방]으로 초대하셨습니다"),my_data.codename, ch.ch_name, room.ID);
				
				NetChat net_chat = Room_Chatting.instance.script_chat;
				net_chat.send_Chat("W", user.codename, str);
				
				MessageError.view(true, Constant.TXT("TXT_FRIEND_PRIVATE_MSG", "초대 불가능 위치에 있어 귓속말을 보냈습니다"));
			} 
			else
			{
				string ment = String.Format(Language.getStr("invite"), user.codename);
				UI_Popup.view((int)P31NetUserInformationMessage.MSG_DEFAULT, "Message", ment);
				
				// 방 초대
				list_select_id = user.id;
				UserData.instance.net.send_RoomInvite(list_select_id);
				item.is_invite = true;
			}
		}
		else
		{		
			UserData.instance.net.send_UserInfo(user.id);
		}
	}
	
	/// <summary>
	/// Called by the confirm popup; the clicked control's name tells yes from no, and the popup is
	/// closed in both cases.
	/// </summary>
	public void popup_send_kakao_msg(IUIObject obj)
	{
		UI_Main main = UI_Main.instance;
		UIBtnChangePanel popup = (UIBtnChangePanel)obj;
		
		if (popup.name == "yes")
		{
			UI_Main.instance.snd_yes.Play();
			
			string str_msg = string.Empty;
			ST_PLAYER my_data = UserData.instance.my_data;
			ST_CHANNEL ch = UserData.instance.channel;
			ST_ROOM room = UserData.instance.room_data;
			
			str_msg = string.Format(Constant.TXT("TXT_FRIEND_INVITE", "{0}({1})님이 초대를 하셧습니다 [{2} {3}번방]"), my_data.codename, my_data.kakao_name, ch.ch_name, room.ID);
			
			MessageError.view(true, Constant.TXT("TXT_FRIEND_INVITE_COMPLETE", "카카오톡 초대메세지를 보냈습니다"));
			// Uses the row saved in btn_List, so a new click between opening and answering the
			// popup would change which row is marked.
			item.is_invite = true;
			
			kakao_msg_player = null;
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}
		
		UI_Popup.view(false);
	}
	
	//카카오 버튼
	public void btn_Kakao()
	{
		if (instance == null)
		{
			return;
		}
		
		LoadingBar.view(2f);
		if (state != 0)
		{
			UI_Main.instance.snd_check.Play();
		}
		
		// Each tab handler keeps this order: stop the frame drain, clear the list, switch tab,
		// then request. A late reply for the old tab cannot then refill a list that is being
		// rebuilt.
		is_set = false;
		scroll_kakao.ClearList(true);
		friend_cnt = 0;
		state = STATE_KAKAO;
		
		UserData.instance.net.send_ListKakao();
	}
	
	//클랜 버튼
	public void btn_Clan()
	{
		if (instance == null)
		{
			return;
		}
		
		LoadingBar.view(2f);
		if (state != 0)
		{
			UI_Main.instance.snd_check.Play();
		}
		
		is_set = false;
		state = STATE_CLAN;
		scroll_clan.ClearList(true);
		
		UserData.instance.net.send_ListRoomClan();
	}
	
	//친구목록 버튼
	public void btn_Friend()
	{
		if (instance == null)
		{
			return;
		}
			
		LoadingBar.view(2f);
		if (state != 0)
		{
			UI_Main.instance.snd_check.Play();
		}
		
		is_set = false;
		scroll_friend.ClearList(true);
		state = STATE_FRIEND;
		
		UserData.instance.net.send_ListRoomFriend();
	}
	
	//접속자 버튼
	public void btn_User()
	{
		if (instance == null)
		{
			return;
		}
		
		LoadingBar.view(2f);
		
		UI_Main main = UI_Main.instance;
		Net net = UserData.instance.net;
		
		if (state != 0)
		{
			UI_Main.instance.snd_check.Play();
		}
		is_set = false;
		scroll_user.ClearList(true);
		state = STATE_LOBBY;
		
		UserData.instance.net.send_ListRoomLobby();
	}
	
	public void btn_Exit()
	{
		if (instance == null)
		{
			return;
		}
		
		UI_Main.instance.snd_no.Play();
		
		view(false);
	}

	// 리스트 컴포넌트 작성
	public void add_ListComponent(byte[] data, UIScrollList list)
	{
		int cnt = Net.readInt(data, 0);
		
		for (int i=0; i<cnt; i++)
		{
			ST_PLAYER user = list.gameObject.AddComponent<ST_PLAYER>();

			int ofs = 4 + (i * 60);
			user.id = Net.readInt(data, ofs);
			// Name field read with length 20; the next field starts 20 bytes later at ofs+24.
			user.codename = Net.readStringU(data, ofs+4, 20);
			user.guild_mark[0] = Net.readByte(data, ofs+24);
			user.guild_mark[1] = Net.readByte(data, ofs+25);
			user.guild_mark[2] = Net.readByte(data, ofs+26);
			user.guild_mark[3] = Net.readByte(data, ofs+27);
			user.guild_name = Net.readStringU(data, ofs+28, 20);
			user.score = Net.readInt(data, ofs+48);
		}
		
		is_set = true;
	}

	// 리스트 출력
	public void add_ListItem(UIScrollList list)
	{
		if (Time.frameCount % 1 != 0) return;

		ST_PLAYER[] components = list.GetComponents<ST_PLAYER>();
		if (components == null || components.Length == 0) return;

		// 리스트 표시
		foreach (ST_PLAYER comp in components)
		{
			Transform t = list.CreateItem(prefab.gameObject).transform;		
			Item_Friend item = t.Find("script").GetComponent<Item_Friend>();
			
			set_Copy(comp, item.user);
			
			// Unity destroys the component at the end of the frame, so the next frame's
			// GetComponents no longer returns it.
			Destroy(comp);
			
			return;
		}
	}
	
	/// <summary>
	/// Linear search by Kakao id string; returns the first match or null.
	/// </summary>
	public static ST_PLAYER get_ListkakaoComponent(ST_PLAYER[] list, string id_kakao)
	{
		foreach(ST_PLAYER comp in list)
		{
			if (comp.kakao_id == id_kakao)
			{
				return comp;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Uses the same 60-byte records, plus a long Kakao id at ofs+52 turned into its decimal
	/// string. Records whose id matches no component on kakao_app_list are skipped; matches get
	/// their game fields filled in place.
	/// </summary>
	public static void add_ListKakaoComponent(byte[] data, UIScrollList list)
	{
		int cnt = Net.readInt(data, 0);
		Transform root = UserData.instance.kakao_app_list.transform;
		ST_PLAYER[] components = root.GetComponents<ST_PLAYER>();
		
		for (int i=0; i<cnt; i++)
		{
			int ofs = 4 + (i * 60);
			string kakao_id = Net.readLong(data, ofs+52) + "";
			ST_PLAYER user = get_ListkakaoComponent(components, kakao_id);
			
			if (user == null) continue;
			
			user.id = Net.readInt(data, ofs);
			user.codename = Net.readStringU(data, ofs+4, 20);
			user.guild_mark[0] = Net.readByte(data, ofs+24);
			user.guild_mark[1] = Net.readByte(data, ofs+25);
			user.guild_mark[2] = Net.readByte(data, ofs+26);
			user.guild_mark[3] = Net.readByte(data, ofs+27);
			user.guild_name = Net.readStringU(data, ofs+28, 20);
			user.score = Net.readInt(data, ofs+48);
		}
	}
	
	/// <summary>
	/// Unlike add_ListItem, the components are kept and walked by the friend_cnt index, so rows are
	/// added in component order until the count is reached.
	/// </summary>
	public void add_ListKakao(UIScrollList list)
	{
		if (Time.frameCount % 1 != 0) return;

		Transform root = UserData.instance.kakao_app_list.transform;
		ST_PLAYER[] components = root.GetComponents<ST_PLAYER>();

		if (components.Length <= friend_cnt) return;

		// 리스트 표시
		Transform t = list.CreateItem(prefab.gameObject).transform;
		t.GetComponent<ST_PLAYER>().kakao_set_Data(components[friend_cnt]);

		// 카카오 스크롤 초기화
		if (components.Length > 6)
		{
			scroll_kakao.slider.gameObject.SetActiveRecursively(true);
		}
		friend_cnt++;
	}

	/// <summary>
	/// Copies the game and Kakao fields but not state or state_info.
	/// </summary>
	private void set_Copy(ST_PLAYER st_ori, ST_PLAYER st_tgt)
	{
		st_tgt.id = st_ori.id;
		st_tgt.codename = st_ori.codename;
		st_tgt.guild_mark[0] = st_ori.guild_mark[0];
		st_tgt.guild_mark[1] = st_ori.guild_mark[1];
		st_tgt.guild_mark[2] = st_ori.guild_mark[2];
		st_tgt.guild_mark[3] = st_ori.guild_mark[3];
		st_tgt.guild_name = st_ori.guild_name;
		st_tgt.score = st_ori.score;
		
		// 카카오
		st_tgt.kakao_url = st_ori.kakao_url;
		st_tgt.kakao_name = st_ori.kakao_name;
		st_tgt.kakao_id = st_ori.kakao_id;
		st_tgt.kakao_friend_name = st_ori.kakao_friend_name;
		st_tgt.kakao_is_download = st_ori.kakao_is_download;
	}

	/// <summary>
	/// Scans rows in order and returns the first whose ST_PLAYER id matches, or null if none does.
	/// </summary>
	public ST_PLAYER get_Item(UIScrollList list, int id)
	{
		int count = list.Count;

		for (int i=0; i<count; i++)
		{
			UIListItemContainer itemContainer = (UIListItemContainer)list.GetItem(i);
			ST_PLAYER item = itemContainer.GetComponent<ST_PLAYER>();
			if (item != null && item.id == id)
			{
				return item;
			}
		}

		return null;
	}
	
	// 수신: 유저 상태 정보
	public void set_Receive_ConnectInfo(string user, int status, string status_info)
	{
		UIScrollList list = get_ScrollList();
		int count = list.Count;
			
		for (int i=0; i<count; i++)
		{
			UIListItemContainer itemContainer = (UIListItemContainer)list.GetItem(i);
			ST_PLAYER item = itemContainer.GetComponent<ST_PLAYER>();
			if (user == item.codename)
			{
				item.state = status;
				item.state_info = status_info;
				break;
			}
		}
	}

	// 스크롤리스트 반환
	public UIScrollList get_ScrollList()
	{
		if (state == STATE_FRIEND)
		{
			return scroll_friend;
		}

		if (state == STATE_LOBBY)
		{
			return scroll_user;
		}

		if (state == STATE_CLAN)
		{
			return scroll_clan;
		}
		
		if (state == STATE_KAKAO)
		{
			return scroll_kakao;
		}

		return null;
	}
}
