using UnityEngine;
using System.Collections;

/// <summary>
/// Player record: own data, room members, friends and ranking rows.
/// </summary>
public class ST_PLAYER : MonoBehaviour {
	public const int LEN_NAME = 20;
	public const int MAX_WEAPON = 4;	// 무기 슬롯
	public const int MAX_EQUIP = 16;	// 의상 슬롯 (Character.costume_data)
	public const int MAX_ITEM = 9;		// 스킬 아이템 (Constant.SS_*)
	public const int MAX_BUY = 100;		// 보유 목록
	public const int LEN_USERINFO = 200;

	// 스킬 능력치 (Constant.SS_* 순서): 탄창 추가, 탄창 추가, 경험치 보너스, 수류탄 +1, 수류탄 +20%,
	// HP +20%, 칼 +20%, 부활시간 x0.5, 팀킬 피해 0
	static readonly float[] ABILITY_SKILL = { 1f, 1f, 10f, 1f, 0.2f, 0.2f, 0.2f, 0.5f, 0f };

	public int id;
	public string codename;
	public int score;
	public int rank;		// 랭킹 순위
	public int sp;
	public int cash;
	public int cnt_win;
	public int cnt_lose;
	public int cnt_kill;
	public int cnt_death;
	public int state;		// 접속 상태 (P31NetUserRoomState)
	public string state_info;
	public int refresh;
	[System.NonSerialized] public Transform t_player;	// 게임 중 캐릭터

	public int guild_id;
	public string guild_name = string.Empty;
	public int[] guild_mark = new int[4];

	public string kakao_id;
	public string kakao_name;
	public string kakao_url;
	public string kakao_friend_name;
	public bool kakao_blocked;
	public bool kakao_is_download;
	public bool kakao_is_invite;

	public int[] wlist = new int[MAX_WEAPON];	// 장착 무기 (슬롯별)
	public int[] ELIST = new int[MAX_EQUIP];	// 장착 의상 (타입별)
	public int[] wbuy = new int[MAX_BUY];		// 보유 무기
	public int[] wdate = new int[MAX_BUY];		// 만료 시각 (UTC 초)
	public int[] ebuy = new int[MAX_BUY];		// 보유 의상
	public int[] edate = new int[MAX_BUY];
	int[] item = new int[MAX_ITEM];

	string pre_codename = string.Empty;
	int pre_guild_id;
	string pre_guild_name = string.Empty;

	/// <summary>
	/// PK_USERINFO (224) reply, 200 bytes:
	/// [0]i32 id [4]str[20] codename [24]i32 score [28]i32 ranking [32]i32 sp [36]i32 cash
	/// [40]i32 win [44]i32 lose [48]i32 kill [52]i32 death [56]i32 clan id [60]4 x u8 clan mark
	/// [64]str[20] clan name [84]4 x i32 equipped weapon per slot [100]16 x i32 equipped costume
	/// per type [164]9 x i32 skill item counts (Constant.SS_* order). null clears the record.
	/// Inventory dates (225, Net.set_UserInventory) are expiry times in UTC seconds. A player with
	/// no win or loss (is_FirstUser) changes the codename (153) for free.
	/// </summary>
	public void set_UserInfo(byte[] data) {
		pre_codename = codename == null ? string.Empty : codename;
		pre_guild_id = guild_id;
		pre_guild_name = guild_name;
		if (data == null) {
			id = 0;
			codename = string.Empty;
			score = rank = sp = cash = 0;
			cnt_win = cnt_lose = cnt_kill = cnt_death = 0;
			guild_id = 0;
			guild_name = string.Empty;
			System.Array.Clear(guild_mark, 0, guild_mark.Length);
			System.Array.Clear(wlist, 0, wlist.Length);
			System.Array.Clear(ELIST, 0, ELIST.Length);
			System.Array.Clear(item, 0, item.Length);
			t_player = null;
			return;
		}
		id = Net.readInt(data, 0);
		codename = Net.readStringU(data, 4, LEN_NAME);
		score = Net.readInt(data, 24);
		rank = Net.readInt(data, 28);
		sp = Net.readInt(data, 32);
		cash = Net.readInt(data, 36);
		cnt_win = Net.readInt(data, 40);
		cnt_lose = Net.readInt(data, 44);
		cnt_kill = Net.readInt(data, 48);
		cnt_death = Net.readInt(data, 52);
		guild_id = Net.readInt(data, 56);
		for (int i = 0; i < 4; i++) guild_mark[i] = Net.readByte(data, 60+i);
		guild_name = Net.readStringU(data, 64, LEN_NAME);
		for (int i = 0; i < MAX_WEAPON; i++) wlist[i] = Net.readInt(data, 84+i*4);
		for (int i = 0; i < MAX_EQUIP; i++) ELIST[i] = Net.readInt(data, 100+i*4);
		for (int i = 0; i < MAX_ITEM; i++) item[i] = Net.readInt(data, 164+i*4);
	}

