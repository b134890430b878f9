/*
 * Holds the client's view of one game room, with six seats kept in the parallel arrays user,
 * status and pings. Room id, type, mode, state and map are stored as int-and-float pairs that go
 * through UserData's game-data checks. init clears the room, and init_Data overwrites it from a
 * received byte packet and counts the packets received. The lookup methods map player ids or
 * codenames to seat indexes, teams and ST_PLAYER records. In team rooms, even seats are team 1 and
 * odd seats are team 2.
 */
using UnityEngine;

public class ST_ROOM : MonoBehaviour {
	public const int TYPE_NONE = 0;
	public const int TYPE_SINGLE = 1;  // FFA
	public const int TYPE_TEAM = 2;
	public const int TYPE_CLAN = 3;
	public const int TYPE_PRACTICE = 4;

	public const int MODE_NORMAL = 0;
	public const int MODE_SNIPER = 1;
	public const int MODE_SHOTGUN = 2;
	public const int MODE_PISTOL = 3;
	public const int MODE_KNIFE = 4;
	public const int MODE_GRENADE = 5;

	public const int STATE_READY = 0;
	public const int STATE_PLAY = 1;

	public const int MAP_FACTORY2 = 0;
	public const int MAP_NERVEGAS2 = 1;
	public const int MAP_SHANGHAI2 = 2;
	public const int MAP_SILO2 = 3;
	public const int MAP_TRAIN = 4;
	public const int MAP_TUNNEL = 5;
	public const int MAP_FORTRESS = 6;
	public const int MAP_DATAROOM = 7;
	public const int MAP_BUNKER = 8;
	public const int MAP_PARK = 9;
	public const int MAP_HARBOR = 10;
	public const int MAP_FACTORY = 11;
	public const int MAP_NERVEGAS = 12;
	public const int MAP_SHANGHAI = 13;
	public const int MAP_SILO = 14;
	public const int MAP_RANDOM = 100;

	// 방 안 플레이어 상태 (status)
	public enum USER_STATUS { PLAY_NONE = 0, PLAY_INVEN = 3, PLAY_SHOP = 4 }

	public const int MAX_PLAYER = 6;

	public const int JOIN_IMPOSIBLE = 0;
	public const int JOIN_POSIBLE = 1;

	private int id;
	public int[] user = new int[MAX_PLAYER];  // 플레이어 id s
	public int[] status = new int[MAX_PLAYER];  // 플레이어 상태
	public int[] pings = new int[MAX_PLAYER];
	private int type;  // 게임 타입
	private int mode;  // 게임 모드
	private int state;  // 현재 방 상태
	private int map;  // 맵 ID
	public int master;  // 방장 ID
	public int join_flag;  // 참가 가능 여부
	public int hide;
	public string clan1 = string.Empty;
	public string clan2 = string.Empty;
	public ST_PLAYER[] player = new ST_PLAYER[6];
	public int count_set;

    /// <summary>
    /// Float twins of id, type, mode, state and map; each property passes its pair to
    /// UserData.set_GameData and check_GameData.
    /// </summary>
    float _id, _type, _mode, _state, _map;

	// 룸 아이디
	public int ID {
		get {
		  // Reads as 0 whenever check_GameData rejects the int/float pair; the other properties
		  // follow the same pattern.
		  if (!UserData.instance.check_GameData(id, _id)) return 0;	
		  return id;
		}
		set {
		  UserData.instance.set_GameData(ref id, ref _id, value);
		}
	}

	public int TYPE {
		get {
		  if (!UserData.instance.check_GameData(type, _type)) return 0;
		  return type;
		}
		set {
		  UserData.instance.set_GameData(ref type, ref _type, value);
		}
	}

	public int MODE {
        get {
			if (!UserData.instance.check_GameData(mode, _mode)) return 0;
            return mode;

        }
        set {
          UserData.instance.set_GameData(ref mode, ref _mode, value);
        }
	}

	public int STATE {
        get {
  		  if (!UserData.instance.check_GameData(state, _state)) return 0;
          return state;
        }
        set {
          UserData.instance.set_GameData(ref state, ref _state, value);
        }
	}

	public int MAP {
        get {
  		  if (!UserData.instance.check_GameData(map, _map)) return 0;
          return map;
		}
        set {
          UserData.instance.set_GameData(ref map, ref _map, value);
        }
	}

	public void init() {
		ID = 0;
		// -1 matches no TYPE_ constant, so is_TeamRoom is false until a packet sets a real type.
		TYPE = -1;
		STATE = ST_ROOM.STATE_READY;
		MAP = ST_ROOM.MAP_FACTORY2;
		MODE = ST_ROOM.MODE_NORMAL;
		user = new int[MAX_PLAYER];
		status = new int[MAX_PLAYER];
        pings = new int[MAX_PLAYER];
		join_flag = JOIN_IMPOSIBLE;
		master = 0;
		// Only ids are cleared; the ST_PLAYER objects stay in the array so get_BlankData can reuse
		// them.
		for (int i = 0; i < player.Length; i++) if (player[i] != null) player[i].id = 0;
		count_set = 0;
	}

