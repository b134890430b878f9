using UnityEngine;

/// <summary>
/// Channel list screen, and the entry into a chosen channel up to the lobby: session (17), own
/// user info (224), inventory (225), shop codes (226) and every game data key (208).
/// </summary>
public class UI_Channel : MonoBehaviour {

	public UIPanel panel;
	public UIScrollList list;
	public GameObject item;
	public SpriteText txt_title;
	public SpriteText txt_notice;

	// 0 waits for a choice, 2 enters the chosen one (replies are taken only then).
	int depth;
	int cnt_data;

	public static UI_Channel instance = null;

	static readonly string[] DATA_KEYS = {
		Net.SPK_DATA_OPEN, Net.SPK_DATA_WEPON, Net.SPK_DATA_EQUIP, Net.SPK_DATA_SC_CODENAME,
		Net.SPK_DATA_SC_INIT, Net.SPK_DATA_SC_ITEM, Net.SPK_DATA_CLAN_USERADD, Net.SPK_DATA_CLAN_CREAT,
		Net.SPK_DATA_CLAN_MARK, Net.SPK_DATA_CLAN_RENAME, Net.SPK_DATA_CHATTING_IP,
		Net.SPK_DATA_CHATTING_PORT, Net.SPK_DATA_KAKAO_SP, Net.SPK_DATA_KAKAO_MSG, Net.SPK_DATA_GAME_CONFIG
	};

	/// <summary>
	/// The instance is kept when hidden: UI_Back and UI_Main check it while the lobby is shown.
	/// </summary>
	public static void view(bool isflag) {
		if (isflag) {
			if (instance == null) {
				GameObject obj = (GameObject)Instantiate(Resources.Load("panel/lobby_channel"));
				instance = obj.transform.Find("script").GetComponent<UI_Channel>();
			}
			instance.panel.BringIn();
		}
		else if (instance != null) {
			instance.panel.Dismiss();
		}
	}

	void Start() {
		txt_title.Text = Language.getStr("TXT_CHANNEL_SELECT_TITLE");
		list.SetValueChangedDelegate(btn_Channel);
	}

	public bool isActive() {
		return gameObject.active;
	}

	public void SET_DEPTH(int _depth) {
		depth = _depth;
	}

	// 로그인 서버가 닫힌 뒤: 공지 표시, 채널 선택 대기
	public void set_Channel() {
		txt_notice.Text = UserData.instance.net.str_notice;
		depth = 0;
	}

	/// <summary>
	/// PK_CHANNEL (3) and PK_CH_CHANNEL (9) reply: 72-byte records, count = length / 72 (a partial
	/// record is ignored, no payload = no channel): [0]str[40] name ("name" or
	/// "name#minRank#maxRank") [40]str[20] ip [60]i32 port [64]i32 users [68]i32 max users (not 0).
	/// </summary>
	public void set_ChannelData(byte[] data) {
		list.ClearList(true);
		int cnt = (data == null) ? 0 : data.Length / 72;
		for (int i = 0; i < cnt; i++) {
			int ind = i * 72;
			UIListItem li = (UIListItem)list.CreateItem(item);
			li.name = "" + i;
			Item_Channel ic = li.transform.Find("script").GetComponent<Item_Channel>();
			ic.ch.set(Net.readStringU(data, ind, 40), Net.readString(data, ind+40, 20), Net.readInt(data, ind+60), Net.readInt(data, ind+64), Net.readInt(data, ind+68));
		}
	}