	// 점수에 맞는 계급 (Data.grade)
	public int get_Rank() {
		return get_Rank(score);
	}
	public int get_Rank(int _score) {
		for (int i = Data.grade.Length-1; i > 0; i--) {
			if (_score >= Data.grade[i].score) return i;
		}
		return 0;
	}

	// 스킬 아이템 보유 여부 (Constant.SS_*)
	public bool is_Special(int type) {
		return get_Item(type) > 0;
	}
	public float get_SpecialAbility(int type) {
		if (!is_Special(type)) return 0;
		return ABILITY_SKILL[type];
	}

	// 장착 의상 능력치 합
	public float get_SpeedAdd() {
		float v = 0;
		foreach (ST_EQUIP e in get_Equips()) v += e.speed;
		return v;
	}
	public float get_DefenseAdd() {
		float v = 0;
		foreach (ST_EQUIP e in get_Equips()) v += e.defense;
		return v;
	}
	public float get_HeadshotAdd() {
		float v = 0;
		foreach (ST_EQUIP e in get_Equips()) v += e.head_decrease;
		return v;
	}
	ArrayList get_Equips() {
		ArrayList list = new ArrayList();
		foreach (int eid in ELIST) {
			if (eid == 0) continue;
			ST_EQUIP e = UserData.get_CostumeId(eid);
			if (e != null) list.Add(e);
		}
		return list;
	}

	public int get_Item(int type) {
		if (type < 0 || type >= MAX_ITEM) return 0;
		return item[type];
	}

	// 보유한 캐시 무기 수
	public int get_CashItemNum() {
		int cnt = 0;
		foreach (int wid in wbuy) if (wid / 10000 == 5) cnt++;
		return cnt;
	}

	public int get_Wlist(int slot) {
		return wlist[slot];
	}
	public void set_Wlist(int slot, int wid) {
		wlist[slot] = wid;
	}
	public void set_Elist(int type, int eid) {
		ELIST[type] = eid;
	}

	// 남은 시간 (초), 보유하지 않으면 0
	public int get_ExpireDay(bool isWeapon, int _id) {
		int[] buy = isWeapon ? wbuy : ebuy;
		int[] date = isWeapon ? wdate : edate;
		for (int i = 0; i < buy.Length; i++) {
			if (buy[i] != _id) continue;
			return (int)System.Math.Max(0, date[i] - get_Now());
		}
		return 0;
	}
	static long get_Now() {
		return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	// 구입 목록 추가 (무기 1,5 / 의상 2), 이미 있으면 기간 연장
	public void add_BuyList(ST_PRICE price) {
		int kind = price.game_id / 10000;
		if (kind != 1 && kind != 2 && kind != 5) return;
		int[] buy = kind == 2 ? ebuy : wbuy;
		int[] date = kind == 2 ? edate : wdate;
		int idx = System.Array.IndexOf(buy, price.game_id);
		if (idx < 0) idx = System.Array.IndexOf(buy, 0);
		if (idx < 0) return;
		long from = buy[idx] == price.game_id ? System.Math.Max(date[idx], get_Now()) : get_Now();
		buy[idx] = price.game_id;
		date[idx] = (int)System.Math.Min(int.MaxValue, from + price.days);
	}

	// 전적이 없는 신규 유저 (코드네임 첫 변경 무료)
	public bool is_FirstUser() {
		return cnt_win + cnt_lose == 0;
	}
	// 마지막 set_UserInfo 에서 바뀌었는지
	public bool is_NameChange() {
		return pre_codename != string.Empty && pre_codename != codename;
	}
	public bool is_ClanChange() {
		return pre_codename != string.Empty && (pre_guild_id != guild_id || pre_guild_name != guild_name);
	}

	// 카카오 친구 정보
	public void kakao_init(Hashtable h, bool isDownload) {
		kakao_id = (string)h["user_id"];
		kakao_name = (string)h["nickname"];
		kakao_url = (string)h["profile_image_url"];
		kakao_friend_name = (string)h["friend_nickname"];
		kakao_blocked = (h["message_blocked"] + "").ToLower() == "true";
		kakao_is_download = isDownload;
		kakao_is_invite = false;
	}

	public void kakao_set_Data(ST_PLAYER st) {
		id = st.id;
		codename = st.codename;
		score = st.score;
		rank = st.rank;
		guild_id = st.guild_id;
		guild_name = st.guild_name;
		for (int i = 0; i < 4; i++) guild_mark[i] = st.guild_mark[i];
		kakao_id = st.kakao_id;
		kakao_name = st.kakao_name;
		kakao_url = st.kakao_url;
		kakao_friend_name = st.kakao_friend_name;
		kakao_blocked = st.kakao_blocked;
		kakao_is_download = st.kakao_is_download;
		kakao_is_invite = st.kakao_is_invite;
	}
}
