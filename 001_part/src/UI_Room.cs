/*
 * Drives the waiting room from the shared UserData.room_data. Update polls the server for room
 * info every refresh_room seconds and redraws each slot. set_Receive merges room packets (0x92),
 * member records (0xE0) and room notices (0x32) into that data and asks for any member record
 * still missing. Starting a match takes two steps: set_Start checks get_StartError, marks my
 * status 5 and sends it, then Update calls set_GameStart only once my own record is in the room.
 * Buttons do nothing while an overlay panel is open.
 */
using UnityEngine;

/// <summary>
/// Waiting room: the room's six slots with their players and status, the master's start of the
/// match, invite, kick (through UI_Detail) and leaving. Rows "0".."5" sit beside "script" like
/// UI_Ready's; slot parity is the team.
/// </summary>
public class UI_Room : MonoBehaviour {

	// 로비에서는 늘 있어야 한다 (UI_Main, UI_Detail 이 null 확인 없이 쓴다): 처음 찾을 때 숨긴 채로 만든다
	public static UI_Room instance {
		get {
			if (s_instance == null) {
				GameObject obj = (GameObject)Instantiate(Resources.Load("panel/lobby_room"));
				s_instance = obj.transform.Find("script").GetComponent<UI_Room>();
				s_instance.panel.Dismiss();
			}
			return s_instance;
		}
	}
	static UI_Room s_instance = null;

	/// <summary>
	/// Showing always registers the panel and exit handler, and isBring only decides whether the
	/// panel slides in. Hiding reads s_instance, so it never creates the room.
	/// </summary>
	public static void view(bool isflag, bool isBring) {
		if (isflag) {
			if (isBring) instance.panel.BringIn();
			UserData.instance.panel_display = instance.panel;
			UI_Main.setExit(instance.btn_Exit);
		} else if (s_instance != null) {
			s_instance.panel.Dismiss();
			UI_Main.setExit(null);
		}
	}

	// 랜덤맵: 100 + 실제 맵 (Main 은 MAP%100 으로 맵을 고른다)
	public static int get_RandomRoom_Index() {
		// Random.Range with ints excludes the upper bound, so any open map may be picked: with the
		// list {3,5,7} the result is MAP_RANDOM plus 3, 5 or 7.
		return ST_ROOM.MAP_RANDOM + Constant.SC_OPEN_MAP_LIST[Random.Range(0, Constant.SC_OPEN_MAP_LIST.Length)];
	}

	public UIPanel panel;
	public SpriteText txt_title;
	public SpriteText txt_info;
	public UI_Room_Item script_item;

	float refresh_time = 0;
	/// <summary>
	/// Set once my start is sent and cleared by set_GameStart; it blocks a second set_Start.
	/// </summary>
	bool is_start = false;
	float[] chat_time = new float[ST_ROOM.MAX_PLAYER];

	/// <summary>
	/// Indexed by room.TYPE, whose blank entry 0 is never shown, and by room.MODE.
	/// </summary>
	static string[] TYPE_KEY = { "", "TXT_BATTLE_SINGLE", "TXT_BATTLE_TEAM", "TXT_BATTLE_CLAN", "TXT_BATTLE_PRACTICE" };
	static string[] MODE_KEY = { "TXT_BATTLE_NORMAL", "TXT_BATTLE_SNIPER", "TXT_BATTLE_SHOTGUN", "TXT_BATTLE_PISTOL", "TXT_BATTLE_MELEE", "TXT_BATTLE_GRENADE" };
	// 모드별로 장착해야 하는 무기 타입 (-1 없음)
	static int[] MODE_WEAPON = { -1, 2, 4, 3, -1, 6 };

	public bool isActive() {
		return gameObject.active;
	}

	public bool isMaster() {
		return UserData.instance.room_data.master == UserData.instance.my_data.id;
	}

	/// <summary>
	/// Slot rows are siblings of this object, named by slot index; each click goes to btn_Player.
	/// </summary>
	void Start() {
		for (int i = 0; i < ST_ROOM.MAX_PLAYER; i++)
			transform.parent.Find("" + i).GetComponent<UIButton>().SetValueChangedDelegate(btn_Player);
	}