	// 채널 선택: 가득 찬 채널은 막고, 고른 채널에 접속해 세션을 보낸다
	public void btn_Channel(IUIObject obj) {
		UIListItem li = (UIListItem)list.SelectedItem;
		if (depth != 0 || li == null) return;

		ST_CHANNEL ch = li.transform.Find("script").GetComponent<Item_Channel>().ch;
		if (ch.connect_user >= ch.connect_max) {
			UI_Popup.view(0, "--INFO--", Language.getStr("TXT_FULL_CHANNEL"));
			return;
		}
		ST_CHANNEL my = UserData.instance.channel;
		my.ch_name = ch.ch_name;	my.ip = ch.ip;	my.port = ch.port;
		my.connect_user = ch.connect_user;	my.connect_max = ch.connect_max;
		my.limit_min = ch.limit_min;	my.limit_max = ch.limit_max;

		Net net = UserData.instance.net;
		net.Shutdown("--- channel change ---");
		if (!net.Connect(ch.ip, ch.port)) {
			UI_Popup.view(0, "--INFO--", Language.getStr("network fail"));
			return;
		}
		LoadingBar.view(true);
		depth = 2;
		net.send_Session();
	}

	/// <summary>
	/// PK_SESSION (17) reply: [0]i32 own user id. A refused session comes as PK_ERROR code 17.
	/// </summary>
	public void set_Receive(int flag, byte[] data) {
		Net net = UserData.instance.net;
		ST_PLAYER my = UserData.instance.my_data;

		if (flag == 0x09) {
			set_ChannelData(data);
			return;
		}
		if (depth != 2) return;

		switch (flag) {
		case 0x11:
			// UI_Main keeps the 224 reply whose id is my_data.id
			my.id = Net.readInt(data, 0);
			net.send_UserInfo(my.id);
			break;
		case 0xE0:
			if (is_Limit(UserData.instance.channel)) {
				depth = 0;
				break;
			}
			net.send_UserInfoInventory();
			break;
		case 0xE1:
			if (data != null) net.set_UserInventory(data, my);
			net.send_ShopCode();
			break;
		case 0xE2:
			if (data != null) net.set_ShopCode(data);
			cnt_data = 0;
			foreach (string key in DATA_KEYS) net.send_GameData(key);
			break;
		case 0xD0:
			set_GameData(data);
			if (++cnt_data == DATA_KEYS.Length) set_Lobby();
			break;
		}
	}

	// 계급 제한 채널 (limit_min ~ limit_max, 둘 다 0이면 제한 없음)
	bool is_Limit(ST_CHANNEL ch) {
		if (ch.limit_min == 0 && ch.limit_max == 0) return false;
		int rank = UserData.instance.my_data.get_Rank();
		if (ch.limit_min <= rank && rank <= ch.limit_max) return false;
		UI_Popup.view(0, "--INFO--", Language.getStr("TXT_NO_ADMISSION_0") + Language.getStr("TXT_NO_ADMISSION_1") + Data.grade[rank].getName()
			+ Language.getStr("TXT_NO_ADMISSION_2") + Data.grade[ch.limit_min].getName() + " ~ " + Data.grade[ch.limit_max].getName());
		return true;
	}

