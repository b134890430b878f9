/*
 * Runs the in-game chat overlay, kept as a single static instance. The static view(true) loads the
 * chat prefab on first use, and Start then connects the NetChat script and sends the login and
 * setting messages. Each frame, Update takes at most one received message and routes it by sender
 * and type to the list, a notice, the friend or guild status panels, or a user-info refresh. It
 * also collapses the big panel when the displayed screen changes. The mode field selects the
 * button animation, the send channel and whether tapping the list prefills a whisper target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Room_Chatting : MonoBehaviour {
	
	public UIPanel panel;
	public UIPanel panel_small;
	public UIPanel panel_big;
	public UIButton btn_back;
	public UIScrollList list;
	public GameObject item;
	public NetChat script_chat;
	public UITextField input_text;
	public PackedSprite img_btn;
	
	/// <summary>
	/// Set only to "B", "G" or "W" by btn_Normal, btn_Guild and btn_Whisper; with any other value
	/// Update plays no animation and drops ordinary messages.
	/// </summary>
	public string mode = "B";
	public bool is_active = false;
	
	/// <summary>
	/// The UserData.panel_display seen last; Update compares against it to detect a screen change.
	/// </summary>
	private UIPanel temp_panel;
	
	public static Room_Chatting instance = null;

    /// <summary>
    /// view(true) creates the instance from the "panel/chat_room" prefab if none exists, then
    /// brings in the panel when its object is inactive; view(false) only collapses an expanded chat
    /// and never destroys it.
    /// </summary>
    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("panel/chat_room"));
                instance = obj.transform.Find("script").GetComponent<Room_Chatting>();
                instance.mode = "B";
                // Seeding this with the current display keeps the first Update from collapsing the
                // chat at once.
                instance.temp_panel = UserData.instance.panel_display;
            }

            if (instance.gameObject.active == false)
            {
                instance.panel.BringIn();
            }
        }
        else
        {
            if (instance != null && instance.is_active == true)
            {
                instance.btn_Deactive();
            }
        }
    }
    void OnDestroy()
    {
        script_chat.Shutdown("Chatting Server Closed");
        Debug.Log("Chat closed!!!!!!");
    }
	void Start () 
	{
        NetChat chat = script_chat; ST_PLAYER data = UserData.instance.my_data;
        UserData.instance.room_data.init();
        // The login and setting messages, the list delegate and the collider changes all happen
        // only when Connect succeeds.
        if (chat.Connect())
        {
            chat.send_Chat("L", data.codename, data.guild_name);
            chat.send_SettingClan();
            chat.send_SettingRoom();

            list.SetValueChangedDelegate(btn_SelectList);
            if (btn_back.GetComponent<BoxCollider>() != null)
            {
                btn_back.GetComponent<BoxCollider>().enabled = false;
            }
            if (list.GetComponent<BoxCollider>() != null)
            {
                list.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }
    /// <summary>
    /// Clearing the static reference makes the next view(true) load a fresh prefab; nothing happens
    /// if instance is already null.
    /// </summary>
    public void setDestroy()
    {
        if (instance != null)
        {
            Destroy(this.panel.gameObject);
            instance = null;
        }
    }

    void Update()
    {
        UI_Main main = UI_Main.instance;
        if (main == null)
        {
            return;
        }

        if (temp_panel != UserData.instance.panel_display)
        {
            temp_panel = UserData.instance.panel_display;
            view(false);
        }

        switch (mode)
        {
            case "B":
                img_btn.PlayAnim(0);
                break;

            case "G":
                img_btn.PlayAnim(1);
                break;

            case "W":
                img_btn.PlayAnim(2);
                break;
        }

        NetChat chat = script_chat;
        // One message per frame, so a backlog drains over several frames; index 0 is the type, 1
        // the sender and 2 the text, as add_Message stores them.
        if (chat.rcv_list.Count > 0)
        {
            string[] data = chat.get_ReceiveData();

            // These two sender names are handled before any type or mode check.
            if (data[1] == "chat_admin")
            {
                add_Message(data);
                return;
            }
            else if (data[1] == "공지운영자2")
            {
                Notice.view(true, data[2], 20.0f);
                return;
            }

            // "Q" refreshes user info only when the sender is this player, "R" always refreshes,
            // "C" is a status update, and anything else is listed; in mode "B" it also appears as
            // room head chat.
            if (data[0] == "Q")
            {
                add_Message(data);
                if (data[1] == UserData.instance.my_data.codename)
                {
                    UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
                }
            }
            else if (data[0] == "R")
            {
                add_Message(data);
                UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
            }
            else if (data[0] == "C")
            {
                set_Status(data);
            }
            else
            {
                if (mode == "B")
                {
                    add_Message(data);
                    if (UI_Room.instance != null)
                    {
                        UI_Room.instance.set_HeadChat(data[1], data[2]);
                    }
                }
                else if (mode == "G")
                {
                    add_Message(data);
                }
                else if (mode == "W")
                {
                    add_Message(data);
                }
            }
        }
    }
    /// <summary>
    /// Throttle: refresh drops on every call and a send happens once it is already below zero;
    /// starting from 200, the sends come 202 calls apart.
    /// </summary>
    public void send_PlayerPosition(ST_PLAYER st)
    {
        if (st.id == 0 || st.codename == string.Empty)
        {
            return;
        }
        if (st.refresh-- < 0)
        {
            script_chat.send_ConnectInfo(st.codename);
            st.refresh = 200;
        }
    }
    /// <summary>
    /// msg[2] is split on '_': "LOGOUT_x" gives status 0; this channel with room "0" gives the
    /// lobby and status 2, and with "5" gives room 5 and status 3; another channel gives status 1.
    /// Only the first open panel among Info_Friend, UI_Friend and Info_Guild_List receives the
    /// result.
    /// </summary>
    public void set_Status(string[] msg)
    {
        string nick = msg[1];
        string[] data = msg[2].Split('_');

        // Input without an underscore is ignored; parts after the second are unused.
        if (data.Length < 2)
        {
            return;
        }
        
        int status = 0;
        string room_name = "Loading...";
        if (data[0] == "LOGOUT")
        {
            room_name = Constant.TXT("TXT_ROOM_CHAT_00", "로그아웃");
            status = 0;
        }
        else if (data[0] == UserData.instance.channel.ch_name)
        {
            room_name = (data[1].Equals("0") == true) ? Constant.TXT("TXT_ROOM_CHAT_01", "대기실") : string.Format(Constant.TXT("TXT_ROOM_CHAT_03", "{0} 번방"), data[1]);
            status = (data[1] == "0") ? 2 : 3;
        }
        else if (data[0] != UserData.instance.channel.ch_name)
        {
            room_name = (data[1] == "0") ? string.Format(Constant.TXT("TXT_ROOM_CHAT_02", "{0} 대기실"), data[0]) : string.Format(Constant.TXT("TXT_ROOM_CHAT_04", "{0} {1} 번방"), data[0], data[1]);
            status = 1;
        }

        if (Info_Friend.instance != null)
        {
            Info_Friend.instance.set_Receive_ConnectInfo(nick, status, room_name);
        }
        else if (UI_Friend.instance != null)
        {
            UI_Friend.instance.set_Receive_ConnectInfo(nick, status, room_name);
        }
        else if (Info_Guild_List.instance != null)
        {
            Info_Guild_List.instance.set_Receive_ConnectInfo(nick, status, room_name);
        }
    }
    
    public static void clear()
	{
        if (instance == null)
        {
            return;
        }

        instance.list.ClearList(true);
	}
	
	void btn_Input()
	{
		string str = input_text.Text;
		if (str == string.Empty)
		{
			return;
		}

		set_SendMessage(str);
		input_text.Text = string.Empty;
	}
	
	/// <summary>
	/// In whisper mode the text splits at the first space: "bob hello there" sends "hello there" to
	/// "bob", and text with no space sends nothing. Other modes send the mode code with this
	/// player's codename.
	/// </summary>
	public void set_SendMessage(string str)
	{
		ST_PLAYER st = UserData.instance.my_data;
		
		if (mode == "W")
		{
			string[] msg = str.Split(new char[] { ' ' }, 2);
			if (msg == null || msg.Length < 2)
			{
				return;
			}
			
			script_chat.send_Chat("W", msg[0], msg[1]);
		}
		else
		{
			script_chat.send_Chat(mode, st.codename, str);
		}
	}
	
	/// <summary>
	/// Only in whisper mode: copies the tapped message's sender plus a space into the input, so the
	/// next send targets them.
	/// </summary>
	public void btn_SelectList(IUIObject obj)
	{
		UIScrollList scroll = (UIScrollList)obj;
		UIListItem item = (UIListItem)scroll.SelectedItem;

		if (mode != "W")
		{
			return;
		}
		
		ST_CHATITEM st = item.GetComponent<ST_CHATITEM>();
		input_text.Text = st.sender + " ";
	}
	
	/// <summary>
	/// New items go in at index 0 and the list scrolls there; with 31 items, index 30 (the oldest)
	/// is removed, keeping at most 30.
	/// </summary>
	public void add_Message(string[] msg)
	{
		UIListItem item = (UIListItem)list.CreateItem(this.item, 0);
		ST_CHATITEM st = item.GetComponent<ST_CHATITEM>();
		st.type = msg[0];
		st.sender = msg[1];
		st.msg = msg[2];
		
		item.Text = msg[2];
		list.ScrollListTo(0.0f);
		
		if (list.Count > 30)
		{
            list.RemoveItem(30, true);
		}
	}
	
	/// <summary>
	/// Expands to the big panel and enables the colliders that Start disabled; btn_Deactive
	/// reverses each step.
	/// </summary>
	public void btn_Active()
	{
		list.ScrollListTo(0.0f);
		panel_small.Dismiss();
		panel_big.BringIn();
		btn_back.GetComponent<BoxCollider>().enabled = true;
		list.GetComponent<BoxCollider>().enabled = true;
		
		is_active = true;
		input_text.Text = string.Empty;

        Constant.showAd(true, 2);
    }
	
	public void btn_Deactive()
	{
		list.ScrollListTo(0.0f);
		panel_small.BringIn();
		panel_big.Dismiss();
		btn_back.GetComponent<BoxCollider>().enabled = false;
		list.GetComponent<BoxCollider>().enabled = false;
		is_active = false;
		input_text.Text = string.Empty;

        Constant.showAd(false, 2);
    }
	
	/// <summary>
	/// Each mode button returns early if that mode is already set, so no sound plays; Normal and
	/// Guild clear the input, while Whisper keeps it.
	/// </summary>
	public void btn_Normal()
	{
		if (mode == "B")
		{
			return;
		}
		
		mode = "B";
		UI_Main.instance.snd_bu.Play();
		input_text.Text = string.Empty;
	}
	
	public void btn_Guild()
	{
		if (mode == "G")
		{
			return;
		}
		
		mode = "G";
		UI_Main.instance.snd_bu.Play();
		input_text.Text = string.Empty;
	}
	
	public void btn_Whisper()
	{
		if (mode == "W")
		{
			return;
		}
		
		mode = "W";
		UI_Main.instance.snd_bu.Play();
	}
}