	void Update() {
		ST_ROOM room = UserData.instance.room_data;
		ST_PLAYER my = UserData.instance.my_data;

		refresh_time += Time.deltaTime;
		// The request is skipped while room.ID is 0. set_CheckRoomReceive primes refresh_time so
		// this fires on the next frame.
		if (refresh_time > UserData.instance.refresh_room && room.ID != 0) {
			UserData.instance.net.send_RoomInfo_Ex(room.ID);
			refresh_time = 0;
		}
		// 내 정보가 방에 들어온 뒤에 게임 시작 (Main.init 이 방에서 나를 찾는다)
		if (is_start && room.get_Data(my.id) != null) set_GameStart();

		txt_title.Text = string.Format(Language.getStr("TXT_DISP_ROOM_ID"), UserData.instance.channel.ch_name, room.ID);
		if (room.TYPE > 0 && room.TYPE < TYPE_KEY.Length && room.MODE < MODE_KEY.Length)
			txt_info.Text = Language.getStr(TYPE_KEY[room.TYPE]) + " / " + Language.getStr(MODE_KEY[room.MODE])
				+ " / " + (room.MAP < ST_ROOM.MAP_RANDOM ? "MAP " + room.MAP : "RANDOM") + (room.hide > 0 ? " / " + Language.getStr("TXT_BATTLE_PRIVATE") : "");

		for (int i = 0; i < ST_ROOM.MAX_PLAYER; i++) {
			Transform obj = transform.parent.Find("" + i);
			if (room.user[i] == 0) {
				if (obj.gameObject.active) obj.gameObject.SetActiveRecursively(false);
				continue;
			}
			if (!obj.gameObject.active) obj.gameObject.SetActiveRecursively(true);

			ST_PLAYER p = room.get_Data(room.user[i]);
			string state = "WAIT";
			// Status 0, and any value other than 3, 4 or 5, shows as WAIT.
			switch (room.status[i]) {
				case 3: state = "INVENTORY"; break;
				case 4: state = "SHOP"; break;
				case 5: state = "PLAYING"; break;
			}
			obj.Find("input_state").GetComponent<SpriteText>().Text = state;
			obj.Find("master").GetComponent<SpriteText>().Text = room.user[i] == room.master ? "MASTER" : string.Empty;
			// Until the 0xE0 reply fills the record, the row shows LOADING and keeps its previous
			// grade frame.
			obj.Find("input_codename").GetComponent<SpriteText>().Text = p != null ? p.codename : "LOADING...";
			obj.Find("input_clan").GetComponent<SpriteText>().Text = p != null ? p.guild_name : string.Empty;
			obj.Find("clan_mark").GetComponent<Clan_Mark>().draw(p);
			if (p != null) obj.Find("grade").GetComponent<PackedSprite>().PlayAnim(p.get_Rank());

			// 머리 위 채팅은 잠시 뒤 지운다
			chat_time[i] -= Time.deltaTime;
			// Timers start at 0, so the text is cleared from the first frame, and a new message
			// stays for 5 seconds.
			if (chat_time[i] < 0) obj.Find("input_chat").GetComponent<SpriteText>().Text = string.Empty;
		}
	}

	public void set_Receive(int flag, byte[] data) {
		Net net = UserData.instance.net;
		ST_ROOM room = UserData.instance.room_data;
		ST_PLAYER my = UserData.instance.my_data;

		if (flag == 0x92) { // 방 정보
			if (Net.readInt(data, 0) != room.ID) return;
			int state_pre = room.STATE;
			int master_pre = room.master;
			room.init_Data(data);

			// Asks the server for each member whose record is missing; the replies arrive as 0xE0
			// below.
			for (int i = 0; i < ST_ROOM.MAX_PLAYER; i++)
				if (room.user[i] != 0 && room.get_Data(room.user[i]) == null) net.send_UserInfo(room.user[i]);

			// A previous master of 0, as on the first fill, shows no notice.
			if (master_pre != 0 && master_pre != room.master)
				MessageError.view(true, string.Format(Language.getStr("change master"), room.get_PlayerName(room.master)));

			// 방장이 게임을 시작했다 (대기중인 사람만 따라 들어간다)
			if (room.STATE == ST_ROOM.STATE_PLAY && state_pre != ST_ROOM.STATE_PLAY && room.get_PlayerStatus(my.id) == 0)
				set_Start(-1);
		}
		else if (flag == 0xE0) { // 방 안 유저 정보
			int id = Net.readInt(data, 0);
			// Only records of players seated in this room are stored; without a free blank record
			// the data is dropped.
			if (room.get_Index(id) < 0) return;
			ST_PLAYER p = room.get_Data(id);
			if (p == null) p = room.get_BlankData();
			if (p != null) p.set_UserInfo(data);
		}
		else if (flag == 0xA0) { // 편지 보냄 (클랜 초대)
			LoadingBar.view(false);
		}
		else if (flag == 0x32) { // 대기실 채팅 패킷: [0] 대상(보낸 사람), [4] 종류
			int target = Net.readInt(data, 0);
			switch (Net.readInt(data, 4)) {
				case Net.SPK_ROOM_REFRESH:
					if (room.get_Index(target) >= 0) net.send_UserInfo(target);
					break;
				case Net.SPK_ROOM_BAN_PLAYER:
					if (target != my.id || room.ID == 0) break;
					set_Lobby();
					UI_Popup.view(0, "--INFO--", Language.getStr("room out"));
					break;
				case Net.SPK_ROOM_CLAN_INVITE:
					if (target == my.id) MessageError.view(true, Language.getStr("RECEIVE_CLAN_INVITE"));
					break;
				case Net.SPK_ROOM_MYPING:
					room.set_Pings(Net.readInt(data, 8), Net.readInt(data, 12));
					break;
				case Net.SPK_ROOM_MYFACE:
					ST_PLAYER p = room.get_Data(target);
					// [8] holds the URL's length and the text starts at [12].
					if (p != null) p.kakao_url = Net.readString(data, 12, Net.readInt(data, 8));
					break;
			}
		}
	}

