/*
 * Keeps one TCP connection to a chat server and exchanges newline-terminated text records of the
 * form type|sender|msg. Connect opens the socket and starts an asynchronous receive loop:
 * ReceiveComplete adds each read to rbuffer, and ReceiveProcess cuts out the complete lines and
 * queues them in rcv_list. The main thread takes them out one at a time through get_ReceiveData.
 * Outgoing records go through write_Chat as asynchronous sends. Shutdown closes the socket and
 * sets it to null, and the callbacks return early once it is null; Shutdown runs from OnDestroy,
 * when the server closes and on receive errors.
 */
using UnityEngine;
using System;
using System.Text;
using System.Net.Sockets;
using System.Collections;

public class NetChat : MonoBehaviour
{
    /// <summary>
    /// The mode code is the first field of every record; the three setting senders use the codes
    /// "M", "N" and "O" directly.
    /// </summary>
    public const string MODE_LOGIN  = "L";
	public const string MODE_NORMAL = "B";
	public const string MODE_GUILD  = "G";
	public const string MODE_WHISPER= "W";
	public const string MODE_REPLY  = "X";
	public const string MODE_CLAN_ONE = "Q";
	public const string MODE_CLAN_ALL = "R";
	public const string MODE_NOTICE = "Z";
	public const string MODE_CONNECT= "C";
	/// <summary>
	/// Received lines are split into at most three parts, so the message may contain '|' but a '|'
	/// inside the sender would shift the fields.
	/// </summary>
	public const char DELIMITER = '|';
	
	public Room_Chatting chat;
    private Socket sock = null;
    private static Encoding enc 	= Encoding.GetEncoding(65001);
    public static string IP_LOGIN	= Constant.IP_SERVER;
	public static int PORT_LOGIN	= 20046;
    public bool is_connect	= false;
    public int rbuffer_cnt	= 0;
    /// <summary>
    /// rbuffer holds received bytes not yet parsed, and rbuffer_cnt counts the valid bytes from
    /// index 0.
    /// </summary>
    public byte[] rbuffer	= null;
    public ArrayList rcv_list	= null;
//=============================================================================================================
    void Awake()
    {
        rbuffer = new byte[2000];
        // Filled on the thread-pool callback and read on the main thread, so each call is locked.
        rcv_list= ArrayList.Synchronized(new ArrayList());
        rbuffer_cnt = 0;
    }
    void Update()
    {
        // Refreshed every frame, so the field lags the socket by at most one frame.
        is_connect = isConnect() > 0 ? true:false;
    }
    void OnDestroy()
	{
		Shutdown("--- Chat Server Closed ---");
	}
//=============================================================================================================
	public void send_Chat(string type, string sender, string msg){
		// Example: type "B", sender "a" and msg "hi there" give "B|a|hi there\n".
		string data = type + DELIMITER + sender + DELIMITER + msg + "\n";
		// The array is sized to the encoded byte count of the whole record.
		byte[] encodingData = new byte[enc.GetByteCount(data)];
		Net.writeStringU(encodingData, 0, data);
		write_Chat(encodingData);
	}
	public void send_ConnectInfo(string target){
		string type = MODE_CONNECT;
		string sender = UserData.instance.my_data.codename;
		
		send_Chat(type, sender, target);
	}
	public void send_SettingName(){
		string type = "M";
		string target = UserData.instance.my_data.codename;
		// A single space fills the third field, so the record still has three fields.
		string send_msg = type + DELIMITER + target + DELIMITER + " " + "\n";
		
		byte[] encodingData = new byte[enc.GetByteCount(send_msg)];
		Net.writeStringU(encodingData, 0, send_msg);
		write_Chat(encodingData);		
	}	
	public void send_SettingClan(){
		string type = "N";
		string target = UserData.instance.my_data.guild_name;
		string send_msg = type + DELIMITER + target + DELIMITER + " " + "\n";
		
		byte[] encodingData = new byte[enc.GetByteCount(send_msg)];
		Net.writeStringU(encodingData, 0, send_msg);
		write_Chat(encodingData);		
	}	
	public void send_SettingRoom(){
		string type = "O";
		// Example: channel "ch1" and room ID 7 give the target "ch1_7".
		string target = UserData.instance.channel.ch_name + "_" + UserData.instance.room_data.ID;
		string send_msg = type + DELIMITER + target + DELIMITER + " " + "\n";
		
		byte[] encodingData = new byte[enc.GetByteCount(send_msg)];
		Net.writeStringU(encodingData, 0, send_msg);
		write_Chat(encodingData);		
	}	
//=============================================================================================================
    public bool Connect()
    {
		string ip = IP_LOGIN;
		int port  = PORT_LOGIN;
        // An open connection is reused and no second socket is made.
        if (isConnect() == 1) {
			return true;
		}

		try {
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            if (sock == null) {
				return false;
			}
			// This call blocks until the connection succeeds or throws; a failure is logged and
			// Connect returns false.
			sock.Connect(ip, port);
            // Receiving runs on a thread-pool callback, not the Unity main thread; rcv_list is
            // filled from there. A line left unfinished by an earlier connection is dropped.
            rbuffer_cnt = 0;
            sock.BeginReceive(rbuffer, 0, rbuffer.Length, 0, new AsyncCallback(ReceiveComplete), null);
			return true;
		} catch (Exception e) {
			Debug.Log("Socket Connect Fail !!!!" + e.Message);
        }
		return false;
    }
    