	/// <summary>
	/// PK_GAME_DATA (208) reply: [0]str[32] the requested key, echoed; [32] the value, UTF-8 text to
	/// the end of the payload. Numbers are decimal text; an int list is comma-separated; weapon
	/// and costume data are the tab-separated records of UserData.set_Weapon / set_Equip.
	/// GAME_SHOP_CONFIG: six lines ('\n'), each an id list: SP weapons, cash weapons, SP costumes
	/// on sale in the shop, then the ids marked sale, hot and new. GAME_CONFIG: two lines, the open
	/// map list and the new map list. CHAT_SERVER_IP / _PORT: the chat server's address.
	/// </summary>
	void set_GameData(byte[] data) {
		UserData ud = UserData.instance;
		string key = Net.readStringU(data, 0, 32);
		string val = Net.readStringU(data, 32, data.Length - 32);
		string[] line = val.Split('\n');
		switch (key) {
		case Net.SPK_DATA_OPEN:
			ud.ary_weapon_open_sp = get_IntList(line, 0);
			ud.ary_weapon_open_cash = get_IntList(line, 1);
			ud.ary_equip_open_sp = get_IntList(line, 2);
			ud.ary_sale = get_IntList(line, 3);
			ud.ary_hot = get_IntList(line, 4);
			ud.ary_new = get_IntList(line, 5);
			break;
		case Net.SPK_DATA_WEPON:			ud.set_Weapon(val);								break;
		case Net.SPK_DATA_EQUIP:			ud.set_Equip(val);								break;
		case Net.SPK_DATA_SC_CODENAME:		Constant.SC_CODENAME = int.Parse(val);			break;
		case Net.SPK_DATA_SC_INIT:			Constant.SC_INIT = int.Parse(val);				break;
		case Net.SPK_DATA_SC_ITEM:			Constant.SC_ITEM = int.Parse(val);				break;
		case Net.SPK_DATA_CLAN_USERADD:		Constant.SC_CLAN_USERADD = int.Parse(val);		break;
		case Net.SPK_DATA_CLAN_CREAT:		Constant.SC_CLAN_CREAT = int.Parse(val);		break;
		case Net.SPK_DATA_CLAN_MARK:		Constant.SC_CLAN_MARK_CHANGE = int.Parse(val);	break;
		case Net.SPK_DATA_CLAN_RENAME:		Constant.SC_CLAN_RENAME = int.Parse(val);		break;
		case Net.SPK_DATA_CHATTING_IP:		NetChat.IP_LOGIN = val.Trim();					break;
		case Net.SPK_DATA_CHATTING_PORT:	NetChat.PORT_LOGIN = int.Parse(val);			break;
		case Net.SPK_DATA_KAKAO_SP:			Constant.SC_KAKAO_REWORD_SP = int.Parse(val);	break;
		case Net.SPK_DATA_KAKAO_MSG:		Constant.SC_KAKAO_MSG = val;					break;
		case Net.SPK_DATA_GAME_CONFIG:
			Constant.SC_OPEN_MAP_LIST = get_IntList(line, 0);
			Constant.SC_NEW_MAP_LIST = get_IntList(line, 1);
			break;
		}
	}

	static int[] get_IntList(string[] line, int ind) {
		string[] p = (ind < line.Length) ? line[ind].Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries) : new string[0];
		int[] ret = new int[p.Length];
		for (int i = 0; i < p.Length; i++) ret[i] = int.Parse(p[i].Trim());
		return ret;
	}

	// 상점 표시 (Item_Weapon/Item_Equip.img_new 프레임): 1 세일, 2 인기, 3 신규, 0 없음
	static int get_SellType(int id) {
		UserData ud = UserData.instance;
		if (System.Array.IndexOf(ud.ary_new, id) >= 0) return 3;
		if (System.Array.IndexOf(ud.ary_hot, id) >= 0) return 2;
		if (System.Array.IndexOf(ud.ary_sale, id) >= 0) return 1;
		return 0;
	}

	// 모든 데이터 수신 후: 상점/인벤토리 목록을 만들고 로비로
	void set_Lobby() {
		UserData ud = UserData.instance;
		depth = 0;
		foreach (ST_WEAPON w in ud.sp_weapon) w.sell_type = get_SellType(w.id);
		foreach (ST_WEAPON w in ud.cash_weapon) w.sell_type = get_SellType(w.id);
		foreach (ST_EQUIP e in ud.sp_equip) e.sell_type = get_SellType(e.id);

		// 목록은 한 번만 만들어지고, 화면은 숨긴 채로 남는다 (로비가 instance 를 쓴다)
		UI_Shop.view(true, false, 0);
		UI_Shop.instance.set_Shop();
		UI_Shop.view(false, false, 0);
		UI_Cash.view(true, false, 0);
		UI_Cash.instance.set_Shop();
		UI_Cash.view(false, false, 0);
		UI_Inventory.view(true, false);
		UI_Inventory.instance.set_Inventory();
		UI_Inventory.view(false, false);

		LoadingBar.view(false);
		UI_Login.view(false);
		view(false);
		UI_Lobby.view(true);
		Room_Chatting.view(true);
	}
}