	public void set_MySatus(int status) {
		ST_ROOM room = UserData.instance.room_data;
		int i = room.get_Index(UserData.instance.my_data.id);
		if (i >= 0) room.status[i] = status;
	}

	public void set_HeadChat(string sender, string msg) {
		// Looks the slot up by sender name; messages that arrive while the room is hidden, or from
		// outside the room, are dropped.
		int i = UserData.instance.room_data.get_Index(sender);
		if (!isActive() || i < 0) return;
		transform.parent.Find(i + "/input_chat").GetComponent<SpriteText>().Text = msg;
		chat_time[i] = 5.0f;
	}

	// 방 설정 변경 후 (UI_MakeRoom) 바로 다시 받는다
	public void set_CheckRoomReceive() {
		UI_Main.setExit(btn_Exit);
		// Setting the timer to the threshold makes the next Update send the room-info request.
		refresh_time = UserData.instance.refresh_room;
	}

	// 게임 결과 반영 후 방 사람들의 정보를 다시 받는다
	public void set_PlayerRefresh() {
		foreach (int id in UserData.instance.room_data.user)
			if (id != 0) UserData.instance.net.send_UserInfo(id);
	}

	bool is_DisplayPanel() {
		return UI_Detail.instance != null || UI_Friend.instance != null || UI_MakeRoom.instance != null
			|| UI_Popup.instance != null || LoadingBar.instance != null;
	}

	string get_StartError() {
		ST_ROOM room = UserData.instance.room_data;
		ST_PLAYER my = UserData.instance.my_data;

		if (room.TYPE == ST_ROOM.TYPE_PRACTICE) {
			if (!isMaster()) return "PRACTICE_READY";
			if (room.get_CountRoomPlayers() > 1) return "PRACTICE_START";
		}
		if (room.TYPE == ST_ROOM.TYPE_CLAN) {
			// Checks every pair of seated players whose records are known; the same slot parity
			// means the same team. For example, slots 0 and 2 must share a clan name, and slots 0
			// and 1 must differ.
			for (int i = 0; i < ST_ROOM.MAX_PLAYER; i++) for (int j = i + 1; j < ST_ROOM.MAX_PLAYER; j++) {
				ST_PLAYER a = room.get_Data(room.user[i]), b = room.get_Data(room.user[j]);
				if (a == null || b == null) continue;
				if (i % 2 == j % 2 && a.guild_name != b.guild_name) return "CLAN_READY";
				if (i % 2 != j % 2 && a.guild_name == b.guild_name) return "CLAN_START";
			}
		}
		// Reaching the return below means need is at least 0, so room.MODE lies inside MODE_WEAPON
		// and so inside MODE_KEY, which has the same six entries.
		int need = room.MODE < MODE_WEAPON.Length ? MODE_WEAPON[room.MODE] : -1;
		if (need < 0) return null;
		for (int i = 0; i < my.wlist.Length; i++) {
			ST_WEAPON w = UserData.get_WeaponId(my.get_Wlist(i));
			if (w != null && w.type_weapon == need) return null;
		}
		return "MODE_" + MODE_KEY[room.MODE].Substring(11);	// "TXT_BATTLE_SNIPER" -> "MODE_SNIPER"
	}