	/// <summary>
	/// Packet layout: id int at 0, type byte 4, state byte 5, map byte 6, master int at 7, six user
	/// ints from 11 in steps of 4, six status bytes from 35, join_flag int at 41, mode byte 45,
	/// clan names at 46 and 66 (length 20 each), hide int at 86.
	/// </summary>
	public void init_Data(byte[] data) {
		  ID = Net.readInt(data, 0);
		// TYPE_SINGLE is 1 and TYPE_TEAM is 2, so every branch stores the byte's own value.
		switch (data[4]) {
		case 1: TYPE = TYPE_SINGLE; break;
		case 2: TYPE = TYPE_TEAM; break;
		default: TYPE = (int)data[4]; break;
		}
		  STATE = (int)data[5];
		  MAP = (int)data[6];
		  master = Net.readInt(data, 7);
		for (int i = 0; i < MAX_PLAYER; i++) {
			user[i] = Net.readInt(data, 11+i*4);
			status[i] = data[35+i];
		}
		join_flag = Net.readInt(data, 41);
		MODE = (int)data[45];
		clan1 = Net.readStringU(data, 46, 20);
		clan2 = Net.readStringU(data, 66, 20);

		int _hide = Net.readInt(data, 86);
		// Any positive value is reduced to 1, and values above 1 are also logged.
		hide = (_hide>0)? 1:0;
		if (_hide>1) Debug.Log("Pass Data = "+_hide);
        
		// After the first packet, is_ReceveData returns true.
		count_set++;
		foreach (ST_PLAYER p in player) {
			if (p == null) continue;
			if (p.id == 0) continue;
			// Players whose id no longer appears in any seat have their info cleared.
			if (get_Index(p.id) < 0) p.set_UserInfo(null);
		}   
    }  

	/// <summary>
	/// Writes to the first seat holding id; an id that is not seated is ignored.
	/// </summary>
	public void set_Pings(int id, int ping) {
		for (int i = 0; i < user.Length; i++) {
			if (id != user[i]) continue;
			pings[i] = ping;
		 	return;
		}
	}

	// 유저 확인 (index값 리텀)
	public int get_Index(int _id) {
		for (int i = 0; i < user.Length; i++) {
			if (_id != user[i]) continue;
			return i;
		}
		return -1;
	}

	// 유저 확인 (index값 리텀)
	public int get_Index(string _str) {
		// Finds the ST_PLAYER by codename, then returns that player's seat index, or -1 if the
		// name or seat is not found.
		for (int i = 0; i < player.Length; i++) {
			if (player[i] == null) continue;
			if (_str != player[i].codename) continue;
			return get_Index(player[i].id);
		}return -1;
	}

	public string get_PlayerName(int _id) {
		ST_PLAYER tp = get_Data(_id);
		if (tp != null) return tp.codename;
		return null;
	}

	// pid (PlayerID)
	public ST_PLAYER get_Data(int pid) {
		if (pid == 0) return null;
		foreach (ST_PLAYER p in player) {
			if (pid != p.id) continue;
			return p;
		}return null;
	}

	public ST_PLAYER get_Data(string codename) {
		foreach (ST_PLAYER p in player) {
			if (p.codename == codename) return p;
		}return null;
	}

	public ST_PLAYER get_BlankData() {
		foreach (ST_PLAYER p in player) {
			if (p.id == 0) return p;
		}return null;
	}

	public int get_CountGamePlayers() {
        int cnt = 0;
        for (int i = 0; i < user.Length; i++) {
	        if (user[i] == 0) continue;
	        // Only seats whose raw status is 5 count as in game; 5 is not a USER_STATUS member.
	        if (status[i] != 5) continue;
			cnt++;
        }return cnt;		
	}

	public int get_CountRoomPlayers() {
        int cnt = 0;
        for (int i = 0; i < user.Length; i++) {
	        if (user[i] == 0) continue;
			cnt++;
        }return cnt;		
	}

	public int get_CountTeamPlayer(int team) {
		int cnt = 0;		
		// Team 0 always reports 1 without scanning the seats.
		if (team == 0) cnt = 1;
		else {
	        for (int i = 0; i < user.Length; i++) {
		        // get_Team returns -1 for an empty seat, so empty seats never match team 1 or 2.
		        if (team != get_Team(user[i])) continue;
		        if (status[i] != 5) continue;
				cnt++;
	        }	
        }return cnt;
    }

	public bool is_TeamRoom() {
		if (TYPE == TYPE_TEAM || TYPE == TYPE_CLAN ) return true;
		return false;
	}

	/// <summary>
	/// Returns 0 for a seated player in a non-team room, 1 or 2 by seat parity in a team room, and
	/// -1 for id 0 or an unseated id; for example, seat 3 gives 3 % 2 = 1, which is team 2.
	/// </summary>
	public int get_Team(int _id) {
		if (!is_TeamRoom()) {
			for (int i = 0; i < user.Length; i++) {
				if (_id == 0) continue;
				if (_id != user[i]) continue;
				return 0;
			}
		}else {
			for (int i = 0; i < user.Length; i++) {
				if (_id == 0) continue;
				if (_id != user[i]) continue;
				return (i%2==0)? 1:2;
			}			
		}return -1;
	}

	public Transform get_Player(int _id) {
		ST_PLAYER player = get_Data(_id);
		if (player == null) return null;
		return player.t_player;
	}

	public void set_ResetPlayer() {
		for (int i = 0; i < MAX_PLAYER; i++) {
			// Indexes all six entries directly, so each player entry must already be assigned.
			if (player[i].t_player != null) {
				player[i].t_player = null;
				Debug.Log("t_player reset !!!!");
			}
		}
	}

	public bool is_ReceveData() {
		if (count_set>0) return true;
		return false;
	}

	/// <summary>
	/// Returns the raw status byte of the seat holding _id, or -1 if _id is not seated.
	/// </summary>
	public int get_PlayerStatus(int _id) {
		for (int i = 0; i < MAX_PLAYER; i++) {
			if (user[i] != _id) continue;
			return status[i];
		}return -1;
	}
}