    public int isConnect(){ 
		if (sock == null) {
			return 0;
		}
        if (sock.Connected == false) {
			return 0;
		}
        return 1;
	}	
    /// <summary>
    /// When there is no connected socket, the data is dropped without an error.
    /// </summary>
    public void write_Chat(byte[] data)
    {
        if (sock != null && sock.Connected == true)
        {
            // Returns at once; SendComplete only ends the send and logs an exception.
            sock.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(SendComplete), 0);
        }
    }
    void SendComplete(IAsyncResult ar)
    {
        int sent;
        Int32 id;
        try {
            if (sock == null) {
				return;
			}
			
            sent = sock.EndSend(ar);
            id = Convert.ToInt32(ar.AsyncState);
        }
		catch (Exception ex) {
			Debug.Log("ERR = " + ex.Message);
		}
    }
    /// <summary>
    /// Returns the oldest queued record as [type, sender, msg], or null when the queue is empty.
    /// </summary>
    public string[] get_ReceiveData()
    {
        if (rcv_list.Count > 0) {
			string[] msg_item = (string[])rcv_list[0];
			rcv_list.RemoveAt(0);
			return msg_item;
		}
		return null;
    }
    void ReceiveComplete(IAsyncResult ar)
    {
		try {
            if (sock == null) {
				return;
			}
			
			// EndReceive returns 0 when the server closes the connection.
			int received = sock.EndReceive(ar);
			if (received == 0) {
				Shutdown("--- Chat Server Closed ---");
				return;
			}
			// Example: 5 leftover bytes plus a read of 10 give rbuffer_cnt 15.
			rbuffer_cnt += received;
			if (rbuffer_cnt > 0) {
				ReceiveProcess();
			}
			// A line split across two reads is kept at the front, and the next read goes after it.
			sock.BeginReceive(rbuffer, rbuffer_cnt, rbuffer.Length - rbuffer_cnt, SocketFlags.None, new AsyncCallback(ReceiveComplete), null);
		}
		catch (Exception ex) {
			Shutdown("[ERROR] ReceiveComplete = " + ex.Message);
		}
    }
	/// <summary>
	/// Example: "B|a|hi\nG|b|y" is 12 bytes. The last '\n' is at 6, so end is 7. "B|a|hi" is
	/// queued, and the 5 bytes of "G|b|y" move to index 0 with rbuffer_cnt 5. With no '\n', end is
	/// 0, the decoded text is empty, nothing is queued and the bytes stay.
	/// </summary>
	void ReceiveProcess () {
		// Decodes the complete lines, up to the last '\n'; trimming '\0' and '\n' drops the
		// empty ends.
		int end = Array.LastIndexOf(rbuffer, (byte)'\n', rbuffer_cnt - 1) + 1;
		string msgString = enc.GetString(rbuffer, 0, end).Trim(new char[]{'\0', '\n'});
		string[] base_result = msgString.Split('\n');
		
		for (int i=0; i<base_result.Length; i++) {
			// "B|a" is skipped for having two fields, while "B|a|x|y" keeps "x|y" as its message.
			string[] sp_str = base_result[i].Split(new char[]{DELIMITER}, 3);
			if (sp_str.Length != 3) {
				continue;
			}
			rcv_list.Add(sp_str);
		}
		// The unfinished last line moves to the front and the rest is cleared, so no byte is
		// decoded twice.
		Array.Copy(rbuffer, end, rbuffer, 0, rbuffer_cnt - end);
		rbuffer_cnt -= end;
		Array.Clear(rbuffer, rbuffer_cnt, rbuffer.Length - rbuffer_cnt);
	}
    /// <summary>
    /// When sock becomes null, isConnect reports 0 and later callbacks return without work.
    /// </summary>
    public void Shutdown(string msg) {
        try {
			if (sock == null) {
				return;
			}
			
			sock.Shutdown(SocketShutdown.Both);
			sock.Disconnect(false);
            sock.Close();
            sock = null;
        }
		catch (Exception ex) {
			Debug.Log("Shutdown = " + ex.Message);
		}
    }
	/// <summary>
	/// Returns the same Encoding instance that sending and receiving use.
	/// </summary>
	public static Encoding get_Encoding() {
		return enc;
	}
}