	// 상태 5 (게임중) 로 바꾸고 시작 (방장은 방 상태도 STATE_PLAY 로)
	void set_Start(int state) {
		if (is_start) return;
		string err = get_StartError();
		if (err != null) {
			MessageError.view(true, Language.getStr(err));
			return;
		}
		UI_Main.instance.snd_yes.Play();
		set_MySatus(5);
		// Sends status 5 along with the state it was given: STATE_PLAY from btn_Start, or -1 when
		// following a room that has already started.
		UserData.instance.net.send_RoomInfoChange_Ex(UserData.instance.room_data.ID, -1, state, -1, -1, 5, -1, -1, -1);
		is_start = true;
	}

	void set_GameStart() {
		// Cleared first so Update runs this only once; the overlays and the room are closed before
		// Main starts the game.
		is_start = false;
		UI_Detail.view(null);
		UI_Friend.view(false);
		view(false, false);
		UI_Back.view(false);

		Main.instance.set_On();
		UI_Control.view(true);
		Main.instance.StartGame();
	}

	// 방을 나가 로비로 (0x31 응답에 로비가 채팅 방 번호 0 을 보낸다)
	void set_Lobby() {
		UserData.instance.net.send_RoomExit(UserData.instance.my_data.id);
		UserData.instance.room_data.init();
		UI_Detail.view(null);
		UI_Friend.view(false);
		UI_Shop.view(false, false, 0);
		UI_Inventory.view(false, false);
		UI_Cash.view(false, false, 0);
		view(false, false);
		UI_Lobby.view(true);
		Room_Chatting.clear();
	}

	public void btn_Start() {
		// A room already in STATE_PLAY is left to the other members, who join through the 0x92
		// handler.
		if (!isMaster() || is_DisplayPanel() || UserData.instance.room_data.STATE == ST_ROOM.STATE_PLAY) return;
		set_Start(ST_ROOM.STATE_PLAY);
	}

	public void btn_Exit() {
		if (is_DisplayPanel()) return;
		UI_Main.instance.snd_check.Play();
		set_Lobby();
	}

	public void btn_Invite() {
		if (is_DisplayPanel()) return;
		UI_Main.instance.snd_check.Play();
		UI_Friend.view(true);
	}

	// 방장: 방 설정 변경
	public void btn_Change() {
		if (!isMaster() || is_DisplayPanel()) return;
		UI_Main.instance.snd_equip.Play();
		UI_MakeRoom.view(true, UserData.instance.room_data.ID, UI_MakeRoom.TYPE_CHANGE);
	}

	// 슬롯을 누르면 그 사람의 카드 (방장은 여기서 강퇴)
	public void btn_Player(IUIObject obj) {
		if (is_DisplayPanel()) return;
		ST_ROOM room = UserData.instance.room_data;
		// The button's name is its slot index, which picks the player id in room.user; an empty or
		// unloaded slot opens nothing.
		ST_PLAYER p = room.get_Data(room.user[int.Parse(((UIButton)obj).name)]);
		if (p != null) UI_Detail.view(p);
	}

	// 상점/인벤토리로: 상태 3 인벤토리, 4 상점 (돌아오면 그 화면이 0 으로)
	void set_Leave(int status) {
		UI_Main.instance.snd_equip.Play();
		// The status is set locally and sent to the server, so other members' rows show INVENTORY
		// or SHOP.
		view(false, false);
		set_MySatus(status);
		UserData.instance.net.send_RoomInfoChange_Ex(UserData.instance.room_data.ID, -1, -1, -1, -1, status, -1, -1, -1);
	}

	public void btn_Shop() {
		if (is_DisplayPanel()) return;
		set_Leave(4);
		UI_Shop.view(true, true, -1);
		UI_Shop.instance.set_Init();
		UI_Shop.instance.panel_pre = panel;
	}

	public void btn_Cash() {
		if (is_DisplayPanel()) return;
		set_Leave(4);
		UI_Cash.view(true, true, -1);
		UI_Cash.instance.set_Init();
		UI_Cash.instance.panel_pre = panel;
	}

	public void btn_Inventory() {
		if (is_DisplayPanel()) return;
		set_Leave(3);
		UI_Inventory.view(true, true);
		UI_Inventory.instance.set_Init();
		UI_Inventory.instance.panel_pre = panel;
	}
}
