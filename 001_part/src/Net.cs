/*
 * Keeps one TCP connection to the game server, builds and sends its binary packets, and queues the
 * packets it receives. Each send_ method fills a fixed-layout byte array with the static write
 * helpers and passes it to write, which adds a 6-byte frame, encrypts it through MPNetwork and
 * starts an asynchronous send. Received bytes gather in rbuffer on the socket callback thread, and
 * each decrypted packet is appended to rcv_list. The main thread polls get_ReceiveFlag for the
 * front packet's type and then calls get_ReceiveData to take its payload. Update sends a heartbeat
 * after 30 seconds without any outgoing packet.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// A Unity component, so Awake runs reset before any Connect, and Update drives the heartbeat once
/// per frame. Packet types are sent as 16-bit values at frame offset 4, so every PK_ constant must
/// fit in a short.
/// </summary>
public class Net : MonoBehaviour {
    //Packet 값
    public const int PK_ACCOUNT = 1;        //기기 정보 체크
    public const int PK_LOGIN = 2;          //로그인 체크
    public const int PK_CHANNEL = 3;
    public const int PK_NOTICE = 4;
    public const int PK_PUSH = 5;
    public const int PK_CERTIFY = 6;
    public const int PK_CH_CHANNEL = 9;
    public const int PK_VERSION = 16;       //버전 체크
    public const int PK_SESSION = 17;       //세션 인증
    public const int PK_USERINFO_SEMI = 22;       //유져 정보 전달 받는다.
    public const int PK_ROOMLIST = 32;       //게임 방 리스트
    public const int PK_ROOMJOIN = 35;       //게임 방 들어 간다.
    public const int PK_LOBBY_QUICK = 36;       //퀵매치
    public const int PK_ROOM_EXIT = 49;       //게임 방 나가다.
    public const int PK_ROOMCHAT = 50;       //대기실 채팅
    public const int PK_USER_LIST = 51;       //대기실 리스트 받기
    public const int PK_ROOM_INVITE = 52;       //초대하다.
    public const int PK_PLAY = 64;       //게임 패킷
    public const int PK_FRIEND_ADD = 101;       //친구 추가
    public const int PK_FRIEND_DEL = 98;       //친구 삭제
    public const int PK_KAKAO_ADD = 100;       //카카오 친구 추가 받기
    public const int PK_NOTICE_CHANNEL = 128;       //공지채널
    public const int PK_ROOMCREAT_EX = 144;
    public const int PK_ROOMINFOCHANGE_EX = 145;
    public const int PK_ROOMINFO_EX = 146;
    public const int PK_PLAY_SCORE_EX = 147;
    public const int PK_USERINFO_CHANGE_EX = 148;
    public const int PK_LOBBY_QUICK_MAKE = 149;
    public const int PK_ITEM_GAME = 151;
    public const int PK_ITEM_INIT = 152;
    public const int PK_ITEM_CODENAME = 153;
    public const int PK_LETTER_WRITE = 160;
    public const int PK_LETTER_LIST = 161;
    public const int PK_LETTER_DETAIL = 162;
    public const int PK_LETTER_DEL = 163;
    public const int PK_LETTER_GET = 164;
    public const int PK_CLAN_CREAT = 176;
    public const int PK_CLAN_DETAIL = 177;
    public const int PK_CLAN_MARK = 180;
    public const int PK_CLAN_INFO = 181;
    public const int PK_CLAN_CLASS = 182;
    public const int PK_CLAN_USERADD = 183;
    public const int PK_CLAN_DESTROY = 184;
    public const int PK_CLAN_RENAME = 185;
    public const int PK_BOARD_LIST = 192;
    public const int PK_BOARD_ADD = 193;
    public const int PK_GAME_DATA = 208;
    public const int PK_RANK_USER = 209;
    public const int PK_RANK_CLAN = 210;
    public const int PK_LIST_CLAN = 213;
    public const int PK_LIST_ROOM_FRIEND = 218;
    public const int PK_LIST_ROOM_LOBBY = 219;
    public const int PK_LIST_ROOM_CLAN = 220;
    public const int PK_LIST_KAKAO = 221;
    public const int PK_RECOMMEND = 222;
    public const int PK_USERINFO = 224;
    public const int PK_USER_INFO_INVENTORY = 225;
    public const int PK_SHOP_CODE = 226;
    public const int PK_BUY_ITEM = 227;
    public const int PK_BUY_BOMB = 228;
    public const int PK_TUTORIAL = 229;
    public const int PK_LEVELUP = 230;

    /// <summary>
    /// Key strings for PK_GAME_DATA requests; send_GameData writes them into a 32-byte field, so
    /// each key must encode to at most 32 bytes.
    /// </summary>
    public const string SPK_DATA_OPEN = "GAME_SHOP_CONFIG";
    public const string SPK_DATA_WEPON = "B_WEPON_DATA_P1";
    public const string SPK_DATA_EQUIP = "B_EQUIP_DATA_P1";
    public const string SPK_DATA_SC_CODENAME = "SC_CODENAME";
    public const string SPK_DATA_SC_INIT = "SC_INIT";
    public const string SPK_DATA_SC_ITEM = "SC_ITEM";
    public const string SPK_DATA_CLAN_USERADD = "SC_CLAN_USERADD";
    public const string SPK_DATA_CLAN_CREAT = "SC_CLAN_CREAT";
    public const string SPK_DATA_CLAN_MARK = "SC_MARK";
    public const string SPK_DATA_CLAN_RENAME = "SC_CLANNAME";
    public const string SPK_DATA_CHATTING_IP = "CHAT_SERVER_IP";
    public const string SPK_DATA_CHATTING_PORT = "CHAT_SERVER_PORT";
    public const string SPK_DATA_KAKAO_SP = "KAKAO_GIFT_REWORD_SP";
    public const string SPK_DATA_KAKAO_MSG = "KAKAO_MESSAGE";
    public const string SPK_DATA_GAME_CONFIG = "GAME_CONFIG";
    public string str_session;
    public string str_notice;
    public static string IP_LOGIN = Constant.IP_SERVER;
    public static int PORT_LOGIN = 35000;
    /// <summary>
    /// Heartbeats are written like any other packet, but SendComplete leaves them out of
    /// _dbg_write_count.
    /// </summary>
    public const int PK_HEAATBEAT = 238;
    public const int PK_QUIT = 254;
    public const int PK_ERROR = 255;
    /// <summary>
    /// Subtypes for PK_ROOMCHAT packets, written as an int at payload offset 4 after an int target
    /// id at offset 0.
    /// </summary>
    public const int SPK_PLAY = 0;
    public const int SPK_ROOM_REFRESH = 1;
    public const int SPK_ROOM_BAN_PLAYER = 3;
    public const int SPK_ROOM_CLAN_INVITE = 4;
    public const int SPK_GAME_HIT = 20;
    public const int SPK_ROOM_MYPING = 21;
    public const int SPK_ROOM_MYFACE = 22;
    public const int ERROR_LOGIN = 1;
    public const int ERROR_DISCONNECT = 2;

    /// <summary>
    /// Frame layout: bytes 0-1 are a marker, bytes 2-3 hold the total frame length, then comes the
    /// 2-byte packet type, so payloads start at HEADER_SIZE + 2 = 6.
    /// </summary>
    public const int HEADER_SIZE = 4;
    /// <summary>
    /// Size of a send_Game payload; the offset comments in send_Game add up to exactly this value.
    /// </summary>
    public const int PK_PLAY_LEN = 46;

    /// <summary>
    /// Code page 65001 encoding, fetched once and shared by readStringU, writeStringU,
    /// get_StringLen and get_Encoding.
    /// </summary>
    private static Encoding enc = Encoding.GetEncoding(65001);

    /// <summary>
    /// All numeric readers and writers use BitConverter, so values are in the machine's native byte
    /// order, and ind must leave room for the whole value or BitConverter throws.
    /// </summary>
    public static byte readByte(byte[] ary, int ind) {
        return ary[ind];
    }
    public static short readShort(byte[] ary, int ind) {
        return BitConverter.ToInt16(ary, ind);
    }
    public static int readInt(byte[] ary, int ind) {
        return BitConverter.ToInt32(ary, ind);
    }
    public static long readLong(byte[] ary, int ind) {
        return BitConverter.ToInt64(ary, ind);
    }
    public static float readFloat(byte[] ary, int ind) {
        return BitConverter.ToSingle(ary, ind);
    }
    /// <summary>
    /// Builds a Vector3 whose z is 0 and relies on the implicit conversion to Vector2 to return
    /// only x and y from 8 bytes.
    /// </summary>
    public static Vector2 readVector2(byte[] ary, int ind) {
        return new Vector3(readFloat(ary, ind), readFloat(ary, ind + 4));
    }
    public static Vector3 readVector3(byte[] ary, int ind) {
        return new Vector3(readFloat(ary, ind), readFloat(ary, ind + 4), readFloat(ary, ind + 8));
    }
    /// <summary>
    /// Decodes a NUL-terminated field of at most len bytes. With len 20 and bytes "abc" followed by
    /// a 0, index becomes 3 and "abc" is returned; with no 0 in range, all len bytes are decoded.
    /// </summary>
    public static string readString(byte[] ary, int ind, int len) {
        int index = len;
        for (int i = 0; i < len; i++) {
            if (ary[ind + i] == 0) {
                index = i;
                break;
            }
        }

        return Encoding.UTF8.GetString(ary, ind, index);
    }
    /// <summary>
    /// Same NUL scan as readString, but decodes with the shared enc instead of Encoding.UTF8.
    /// </summary>
    public static string readStringU(byte[] ary, int ind, int len) {
        int index = len;
        for (int i = 0; i < len; i++) {
            if (ary[ind + i] == 0) {
                index = i;
                break;
            }
        }

        return enc.GetString(ary, ind, index);
    }

    // Use this for initialization
    void Awake() {
        reset();
    }
    /// <summary>
    /// Runs from Awake and again on every Connect, so a reconnect drops any undelivered packets and
    /// any partly received bytes.
    /// </summary>
    void reset() {
        // Fixed 20480-byte receive buffer; ReceiveComplete always receives into its free tail.
        rbuffer = new byte[20480];
        // Filled on the socket thread and read on the main thread, so each call is locked.
        rcv_list = ArrayList.Synchronized(new ArrayList());
        rbuffer_cnt = 0;
    }
    void Start() {
    }
    private Socket sock;
    /// <summary>
    /// Number of valid bytes at the front of rbuffer; ReceiveProcess moves leftovers down to index
    /// 0 after each parsed packet.
    /// </summary>
    public int rbuffer_cnt;
    public byte[] rbuffer;
    public ArrayList rcv_list;
    //업데이트 해주며 성능 비교 점검
    public int _dbg_read_count;
    public int _dbg_write_count;
    public int _dbg_cnt_send;
    public int _dgb_cnt_receive;

    /// <summary>
    /// Seconds since the last packet was written; heartBeat increases it and write resets it.
    /// </summary>
    private float _time_heartbeat = 0;

    /// <summary>
    /// Returns true at once when the current socket still reports Connected, without resetting
    /// buffers. Otherwise it clears the receive state, makes a new socket, connects synchronously,
    /// and starts the first asynchronous receive. Any exception is logged and turns into false.
    /// </summary>
    public bool Connect(string ip, int port) {
        Debug.Log("Connect(" + ip + "," + port + "," + isConnect());
        if (isConnect() == 1) {
            return true;
        }
        try {
            reset();
            if (sock != null) {
                Debug.Log("Connect @@@:" + sock.Connected);
            }
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp); //소켓을 Socket 초기화

            if (sock == null) {
                Debug.Log("Connect - Sock null");
                return false;
            }
            sock.Connect(ip, port);                                       //호스트포트에 연결된 소켓을 연결
            Debug.Log("Socket Connect Success !!!!" + sock.Connected);

            // The socket object is passed as the async state so ReceiveComplete can tell callbacks
            // of this socket from those of an earlier one.
            sock.BeginReceive(rbuffer, 0, rbuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveComplete), sock); // 받는다.
            return true;
        }
        catch (Exception ex) {
            Debug.Log("Socket Connect Fail !!!!" + ex.Message);
        }
        return false;
    }
    /// <summary>
    /// Returns 1 or 0 rather than a bool; 0 covers both a missing socket and a disconnected one.
    /// </summary>
    public int isConnect() {
        if (sock == null) {
            return 0;
        }
        else if (sock.Connected == false) {
            return 0;
        }
        return 1;
    }

    void Update() {
        heartBeat();
    }


    //---------------------------------------------------
    //보내기
    //---------------------------------------------------
    public void send_Account() {

        // The type byte is 2 for a Kakao login and 1 otherwise, the same value send_Login writes.
        int type = Constant.is_Kakao() ? 2 : 1;
        string UDID = Constant.get_UDID();
        string kakao = Constant.get_KakaoID();


        // Layout of the 104 bytes: [0] type, [1..2] "AN", [3..42] UDID, [43..82] Kakao id, [83]
        // "N", [84..103] value from Popup_Cash.getMin(); unused bytes stay 0 and act as
        // terminators. A string longer than its slot overwrites the next field, and one that runs
        // past the end makes Array.Copy throw.
        byte[] buffer = new byte[104];
        buffer[0] = (byte)type;
        writeString(buffer, 1, "AN");//시장정보
        writeString(buffer, 3, UDID);
        if (kakao != null && kakao != string.Empty) {
            writeString(buffer, 43, kakao);
        }
        writeString(buffer, 83, "N");// PayMentGateMim
        writeStringU(buffer, 84, Popup_Cash.getMin());
        write(PK_ACCOUNT, buffer);

        Debug.Log("[SEND] PK_ACCOUNT flag = " + PK_ACCOUNT + " TYPE = " + type + " UDID = " + UDID + "  kakao = " + kakao);
    }

    //------------------------------------
    //로그인
    //------------------------------------
    public void send_Login() {

        int type = Constant.is_Kakao() ? 2 : 1;//카카오 2
        // Layout of the 81 bytes: [0] type, the UDID from offset 1, and the Kakao id from offset
        // 41 when there is one.
        byte[] buffer = new byte[81];//smac16 + kakaoid 16 + 32 + 33
        if (type == 2) {
            string UDID = Constant.get_UDID();
            string kakao = Constant.get_KakaoID();
            buffer[0] = (byte)type;
            writeString(buffer, 1, UDID);
            if (kakao != null && kakao != string.Empty) {
                writeString(buffer, 41, kakao);
            }
            Debug.Log("[SEND] PK_LOGIN flag = " + PK_LOGIN + " TYPE = " + type + " UDID = " + UDID + "  kakao = " + kakao);
        }
        else {
            string UDID = Constant.get_UDID();
            // kakao is null in this branch, so the following if never writes a Kakao id for
            // non-Kakao logins.
            string kakao = null;
            buffer[0] = (byte)type;
            writeString(buffer, 1, UDID);
            if (kakao != null && kakao != string.Empty) {
                writeString(buffer, 41, kakao);
            }
            Debug.Log("[SEND] PK_LOGIN flag = " + PK_LOGIN + " TYPE = " + type + " UDID = " + UDID + "  kakao = " + kakao);
        }


        write(PK_LOGIN, buffer);
    }
    //------------------------------------
    //채널 요청
    public void send_Channel() {
        write(PK_CHANNEL, null);
    }
    public void send_Channel_Lobby() {
        write(PK_CH_CHANNEL, null);
    }
    //------------------------------------
    //공지 요청
    public void send_Notice() {
        byte[] buffer = new byte[2];
        writeString(buffer, 0, "AN");

        write(PK_NOTICE, buffer);
    }
    //------------------------------------
    //Push 키값 전송
    public void send_Push_C2DM(string _key) {

        // The buffer is sized by the key's character count, while writeString copies its UTF-8
        // bytes, so the key's UTF-8 length must not exceed its character count.
        byte[] buffer = new byte[_key.Length];
        writeString(buffer, 0, _key);

        write(PK_PUSH, buffer);
        Debug.Log("[SEND] PK_PUSH = " + _key);
    }
    //------------------------------------
    //Certify - 인증
    public void send_Certify(int type, string _id, string _pass) {
        // One type byte, then two 30-byte fields in enc for the id and the password.
        byte[] buffer = new byte[61];//0 + 30 * 2
        type = 0;
        writeByte(buffer, 0, type);//0 수동 , 1 자동 
        writeStringU(buffer, 1, _id);
        writeStringU(buffer, 31, _pass);
        write(PK_CERTIFY, buffer);
    }
    //------------------------------
    //버전 체크
    public void send_Version() {
        // An int protocol version at offset 0 and the 2-byte "AN" tag at offset 4.
        byte[] buffer = new byte[2 + 4];
        writeInt(buffer, 0, Constant.NET_VERSION);
        writeStringU(buffer, 4, "AN");

        write(PK_VERSION, buffer);

        Debug.Log("[SEND] PK_VERSION flag = " + PK_VERSION);
    }
    //------------------------------
    //세션
    public void send_Session() {
        // The session string is written from offset 0 into 82 bytes, so str_session must be set
        // before this call and encode to at most 82 bytes.
        byte[] buffer = new byte[82];
        writeString(buffer, 0, str_session);

        write(PK_SESSION, buffer);
    }


    //------------------------------
    //유져정보 받기
    public void send_UserInfo(int id) {
        if (is_Requesting(id)) {
            return;
        }
        add_RequestInfo(id);
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, id);
        write(PK_USERINFO, buffer);
    }
    /// <summary>
    /// An id of 0 matches a free slot, so is_Requesting(0) is true while any slot is free, and
    /// send_UserInfo(0) then sends nothing.
    /// </summary>
    public bool is_Requesting(int id) {
        for (int i = 0; i < request_id.Length; i++) {
            if (request_id[i] == id) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Takes the first free (zero) slot. When all 5 slots are in use the id is not recorded, so
    /// is_Requesting stays false for it and later calls send it again.
    /// </summary>
    private void add_RequestInfo(int id) {
        for (int i = 0; i < request_id.Length; i++) {
            if (request_id[i] == 0) {
                request_id[i] = id;
                break;
            }
        }
    }
    /// <summary>
    /// Clears only the first slot that holds id.
    /// </summary>
    public void del_RequestInfo(int id) {
        for (int i = 0; i < request_id.Length; i++) {
            if (request_id[i] == id) {
                request_id[i] = 0;
                break;
            }
        }
    }
    /// <summary>
    /// Five tracking slots for pending user-info requests, where 0 marks a free slot.
    /// </summary>
    public int[] request_id = new int[5];//동시에 5개 까지만 요청한다.
    //------------------------------
    //유져정보 Semi 받기
    public void send_UserInfoSemi(int id) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, id);

        write(PK_USERINFO_SEMI, buffer);
    }

    //------------------------------
    //유져정보 변경
    public void send_UserInfoChange_Ex(ST_PLAYER pinfo) {
        // Writes every wlist entry as an int, then every ELIST entry, one after the other; the
        // 80-byte buffer holds 20 ints in total, so the two lists together must not exceed 20
        // entries.
        byte[] buffer = new byte[80];
        int ind = 0;
        for (int i = 0; i < pinfo.wlist.Length; i++) {
            writeInt(buffer, ind, pinfo.get_Wlist(i));
            ind += 4;
        }
        for (int i = 0; i < pinfo.ELIST.Length; i++) {
            writeInt(buffer, ind, pinfo.ELIST[i]);
            ind += 4;
        }
        write(PK_USERINFO_CHANGE_EX, buffer);
    }
    //------------------------------
    //유져 인벤토리 정보
    public void send_UserInfoInventory() {
        write(PK_USER_INFO_INVENTORY, null);
    }

    //------------------------------
    //게임방 생성
    public void send_RoomCreat_Ex(int id, int type, int mode, int map, int hide) {
        // Layout of the 12 bytes: [0..3] id, [4] type, [5] room flag 0, [6] map, [7] mode, [8..11]
        // hide. The byte fields keep only the low 8 bits of their ints.
        byte[] buffer = new byte[4 + 8];
        writeInt(buffer, 0, id);
        buffer[4] = (byte)type;
        buffer[5] = 0;//RoomFlag
        buffer[6] = (byte)map;
        buffer[7] = (byte)mode;
        writeInt(buffer, 8, hide);

        write(PK_ROOMCREAT_EX, buffer);
    }
    //------------------------------
    //게임 방 참여
    public void send_RoomJoin(int room_key) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, room_key);

        write(PK_ROOMJOIN, buffer);
        Debug.Log("---send room join----" + room_key);
    }
    //------------------------------
    //퀵매치
    public void send_Lobby_Quick() {

        write(PK_LOBBY_QUICK, null);
    }
    //------------------------------
    //퀵매치
    public void send_Lobby_QuickMake() {
        write(PK_LOBBY_QUICK_MAKE, null);
        Debug.Log("SEND Quck make!!!!" );
    }
    //------------------------------
    //인게임 보매급
    public void send_BuyItem_Buf() {
        write(PK_ITEM_GAME, null);
    }
    //------------------------------
    //인게임 보매급
    public void send_BuyItem_Init() {
        write(PK_ITEM_INIT, null);
    }

    //------------------------------
    //닉네임 바꾸기.
    public void send_BuyItem_Nick(string _name) {
        byte[] buffer = new byte[20];
        writeStringU(buffer, 0, _name);

        write(PK_ITEM_CODENAME, buffer);
    }
    //------------------------------
    //게임방 리스트      
    public void send_RoomList(int start, int num) {
        byte[] buffer = new byte[8];
        writeInt(buffer, 0, start);
        writeInt(buffer, 4, num);

        write(PK_ROOMLIST, buffer);
    }
    //------------------------------
    //방의 정보요구
    public void send_RoomInfo_PingEx(int room_key, int ping) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, room_key);

        write(PK_ROOMINFO_EX, buffer);
    }
    public void send_RoomInfo_Ex(int room_key) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, room_key);
        write(PK_ROOMINFO_EX, buffer);
    }
    //------------------------------
    //방정보 수정 
    public void send_RoomInfoChange_Ex(int room_key, int type, int state, int map, int ind, int status, int isJoin, int mode, int hide) {
        // Layout of the 18 bytes: [0..3] room key, [4] type, [5] state, [6] map, [7] ind, [8]
        // status, [9..12] isJoin, [13] mode, [14..17] hide; the two later ints start at unaligned
        // offsets, which BitConverter and Array.Copy handle.
        byte[] buffer = new byte[18];
        writeInt(buffer, 0, room_key);
        buffer[4] = (byte)type;
        buffer[5] = (byte)state;
        buffer[6] = (byte)map;
        buffer[7] = (byte)ind;
        buffer[8] = (byte)status;
        writeInt(buffer, 9, isJoin);
        buffer[13] = (byte)mode;
        writeInt(buffer, 14, hide);

        write(PK_ROOMINFOCHANGE_EX, buffer);
    }
    //------------------------------
    //방 나가기
    public void send_RoomExit(int id) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, id);

        write(PK_ROOM_EXIT, buffer);
    }
    //------------------------------
    public void send_GameKillType(int wid, int hitter, int hit_type) {
        // A PK_ROOMCHAT packet with target 0 and subtype 0 (SPK_PLAY), then the hitter int at 8,
        // the hit type byte at 12 and the weapon id int at 13, 17 bytes in total.
        byte[] buffer = new byte[17];
        writeInt(buffer, 0, 0);
        writeInt(buffer, 4, 0);
        writeInt(buffer, 8, hitter);
        buffer[12] = (byte)hit_type;
        writeInt(buffer, 13, wid);
        write(PK_ROOMCHAT, buffer);
    }
    //------------------------------
    //플레이어 리프레쉬
    public void send_PlayerRefresh(int id) {
        // Only the target id and the SPK_ROOM_REFRESH subtype, with no further data.
        byte[] buffer = new byte[4 * 2];
        writeInt(buffer, 0, id);
        writeInt(buffer, 4, SPK_ROOM_REFRESH);
        write(PK_ROOMCHAT, buffer);
    }
    //------------------------------
    //플레이어 핑정보
    public void send_PlayerPing(int id, int ping) {
        if (Constant.DEV_MODE > 0) Debug.Log("send_PlayerPing:" + id + "," + ping);
        byte[] buffer = new byte[16];
        writeInt(buffer, 0, 0);
        writeInt(buffer, 4, SPK_ROOM_MYPING);
        writeInt(buffer, 8, id);
        writeInt(buffer, 12, ping);
        write(PK_ROOMCHAT, buffer);
    }
    //------------------------------
    //플레이어 이미지 URL 전달
    public void send_PlayerImage() {
        if (Constant.DEV_MODE > 0) Debug.Log("send_PlayerImage:");
        // Sends nothing without a Kakao image URL. Otherwise the payload is target 0, the
        // SPK_ROOM_MYFACE subtype, the URL length, then the URL text from offset 12.
        if (UserData.instance.my_data.kakao_url != null && UserData.instance.my_data.kakao_url != string.Empty) {
            // The buffer length and the length field use the URL's character count, which equals
            // its UTF-8 byte count only for single-byte characters.
            byte[] buffer = new byte[12 + UserData.instance.my_data.kakao_url.Length];
            writeInt(buffer, 0, 0);
            writeInt(buffer, 4, SPK_ROOM_MYFACE);
            writeInt(buffer, 8, UserData.instance.my_data.kakao_url.Length);
            writeString(buffer, 12, UserData.instance.my_data.kakao_url);
            write(PK_ROOMCHAT, buffer);
        }
    }
    //------------------------------
    //게임 방장, 플레이어 데미지 전달
    public void send_GameHIt(int wid, int id_target, int id_shooter, bool isHead, float hp, Vector3 pos) {
        // Layout of the 33 bytes: target id, SPK_GAME_HIT, shooter id, head-hit byte at 12, hp
        // float at 13, position at 17..28, weapon id at 29..32.
        byte[] buffer = new byte[33];
        writeInt(buffer, 0, id_target);
        writeInt(buffer, 4, SPK_GAME_HIT);
        writeInt(buffer, 8, id_shooter);
        writeByte(buffer, 12, isHead ? 1 : 0);//isHead
        writeFloat(buffer, 13, hp);
        writeVector3(buffer, 17, pos);
        writeInt(buffer, 29, wid);
        write(PK_ROOMCHAT, buffer);
    }

    //------------------------------
    //캐릭터 강퇴 , 플레이어는 요청, 반의 탈퇴 처리
    public void send_RoomBanPlayer(int id) {
        byte[] buffer = new byte[8];
        writeInt(buffer, 0, id);
        writeInt(buffer, 4, SPK_ROOM_BAN_PLAYER);

        write(PK_ROOMCHAT, buffer);
    }
    //------------------------------
    //클랜 멤버초대, 전 단원에게 메세지 보내기
    public void send_RoomClanInvite(int id) {
        byte[] buffer = new byte[8];
        writeInt(buffer, 0, id);
        writeInt(buffer, 4, SPK_ROOM_CLAN_INVITE);

        write(PK_ROOMCHAT, buffer);
    }
    //------------------------------
    //로비에서 유져초대.
    public void send_RoomInvite(int id) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, id);

        write(PK_ROOM_INVITE, buffer);
        Debug.Log("Invite user id = " + id);
    }
    //------------------------
    //공지사항 or 뉴스 채널 정보 요청
    public void send_NoticeChannel(string str) {
        // The buffer is sized from enc's byte count, so the encoded string fills it exactly, and
        // an empty string sends a packet with no payload.
        int len = enc.GetByteCount(str);
        byte[] buffer = new byte[len];
        writeStringU(buffer, 0, str);

        write(PK_NOTICE_CHANNEL, buffer);

        Debug.Log("SEND Notice Channel = " + str);
    }
    //------------------------------
    //플레이어 정보 전달
    public void send_Game(s_Player player) {
        // Sends nothing if the player lacks info or state, or while its position is exactly
        // Vector3.zero.
        s_Player_Info info = player.info;
        PlayerBuffer state = player.state;
        if (info == null || state == null) {
            return;
        }
        if (state.info_position == Vector3.zero) {
            return;
        }
        byte[] buffer = new byte[PK_PLAY_LEN];
        int ind = 0;

        writeInt(buffer, ind, player.player_data.id);
        ind += 4;//4
        writeFloat(buffer, ind, state.into_hp);
        ind += 4;//8
        writeVector3(buffer, ind, state.info_position);
        ind += 12;//20
        writeVector2(buffer, ind, state.info_sight);
        ind += 8;//28
        writeBool(buffer, ind, state.btn_Stand);
        ind += 1;//29
        writeBool(buffer, ind, state.btn_Jump);
        ind += 1;//30
        writeBool(buffer, ind, state.btn_Fire);
        ind += 1;//31
        writeBool(buffer, ind, state.btn_Throw);
        ind += 1;//32
        writeBool(buffer, ind, state.btn_Reload);
        ind += 1;//33
        writeBool(buffer, ind, state.btn_Run);
        ind += 1;//34
        // Each writeByte keeps only the low 8 bits of its int, so a count of 300 would go out as
        // 44.
        writeByte(buffer, ind, state.sel_weapon);
        ind += 1;//35
        writeByte(buffer, ind, state.BULLETS_W1);
        ind += 1;//36
        writeByte(buffer, ind, state.BULLETS_W2);
        ind += 1;//37
        writeByte(buffer, ind, state.isKnife); //칼
        ind += 1;//38
        writeByte(buffer, ind, info.CNT_KILL);
        ind += 1;//39
        writeByte(buffer, ind, info.CNT_DEATH);
        ind += 1;//40
        writeByte(buffer, ind, info.CNT_TEAM_RED);
        ind += 1;//41
        writeByte(buffer, ind, info.CNT_TEAM_BLUE);
        ind += 1;//42

        // Without player.main the play-time float is not written, and bytes 42..45 go out as 0;
        // the packet length stays PK_PLAY_LEN either way.
        if (player.main != null) {
            writeFloat(buffer, ind, UI_Control.instance.PLAY_TIME);
            ind += 4;//46
        }


        write(PK_PLAY, buffer);
    }
    //------------------------------
    //게임스코어
    public void send_GameScore_Ex(int lev, int time_play, int type, int mode, int win,
        int num_player, int num_enemy, int buy_item, int rank, s_Player_Info info) {
        // Eighteen ints, 72 bytes: the nine arguments in order, then nine counters from info.
        byte[] buffer = new byte[18 * 4];
        writeInt(buffer, 0, lev);
        writeInt(buffer, 4, time_play);
        writeInt(buffer, 8, type);
        writeInt(buffer, 12, mode);
        writeInt(buffer, 16, win);
        writeInt(buffer, 20, num_player);
        writeInt(buffer, 24, num_enemy);
        writeInt(buffer, 28, buy_item);
        writeInt(buffer, 32, rank);
        writeInt(buffer, 36, info.CNT_KILL);
        writeInt(buffer, 40, info.CNT_HEADSHOT);
        writeInt(buffer, 44, info.CNT_DOUBLE);
        writeInt(buffer, 48, info.CNT_MULTI);
        writeInt(buffer, 52, info.CNT_SPECIAL);
        writeInt(buffer, 56, info.CNT_GRENADE);
        writeInt(buffer, 60, info.CNT_DEATH);
        writeInt(buffer, 64, info.CNT_SUISIDE);
        writeInt(buffer, 68, info.CNT_TEAMKILL);

        write(PK_PLAY_SCORE_EX, buffer);
    }

    //------------------------------
    //하트비트 전송
    public void send_HeartBeat() {
        write(PK_HEAATBEAT, null);
    }

    //------------------------------
    //친구 멤버 추가 
    public void send_FriendAdd(int id, string codename) {
        // Flag 1 means the 20 bytes after it carry the user id as decimal text. The codename is
        // stored in receiveFriend for a later send_Letter_AddFriendNoti.
        byte[] buffer = new byte[21];
        buffer[0] = 1;//아이디
        writeString(buffer, 1, "" + id);
        write(PK_FRIEND_ADD, buffer);
        Debug.Log("friend add id == " + "" + id);
        receiveFriend = codename;
    }

    /// <summary>
    /// Most recent friend target; send_Letter_AddFriendNoti uses it as the letter's addressee, so
    /// it must be called after one of the send_FriendAdd overloads.
    /// </summary>
    public string receiveFriend;


    // 추가 add / 1129
    public void send_FriendAdd(string str) {
        // Flag 2 means the 20 bytes after it carry a nickname instead of an id.
        byte[] buffer = new byte[21];
        buffer[0] = 2;//닉네임
        writeString(buffer, 1, str);
        write(PK_FRIEND_ADD, buffer);
        receiveFriend = str;
    }



    //------------------------------
    //친구 삭제
    public void send_FriendDel(int id) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, id);
        write(PK_FRIEND_DEL, buffer);
    }
    //------------------------------
    //카카오 친구추가. 
    public void send_KakaoAdd() {
        // Collects every ST_PLAYER component on kakao_app_list and sends each Kakao id as an
        // 8-byte long. No packet is sent when there are none, and a non-numeric id makes
        // long.Parse throw before anything is written.
        ST_PLAYER[] friends = UserData.instance.kakao_app_list.GetComponents<ST_PLAYER>();
        if (friends == null || friends.Length == 0) {
            return;
        }
        byte[] buffer = new byte[8 * friends.Length];/// 8
        for (int i = 0; i < friends.Length; i++) {
            long kakao_id = long.Parse(friends[i].kakao_id);
            writeLong(buffer, i * 8, kakao_id);
        }
        write(PK_KAKAO_ADD, buffer);
    }
    //------------------------------
    //우편함 보내기 
    public void send_Letter_Add(ST_LETTER letter) {
        string msg = UserData.instance.my_data.codename;
        // Layout of the 328 bytes: [0..3] type, [4..7] data, [8..27] sender in enc, [28..327]
        // message text in enc.
        byte[] buffer = new byte[328];
        writeInt(buffer, 0, letter.type);
        writeInt(buffer, 4, letter.data);
        writeStringU(buffer, 8, letter.sender);
        writeStringU(buffer, 28, letter.info);
        write(PK_LETTER_WRITE, buffer);

        Debug.Log("[SEND] PK_LETTER_WRITE:" + letter.type + ":" + letter.data + ":" + letter.sender + ":" + letter.info);
    }

    public void send_Letter_AddFriendNoti() {
        string msg = UserData.instance.my_data.codename;
        // Same 328-byte letter layout with type and data 0, addressed to receiveFriend, with the
        // body built from the sender's codename, "::" and a localized text.
        byte[] buffer = new byte[328];
        writeInt(buffer, 0, 0);
        writeInt(buffer, 4, 0);
        writeStringU(buffer, 8, receiveFriend);

        string text = msg + "::" + Constant.TXT("friend add");

        writeStringU(buffer, 28, text);
        write(PK_LETTER_WRITE, buffer);

        Debug.Log("[SEND] PK_LETTER_WRITE" + text);
    }
    //------------------------------
    //메일 리스트 받기
    public void send_Letter_List() {
        write(PK_LETTER_LIST, null);
    }
    //------------------------------
    //메일 자새히정보
    public void send_Letter_Detail(ST_LETTER letter) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, letter.id);
        write(PK_LETTER_DETAIL, buffer);
    }
    //------------------------------
    //메일 삭제하기
    public void send_Letter_Delete(ST_LETTER letter) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, letter.id);
        write(PK_LETTER_DEL, buffer);
    }
    //------------------------------
    //메일 보상받기
    public void send_Letter_Get(ST_LETTER letter) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, letter.id);
        write(PK_LETTER_GET, buffer);
    }
    //------------------------------
    //클랜만들기
    public void send_Clan_Creat(string _name) {
        byte[] buffer = new byte[20];
        writeStringU(buffer, 0, _name);
        write(PK_CLAN_CREAT, buffer);

    }
    //------------------------------
    //클랜 상세 정보
    public void send_Clan_Detail(int _id) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, _id);
        write(PK_CLAN_DETAIL, buffer);

    }
    //------------------------------
    //클랜 Mark 변경
    public void send_Clan_Mark(int _id, int _type1, int _type2, int _type3) {
        // Clan id, then the three mark values as single bytes at 4..6; byte 7 stays 0.
        byte[] buffer = new byte[8];
        writeInt(buffer, 0, _id);
        writeByte(buffer, 4, _type1);
        writeByte(buffer, 5, _type2);
        writeByte(buffer, 6, _type3);
        write(PK_CLAN_MARK, buffer);

    }
    //------------------------------
    //클랜 Info 정보 변경
    public void send_Clan_Info(int _id, string _txt) {
        // Clan id, then up to 200 bytes of text in enc.
        byte[] buffer = new byte[200 + 4];
        writeInt(buffer, 0, _id);
        writeStringU(buffer, 4, _txt);
        write(PK_CLAN_INFO, buffer);
    }
    //------------------------------
    //클랜 중직정보변경
    public void send_Clan_Class(int _id, int _src, int _tgt, int _type) {
        byte[] buffer = new byte[16];
        writeInt(buffer, 0, _id);
        writeInt(buffer, 4, _src);
        writeInt(buffer, 8, _tgt);
        writeInt(buffer, 12, _type);
        write(PK_CLAN_CLASS, buffer);
    }
    //------------------------------
    //클랜원 추가 
    public void send_Clan_UserAdd(int clan_id) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, clan_id);
        write(PK_CLAN_USERADD, buffer);
    }
    //------------------------------
    //클랜 해체
    public void send_Clan_Destroy(int _id) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, _id);
        write(PK_CLAN_DESTROY, buffer);
    }
    //------------------------------
    //클랜명 변경
    public void send_Clan_Rename(int _id, string _name) {
        byte[] buffer = new byte[20 + 4];
        writeInt(buffer, 0, _id);
        writeStringU(buffer, 4, _name);
        write(PK_CLAN_RENAME, buffer);
    }
    //------------------------------
    //클랜게시판 리스트
    public void send_Board_List(int _id, int _start, int _num) {
        byte[] buffer = new byte[12];
        writeInt(buffer, 0, _id);
        writeInt(buffer, 4, _start);
        writeInt(buffer, 8, _num);
        write(PK_BOARD_LIST, buffer);
    }
    //------------------------------
    //클랜게시판 쓰기
    public void send_Board_Add(int _id, int _type, string _msg) {
        // Clan id, post type, then up to 200 bytes of message in enc.
        byte[] buffer = new byte[200+8];
        writeInt(buffer, 0, _id);
        writeInt(buffer, 4, _type);
        writeStringU(buffer, 8, _msg);
        write(PK_BOARD_ADD, buffer);
    }

    //------------------------------
    //GameData 키정보 요청
    public void send_GameData(string skey) { 
        // The key goes into a 32-byte field, zero-padded, like send_GameData_Weapon uses for its
        // fixed key.
        byte[] buffer = new byte[32];
        writeStringU(buffer, 0, skey);
        write(PK_GAME_DATA, buffer);  
    }
    //------------------------------
    //무기구매 데이터 요청
    public void send_GameData_Weapon() { 
        byte[] buffer = new byte[32];
        writeStringU(buffer, 0, SPK_DATA_WEPON);
        write(PK_GAME_DATA, buffer);

    }
    //------------------------------
    //유저랭킹
    public void send_ListRankUser(int start, int num) {
        byte[] buffer = new byte[8];
        writeInt(buffer, 0, start);
        writeInt(buffer, 4, num);
        write(PK_RANK_USER, buffer);
    }
    //------------------------------
    //클랜랭킹
    public void send_ListRankClan(int start, int num) {
        byte[] buffer = new byte[8];
        writeInt(buffer, 0, start);
        writeInt(buffer, 4, num);
        write(PK_RANK_CLAN, buffer);
    }
    //------------------------------
    //클랜리스트
    public void send_ListClan(int start, int num) {
        byte[] buffer = new byte[8];
        writeInt(buffer, 0, start);
        writeInt(buffer, 4, num);
        write(PK_LIST_CLAN, buffer);
    }
    //------------------------------
    //친구방
    public void send_ListRoomFriend() {
        write(PK_LIST_ROOM_FRIEND, null);
    }
    //------------------------------
    //로비방
    public void send_ListRoomLobby() {
        write(PK_LIST_ROOM_LOBBY, null);
    }
    //------------------------------
    //클랜방
    public void send_ListRoomClan() {
        write(PK_LIST_ROOM_CLAN, null);
    }
    //------------------------------
    //카카오 유져리스트
    public void send_ListKakao() {
        write(PK_LIST_KAKAO, null);
    }
    //------------------------------
    //추천 유져리스트
    public void send_Recommend(string kakao_id) {
        // The id text is parsed to a long, so a non-numeric or null kakao_id throws and no packet
        // is sent.
        byte[] buffer = new byte[8];
        writeLong(buffer, 0, long.Parse(kakao_id));
        write(PK_RECOMMEND, buffer);
    }
    //------------------------------
    //상점코드 요청
    public void send_ShopCode() {
        write(PK_SHOP_CODE, null);
    }
    //------------------------------
    //아이템 구매 - 유료
    public void send_Buy_Item(int buy_code, string str_bill) {
        // Layout: [0..3] buy code, [4..5] "AN", [6..25] value from Popup_Cash.getMin(), then the
        // bill string from 26 when one is given. The extra space uses the bill's character count,
        // so a bill whose enc bytes outnumber its characters runs past the end.
        byte[] buffer;
        if (str_bill == null) {
            buffer = new byte[26];
        }
        else {
            buffer = new byte[26 + str_bill.Length];
        }
        writeInt(buffer, 0, buy_code);
        writeStringU(buffer, 4, "AN");
        writeStringU(buffer, 6, Popup_Cash.getMin());
        if (str_bill != null) {
            writeStringU(buffer, 26, str_bill);
        }

        write(PK_BUY_ITEM, buffer);
        Debug.Log("[SEND] send_Buy_Item item = " + buy_code + " bill = " + str_bill + " MARKET=AN");
    }
    //------------------------------
    //아이템 구매 - 폭탄 or 다이아
    public void send_Buy_Bomb(int price_code) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, price_code);
        write(PK_BUY_BOMB, buffer);
        Debug.Log("[SEND] send_Buy_Bomb item = " + price_code);
    }
    //------------------------------
    //튜토리얼 완료
    public void send_Tutorial() {
        write(PK_TUTORIAL, null);
    }
    //------------------------------
    //레벨업
    public void send_LevelUp(int my_rank) {
        byte[] buffer = new byte[4];
        writeInt(buffer, 0, my_rank);
        write(PK_LEVELUP, buffer);
    }

    //7777777777777777777777777777777777777777777777777777777777777777
    // sendthread 


    private void SendComplete(IAsyncResult ar) {
        try {
            if (sock == null) {
                return;
            }
            int ret = sock.EndSend(ar);
            int type = Convert.ToInt32(ar.AsyncState);

            if (type != PK_HEAATBEAT) {
                _dbg_write_count++;
            }
            _dbg_cnt_send += ret;
        }
        catch (Exception ex) {
            Debug.Log("ERR = " + ex.Message);
        }
    }


    public static void writeBool(byte[] ary, int ind, bool val) {
        ary[ind] = val ? (byte)1 : (byte)0;
    }
    /// <summary>
    /// Keeps only the low 16 bits of val, so a value above 32767 comes out as a negative short;
    /// write uses this for the frame length and type.
    /// </summary>
    public static void writeShort(byte[] ary, int ind, int val) {

        short n_val = (short)val;

        byte[] buffer = BitConverter.GetBytes(n_val);
        Array.Copy(buffer, 0, ary, ind, 2);
    }
    public static void writeByte(byte[] ary, int ind, int val) {
        ary[ind] = (byte)val;
    }
    public static void writeInt(byte[] ary, int ind, int val) {
        byte[] buffer = BitConverter.GetBytes(val);
        Array.Copy(buffer, 0, ary, ind, 4);
    }
    public static void writeLong(byte[] ary, int ind, long val) {
        byte[] buffer = BitConverter.GetBytes(val);
        Array.Copy(buffer, 0, ary, ind, 8);
    }
    /// <summary>
    /// Copies the full UTF-8 encoding with no terminator and no length check; the caller's
    /// zero-filled buffer provides the terminator that readString looks for.
    /// </summary>
    public static void writeString(byte[] ary, int ind, string val) {
        byte[] buffer = Encoding.UTF8.GetBytes(val);
        Array.Copy(buffer, 0, ary, ind, buffer.Length);
    }
    public static void writeStringU(byte[] ary, int ind, string val) {
        byte[] buffer = enc.GetBytes(val);
        Array.Copy(buffer, 0, ary, ind, buffer.Length);
    }
    public static void writeFloat(byte[] ary, int ind, float val) {
        byte[] buffer = BitConverter.GetBytes(val);
        Array.Copy(buffer, 0, ary, ind, 4);
    }
    /// <summary>
    /// Takes a Vector3 parameter, so a Vector2 argument converts implicitly; only x and y are
    /// written, 8 bytes.
    /// </summary>
    public static void writeVector2(byte[] ary, int ind, Vector3 val) {
        writeFloat(ary, ind + 0 * 4, val.x);
        writeFloat(ary, ind + 1 * 4, val.y);
    }
    public static void writeVector3(byte[] ary, int ind, Vector3 val) {
        writeFloat(ary, ind + 0 * 4, val.x);
        writeFloat(ary, ind + 1 * 4, val.y);
        writeFloat(ary, ind + 2 * 4, val.z);
    }

    /// <summary>
    /// Averages enc's byte count with the ASCII byte count, using integer division; counts of 7 and
    /// 3 give 5.
    /// </summary>
    public static int get_StringLen(string str) {
        return (enc.GetByteCount(str) + Encoding.ASCII.GetByteCount(str)) / 2;
    }

    //)))))))))))))))))))))))))))))))))))))))))))))))))))))))))))))))
    //)))    Receive Thread
    //)))))))))))))))))))))))))))))))))))))))))))))))))))))))))))))))
    public int get_ReceiveFlag() {
        int ret = 0;
        if (rcv_list.Count > 0) {
            byte[] packet = (byte[])rcv_list[0];
            if (packet != null) {
                ret = readShort(packet, 4);
            }
            else {
                rcv_list.RemoveAt(0);
            }
        }

        //공지채널 일때
        if (ret == PK_NOTICE_CHANNEL) {
            // A notice-channel packet is taken off the queue here and shown for 20 seconds, so the
            // type is still returned but the packet is no longer at the front.
            byte[] payload = get_ReceiveData();
            Notice.view(true, readStringU(payload, 0, payload.Length), 20f);
        }
        //유저정보  요청이 응답온것이면 (id 확인)
        if (ret == PK_USERINFO) {
            // A user-info reply stays queued; its first payload int (offset 6) is the id whose
            // request slot is freed.
            byte[] packet = (byte[])rcv_list[0];
            int id = Net.readInt(packet, 6);
            del_RequestInfo(id);
        }

        return ret;
    }
    /// <summary>
    /// Largest frame length seen so far, and the low byte of that frame's type at offset 4.
    /// </summary>
    public int _Pcount;
    public int _Ptype;
    /// <summary>
    /// Removes the front packet and returns its payload without the 6-byte frame. A length field of
    /// 10 gives copylen 10 - 4 - 2 = 4 bytes copied from offset 6. A payload of zero or fewer bytes
    /// returns null but still removes the packet; an empty queue returns null.
    /// </summary>
    public byte[] get_ReceiveData() {
        if (rcv_list.Count > 0) {
            byte[] packet = (byte[])rcv_list[0];
            int length = readShort(packet, HEADER_SIZE - 2);
            int copylen = length - HEADER_SIZE - 2 - 0;
            if (length > _Pcount) {
                _Pcount = length;
                _Ptype = packet[4];
            }
            byte[] ret = null;
            if (copylen > 0) {
                ret = new byte[copylen];
                Array.Copy(packet, HEADER_SIZE + 2, ret, 0, copylen);
            }
            rcv_list.RemoveAt(0);
            return ret;
        }
        return null;
    }
    //-------------------------------
    public void heartBeat() {
        if (sock != null && sock.Connected) {
            _time_heartbeat += Time.deltaTime;
            if (_time_heartbeat > 30f) {
                send_HeartBeat();
            }
        }
    }

    //-------------------------------


    private bool is_Read() {
        // The frame is complete once the buffered bytes reach the length MPNetwork.getLength
        // reports for the start of rbuffer plus HEADER_SIZE; a non-positive result counts as not
        // ready.
        int packet_size = MPNetwork.getLength(rbuffer) + HEADER_SIZE;
        if (packet_size > 0) {
            if (rbuffer_cnt >= packet_size) {
                return true;
            }
        }
        return false;
    }

    //---------------------------------------------------
    //닫기
    public void Shutdown(string msg) {
        try {
            if (sock == null) {
                return;
            }
            sock.Shutdown(SocketShutdown.Both);
            sock.Disconnect(false);
            sock.Close();
            Debug.Log(msg);
        }
        catch (Exception ex) {
            Debug.Log("Shutdown = " + ex.Message);
        }
    }

    //---------------------------------------------------
    //인벤토리 정보
    public void set_UserInventory(byte[] data, ST_PLAYER st) {
        // Reads cnt = data.Length / 16 weapon pairs (bought value, date) followed by cnt equipment
        // pairs, 8 bytes each. 64 bytes give cnt 4, with weapons at 0..31 and equipment at 32..63.
        // st's four arrays must hold at least cnt entries.
        int cnt = data.Length / 16;
        int ind = 0;
        for (int i = 0; i < cnt; i++) {
            st.wbuy[i] = Net.readInt(data, ind);
            ind += 4;
            st.wdate[i] = Net.readInt(data, ind);
            ind += 4;
        }
        for (int i = 0; i < cnt; i++) {
            st.ebuy[i] = Net.readInt(data, ind);
            ind += 4;
            st.edate[i] = Net.readInt(data, ind);
            ind += 4;
        }

    }
    //------------------------------
    //상점코드
    public void set_ShopCode(byte[] data) {
        // Each record is 24 bytes, six ints; the sixth is skipped and bomb is always passed as 0.
        // 48 bytes give two records.
        int code_count = data.Length / 24;
        int ind = 0;
        for (int i = 0; i < code_count; i++) {
            int id = Net.readInt(data, ind); ind += 4;
            int id_shop = Net.readInt(data, ind); ind += 4;
            int id_weapon = Net.readInt(data, ind); ind += 4;
            int ultra_p = Net.readInt(data, ind); ind += 4;
            int diamond = Net.readInt(data, ind); ind += 4;
            int bomb = 0; ind += 4;
            UserData.instance.set_PriceCode(id_shop, id_weapon, ultra_p, diamond, bomb, id);
        }
    }

    //---------------------------------------------------
    //에러코드
    public static string get_ErrorMsg(string code) {
        // Maps the codes "#0" through "#32" to the localized NET_ERR_ strings with the same number
        // in two digits; any other code, including null, returns null.
        switch (code) {
            case "#0": return Language.getStr("NET_ERR_00");
            case "#1": return Language.getStr("NET_ERR_01");
            case "#2": return Language.getStr("NET_ERR_02");
            case "#3": return Language.getStr("NET_ERR_03");
            case "#4": return Language.getStr("NET_ERR_04");
            case "#5": return Language.getStr("NET_ERR_05");
            case "#6": return Language.getStr("NET_ERR_06");
            case "#7": return Language.getStr("NET_ERR_07");
            case "#8": return Language.getStr("NET_ERR_08");
            case "#9": return Language.getStr("NET_ERR_09");
            case "#10": return Language.getStr("NET_ERR_10");
            case "#11": return Language.getStr("NET_ERR_11");
            case "#12": return Language.getStr("NET_ERR_12");
            case "#13": return Language.getStr("NET_ERR_13");
            case "#14": return Language.getStr("NET_ERR_14");
            case "#15": return Language.getStr("NET_ERR_15");
            case "#16": return Language.getStr("NET_ERR_16");
            case "#17": return Language.getStr("NET_ERR_17");
            case "#18": return Language.getStr("NET_ERR_18");
            case "#19": return Language.getStr("NET_ERR_19");
            case "#20": return Language.getStr("NET_ERR_20");
            case "#21": return Language.getStr("NET_ERR_21");
            case "#22": return Language.getStr("NET_ERR_22");
            case "#23": return Language.getStr("NET_ERR_23");
            case "#24": return Language.getStr("NET_ERR_24");
            case "#25": return Language.getStr("NET_ERR_25");
            case "#26": return Language.getStr("NET_ERR_26");
            case "#27": return Language.getStr("NET_ERR_27");
            case "#28": return Language.getStr("NET_ERR_28");
            case "#29": return Language.getStr("NET_ERR_29");
            case "#30": return Language.getStr("NET_ERR_30");
            case "#31": return Language.getStr("NET_ERR_31");
            case "#32": return Language.getStr("NET_ERR_32");

            default:
                return null;
        }
    }

    public static Encoding get_Encoding() {
        return enc;
    }

    //---------------------------------------------------
    //header(4) , type(2) , Data(N)
    public void write(int type, byte[] data) {
        // Frame layout: two marker bytes of value 255 (PK_ERROR), the total frame length as a
        // short, the type as a short, then the data. A 4-byte payload gives a 10-byte frame whose
        // length field is 10, and a null payload gives 6 bytes.
        int ldata = data != null ? data.Length : 0;
        byte[] wdata = new byte[ldata + 2 + HEADER_SIZE];
        wdata[0] = PK_ERROR;
        wdata[1] = PK_ERROR;
        writeShort(wdata, 2, wdata.Length);
        writeShort(wdata, HEADER_SIZE, type);

        if (data != null) {
            Array.Copy(data, 0, wdata, HEADER_SIZE + 2, ldata);
        }

        // The frame is encrypted and sent only while the socket reports Connected; otherwise it is
        // dropped without any error. Each send also restarts the heartbeat timer.
        if (sock != null && sock.Connected) {
            _time_heartbeat = 0;
            byte[] tgt;
            MPNetwork.Encrypt(wdata, wdata.Length, out tgt);
            sock.BeginSend(tgt, 0, tgt.Length, SocketFlags.None, new AsyncCallback(SendComplete), type);
        }
    }

    private void ReceiveComplete(IAsyncResult ar) {
        try {
            // 닫힌 이전 소켓의 늦은 콜백은 새 소켓을 건드리지 않는다 (catch 도)
            if (sock == null || ar.AsyncState != sock) {
                return;
            }
            // EndReceive finishes the read that BeginReceive started at offset rbuffer_cnt, so the
            // new bytes are already in place behind the earlier ones.
            int rsize = sock.EndReceive(ar);
            // Zero bytes: the server closed the connection.
            if (rsize == 0) {
                Shutdown("--- [Net Closed] by the server ---");
                return;
            }
            rbuffer_cnt += rsize;
            // Several complete frames can arrive in one read, so frames are taken off the front
            // until the rest is only a partial frame.
            while (is_Read()) {
                ReceiveProcess(rsize);
            }
            // The next read fills only the unused tail of rbuffer, keeping any partial frame at
            // the front.
            sock.BeginReceive(rbuffer, rbuffer_cnt, rbuffer.Length - rbuffer_cnt, SocketFlags.None, new AsyncCallback(ReceiveComplete), sock);
        }
        catch (Exception ex) {
            // Only a failure on the current socket shuts it down, so a late callback from an old
            // socket does not close a newer one.
            if (ar.AsyncState == sock) Shutdown("[ERROR] ReceiveComplete = " + ex.Message);
        }
    }

    /// <summary>
    /// Decrypts one frame from the start of rbuffer and appends it to rcv_list. parsed is the
    /// number of raw bytes it used. With rbuffer_cnt 30 and parsed 18, bytes 18..29 move to 0..11,
    /// rbuffer_cnt becomes 12, and the Array.Clear call zeroes 18 bytes from index 12.
    /// </summary>
    private void ReceiveProcess(int rsize) {
        byte[] data;
        int parsed;

        int rtn = MPNetwork.Decrypt(rbuffer, rbuffer_cnt, out data, out parsed);
        // A nonzero result throws away all buffered bytes, partial frames included, and reception
        // starts again with an empty buffer.
        if (rtn != 0) {
            Debug.Log("MPNETWORK ERR  rtn = " + rtn + "," + rsize + "," + rbuffer_cnt + "," + rbuffer.Length);
            Array.Clear(rbuffer, 0, rbuffer.Length);
            rbuffer_cnt = 0;
            return;
        }
        rcv_list.Add(data);
        Array.Copy(rbuffer, parsed, rbuffer, 0, rbuffer_cnt - parsed);
        rbuffer_cnt = rbuffer_cnt - parsed;
        // Zeroes the bytes past the new end so stale data is not read as part of the next length
        // check.
        Array.Clear(rbuffer, rbuffer_cnt, parsed);
        _dbg_read_count++;
        _dgb_cnt_receive += parsed;
    }

    //====================================================================

}
