/*
 * Runs the lobby side of the game. On Start it spawns the platform plugin objects, shows the login
 * screen and switches the lobby hierarchy on and the play hierarchy off. Each frame it drains
 * packets from UserData.instance.net and routes each one by its flag to whichever panel instance
 * currently exists or is active. It then checks for a lost connection and resolves the Escape key
 * against shared static state: a stack of popup exit delegates in ExitPopupView and a single
 * fallback in ExitView. Helpers below keep UserData's own player and clan records in step with
 * incoming packets and answer item-ownership queries.
 */
using UnityEngine;
using System.Collections.Generic;
public class UI_Main : MonoBehaviour {
	public UI_Main main;
	/// <summary>
	/// Finds the instance lazily with FindObjectOfType only when the cached value is null, and
	/// returns null if no UI_Main is in the scene. A destroyed Unity object compares equal to null,
	/// so the lookup runs again after the cached object is destroyed.
	/// </summary>
	public static UI_Main instance 
	{
		get
		{
			if(s_Instance == null)
				s_Instance = FindObjectOfType(typeof(UI_Main)) as UI_Main;
			return s_Instance;
		}
	}
	private static UI_Main s_Instance = null;

	public Main main_play;
	public Transform player_prefab;

	public Camera camera_lobby;
	
	void Start()
	{
		// The GCM plugin object is created only while push registration is not yet done. Each
		// Instantiate adds a "(Clone)" suffix to the name, so each copy is renamed to a fixed
		// name.
		if(!UI_Login.is_PushRegist())
		{
			GameObject temp_gcm = (GameObject)GameObject.Instantiate(Resources.Load("Lib/SolvilorGCM"));
			temp_gcm.name = "SolvilorGCM";
		}
		
		GameObject temp_fb = (GameObject)GameObject.Instantiate(Resources.Load("Lib/FacebookControl"));
		temp_fb.name = "FacebookControl";
		GameObject temp_store = (GameObject)GameObject.Instantiate(Resources.Load("Lib/StoreKitGoogle"));
		temp_store.name = "StoreKitGoogle";
		GameObject temp_kakao = (GameObject)GameObject.Instantiate(Resources.Load("Lib/SolvilorKakaoAndroid"));
		temp_kakao.name = "AndroidKakao";
		
		// Login is shown before set_On, which activates this hierarchy and deactivates Main's, so
		// the lobby rather than play scene is live.
		UI_Login.view(true);
		set_On();

        Sensor.Activate(Sensor.Type.Gyroscope);

		Popup_Cash.init_Charge();


	}
	void OnEnable()
	{
		// Runs every time this object becomes enabled, so assets left unreferenced by the
		// previously active hierarchy can be released.
		Resources.UnloadUnusedAssets();
	}
	public void set_On()
	{
		gameObject.SetActiveRecursively(true);
		Main.instance.gameObject.SetActiveRecursively(false);
  
    }
	/// <summary>
	/// Clears the Escape fallback and replaces the popup stack with a new empty list, discarding
	/// every registered exit handler.
	/// </summary>
	public static void initDelegate()
	{
		ExitView = null;
		ExitPopupView = null;
		ExitPopupView = new List<delegateExitView>();
	}
	/// <summary>
	/// Replaces the single fallback Escape handler; passing null clears it.
	/// </summary>
	public static void setExit(delegateExitView exit)
	{
		Debug.Log("=========Exit: " + exit);
		ExitView = exit;
	}
	public static delegateExitView ExitView = null;
	public static List<delegateExitView> ExitPopupView = new List<delegateExitView>();
	/// <summary>
	/// A non-null handler is pushed onto the popup stack. A null argument pops the top entry
	/// without invoking it, and does nothing on an empty stack. List.Remove deletes the first equal
	/// entry, so a delegate pushed twice loses its earlier copy.
	/// </summary>
	public static void setExitPopUp(delegateExitView exit)
	{
		delegateExitView ext = exit;
		if(ext == null)
		{
			if(ExitPopupView.Count > 0)
			{
				ext = ExitPopupView[ExitPopupView.Count-1];
				if(ext != null)
				{
					ExitPopupView.Remove(ext);
				}
			}
		}
		else
		{
			Debug.Log("=========ExitPoUp: " + ext);
			ExitPopupView.Add(ext);
		}
	}
	// Update is called once per frame
	void Update () 
	{
		//=======================================
		//Receive
		//=======================================
		Net net = UserData.instance.net;
		// Keeps reading while get_ReceiveFlag reports a nonzero flag, dispatching each flag and
		// payload pair, so every packet available this frame is handled before the disconnect
		// check.
		while(net.get_ReceiveFlag() != 0)
		{
			int flag = net.get_ReceiveFlag();
			byte[] data = net.get_ReceiveData();
           
			set_Packet(flag, data);
		}
		
		set_CheckDisconnect();
        
		// Escape is resolved in priority order: an open UI_Popup or Popup_Cash swallows it, then
		// the top popup handler, then open chat, then ExitView, and last the quit dialog.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(UI_Popup.instance != null || Popup_Cash.instance != null)
			{
			}
			else if(ExitPopupView.Count > 0)
			{
				// The top handler is invoked first and removed afterwards, so a handler that
				// pushes a new entry while running does not lose it.
				delegateExitView ext = ExitPopupView[ExitPopupView.Count-1];
				if(ext != null)
				{
					ext();
					ExitPopupView.Remove(ext);
				}
			}
			else if(Room_Chatting.instance != null && Room_Chatting.instance.is_active)
			{
				Room_Chatting.instance.btn_Deactive();
			}
			else if(ExitView != null)
			{
				ExitView();
			}
			else
			{
				// Opens the quit dialog only if it is not already showing, so repeated Escape
				// presses do not stack it.
				if(UI_Quit.instance == null) UI_Quit.view(true);
			}
		}
	}
	public void set_CheckDisconnect()
	{
		// No check is made while the channel panel is missing or active.
		if(UI_Channel.instance == null)
			return;

		if(UI_Channel.instance != null && UI_Channel.instance.isActive())
			return;
		Net net = UserData.instance.net;
		// The popup.instance test keeps this per-frame check from reopening the disconnect popup
		// while any popup is showing.
		if(net.isConnect() == 0 && UI_Popup.instance == null)
		{
			UI_Popup.view(UI_Popup.POPUP_DISCONNECT, "--INFO--", Language.getStr( "network error" ));
		}
	}
	
	public void set_Packet(int flag, byte[] data)
	{
		// Most cases forward the packet only to panels that currently exist or are active, so a
		// packet for a closed panel is dropped. Chained else-if cases pick the first matching
		// panel.
		switch(flag)
		{
			case 0x91:
			{
                Debug.Log("ROOM Change EX Success !!!" + data.Length);
				break;
			}
			case 0x01:
			case 0x02:
			case 0x03:
			case 0x04:
			case 0x05:
			case 0x06:
			case 0x10:
            {
				if(UI_Login.instance != null)
				{
					UI_Login.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xD0:
			case 0xE1:
			case 0xE2:
			case 0x09:
			case 0x11:
            {
				if(UI_Channel.instance != null)
				{
					UI_Channel.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0x90:
			case 0x95:
			case 0x20:
			case 0x24:
			case 0x31:
			{
				if(UI_Lobby.instance.isActive())
				{
					UI_Lobby.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0x34:
			{
				if(is_Invite())
				{
					// Invite payload: a 20-byte nickname at offset 0 followed by an int room id at
					// offset 20. The alarm appears only when is_Invite allows it.
					string invite_nick = Net.readString(data, 0, 20);
					int rid = Net.readInt(data, 20);
					UI_Alarm.view(true, rid, string.Format( Language.getStr("invite request"), invite_nick));
				}
				break;
            }
			case 0x23:
			{
				// Room join: the room id at offset 0 initialises the room, then every lobby-side
				// panel is closed and the room view opened.
				int rid = Net.readInt(data, 0);
				UI_Lobby.instance.set_RoomInit(rid);
                Debug.Log("0x23 [ Room Join ]");
				Room_Chatting.instance.script_chat.send_SettingRoom();
				UI_Lobby.view(false);
				UI_Inventory.view(false, false);
				UI_Shop.view(false, false, 0);
				UI_Room.view(true, true);
				Room_Chatting.clear();
				UI_Cash.view(false, false, 0);
				Info_Idcard.view(null);
				Info_Rank.view(false);
				Info_Friend.view(false, 0);
				Info_Guild.view(false);
				Info_Guild_None.view(false);
				Info_Letter.view(false);
				break;
            }
			case 0xA0:
			{
				// Unlike the else-if cases, 0xA0 reaches every one of these three panels that is
				// present.
				if(Info_Rank.instance != null)
				{
					Info_Rank.instance.set_Receive(flag, data);
				}
				if(Info_Letter.instance != null)
				{
					Info_Letter.instance.set_Receive(flag, data);
				}
				if(UI_Room.instance.gameObject.active)
				{
					UI_Room.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xA1:
			case 0xA2:
			case 0xA3:
			case 0xA4:
			{
				if(Info_Letter.instance != null)
				{
					Info_Letter.instance.set_Receive(flag, data);
				}
				else if(UI_Lobby.instance != null)
				{
					UI_Lobby.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xB0:
			{
				if(Info_Guild_None.instance != null)
				{
					Info_Guild_None.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xB4:
			case 0xB5:
			case 0xB6:
			case 0xB7:
			case 0xB8:
			case 0xB9:
			case 0xC0:
			case 0xC1:
			{
				if(Info_Guild.instance != null)
				{
					Info_Guild.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xB1:
			{
				// The clan record is updated first, then the packet goes to the first of the three
				// panels present.
				set_Rcv_MyInfoClan(data);
				if(Info_Guild.instance != null)
				{
					Info_Guild.instance.set_Receive(flag, data);
				}
				else if(Info_Rank.instance != null)
				{
					Info_Rank.instance.set_Receive(flag, data);
				}
				else if(Info_Guild_None.instance != null)
				{
					Info_Guild_None.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xD1:
			case 0xD2:
			case 0xD5:
			{
				if(Info_Guild.instance != null)
				{
					Info_Guild.instance.set_Receive(flag, data);
				}
				if(Info_Rank.instance != null)
				{
					Info_Rank.instance.set_Receive(flag, data);
				}
				break;
            }
			
			case 0x99:
			{
				if(Info_Shop_Codename.instance != null)
				{
                    Info_Shop_Codename.instance.set_Receive(flag, data);
                }
				break;
            }
			case 0x98:
			{
				if(Info_Shop_Init.instance != null)
				{
					Info_Shop_Init.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0x97:
			{
				if(Info_Shop_ItemBuy.instance != null)
				{
					Info_Shop_ItemBuy.instance.set_Receive(flag, data);
				}

                break;
            }
			case 0xE3:
			{
				// The price entry is found from the int at offset 0. Integer division picks game
				// ids 90000 to 99999; for example 91234 / 10000 = 9.
				ST_PRICE tem = Constant.get_DataPrice(Net.readInt(data, 0));
				if(UI_Item.instance != null)
				{
					UI_Item.instance.set_Receive(flag, data);
				}
				else if(UI_Item_CashWeapon.instance != null)
				{
					UI_Item_CashWeapon.instance.set_Receive(flag, data);
				}
				else if(UI_Item_Cash.instance != null)
				{
					UI_Item_Cash.instance.set_Receive(flag, data);
				}
				else if(Info_Shop_Skill.instance != null)
				{
					Info_Shop_Skill.instance.set_Receive(flag, data);
				}
				else
				{
					// With no item panel open, the purchase is finished here: the loading bar is
					// hidden and, for those ids, a success popup is shown, the stored BUYITEM keys
					// are cleared and fresh user info is requested.
					LoadingBar.view(false);
					if(tem.game_id/10000 == 9)		
					{
						UI_Popup.view(0, "Success", Language.getStr("BUY_CASH"));
						PlayerPrefs.SetInt("BUYITEM", 0);
						PlayerPrefs.SetString("BUYITEM_BILL", null);
						UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
					}
				}
				
				// Runs whichever panel handled the packet, so the pending bill check for those ids
				// is always cleared.
				if(tem.game_id/10000 == 9)		
				{
					Popup_Cash.delete_BillCheck(0, string.Empty);
				}
                break;
            }
			case 0xE4:
            {
				if(Info_Shop_Bomb.instance != null)
				{
					Info_Shop_Bomb.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xE5:
			{
				// Shows the reward message using the key, with the inline text as fallback, then
				// requests fresh user info.
				MessageError.view(true, Constant.TXT("TXT_MSG_TUTOR_SP_REWARD", "튜토리얼 완료 보상으로 SP가 지급 되었습니다."));
				UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
				break;
            }
			case 0xE6:
			{
				MessageError.view(true, Constant.TXT("TXT_MSG_LVUP_REWARD", "레벨업 축하 보상이 지급 되었습니다."));
				UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
				break;
            }
			
			case 0x32:
			{
				UI_Room.instance.set_Receive(flag, data);
				break;
            }
			
			case 0xDA:
			case 0xDB:
			case 0xDC:
			case 0xDD:
			{
				if(UI_Friend.instance != null)
				{
					UI_Friend.instance.set_Receive(flag, data);
				}
				else if (Info_Friend.instance != null)
				{
					Info_Friend.instance.set_Receive(flag, data);
				}
				else if(Info_Rank.instance != null)
				{
					Info_Rank.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xDE:
            {
				if(Info_Friend.instance != null)
				{
					Info_Friend.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0x62:
            {
				if(Info_Friend.instance != null)
				{
					Info_Friend.instance.set_Receive(flag, data);
				}
				else if(UI_Friend.instance != null)
				{
					UI_Friend.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0x65:
            {
				MessageError.view(true,	Language.getStr( "friend add"));
				if(Info_Friend.instance != null)
				{
					Info_Friend.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0x92:
            {
				// Goes to the lobby if active, otherwise to the room if that is active.
				if(UI_Lobby.instance.isActive())
				{
					UI_Lobby.instance.set_Receive(flag, data);
				}
				else if(UI_Room.instance.isActive())
				{
					UI_Room.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0xE0:
			{
				// Own-player data is refreshed first; set_Rcv_Myinfo ignores packets for other
				// users. The packet then goes to the first matching panel.
				set_Rcv_Myinfo(data);
				int uid = Net.readInt(data, 0);
				if(UI_Channel.instance != null && UI_Channel.instance.isActive())
				{
					UI_Channel.instance.set_Receive(flag, data);
				}
				else if(Info_Rank.instance != null)
				{
					Info_Rank.instance.set_Receive(flag, data);
				}
				else if(Info_Friend.instance != null)
				{
					Info_Friend.instance.set_Receive(flag, data);
				}
				else if(Info_Guild_List.instance != null)
				{
					Info_Guild_List.instance.set_Receive(flag, data);
				}
				else if(UI_Room.instance != null && UI_Room.instance.isActive())
				{
					UI_Room.instance.set_Receive(flag, data);
				}
				break;
            }
			case 0x94:
			{
				Debug.Log("user info change success !!");
				break;
            }
			case 0xFE:
            {
				// The network is shut down before the quit popup appears.
				UserData.instance.net.Shutdown("!!!!!!!!!");
				UI_Popup.view(UI_Popup.POPUP_QUIT, "--INFO--", Constant.TXT("MSG_EXIT_APP", "게임을 종료합니다"));
				break;
            }
			case 0xFF:
			{
				LoadingBar.view(false);
				
				// Error payload: a short code at offset 0, then message text from offset 2 to the
				// end. A mapped message from get_ErrorMsg replaces the raw text when one exists.
				int code = Net.readShort(data, 0);
				string msg = Net.readString(data, 2, data.Length-2);
				
				if(Net.get_ErrorMsg(msg) != null)								
				{
					msg = Net.get_ErrorMsg(msg);
				}
				
				int type = 0;
				// Codes 1 to 4 set popup type 1, for example code 3 gives type 1; every other code
				// keeps type 0. Codes 17 and 208 also reset the channel depth, and 227 clears the
				// bill check with the code and message.
				switch(code)
				{
					case 1:			type = 1			;		break;
					case 2:			type = 1			;		break;
					case 3:			type = 1			;		break;
					case 4:			type = 1			;		break;
					case 17:
					case 208:
					{
						if(UI_Channel.instance != null)
							UI_Channel.instance.SET_DEPTH(0);
						break;
					}
					case 227:
					{
						Popup_Cash.delete_BillCheck(code, msg);
						break;
					}
				}
				UnityEngine.Debug.Log("-- INFO -- " + msg);
				UI_Popup.view(type, "--INFO--" + code, msg);
				break;
            }
			default:
			{
				// Flag 0 is skipped silently; other unknown flags are only logged.
				if(flag != 0x00)
					Debug.Log("[PACKET] Not Used UI_Main set_Packet = " + flag);
				break;
            }
		}
	}
	/// <summary>
	/// Applies only when the uid at offset 0 is the local player's id. After the update, a guild id
	/// of 0 clears my_clan, while a different nonzero id requests that clan's details. Chat is told
	/// about name or clan changes.
	/// </summary>
	public void set_Rcv_Myinfo(byte[] data)
	{
		int uid = Net.readInt(data, 0);
		if(uid == UserData.instance.my_data.id)
		{
			Net net = UserData.instance.net;
			ST_PLAYER my = UserData.instance.my_data;
			ST_GUILD clan = UserData.instance.my_clan;

			my.set_UserInfo(data);
			if(my.guild_id != clan.id)
			{
				if(my.guild_id == 0)
				{
					clan.set_ClanInfo(null);
				}
				else
				{
					net.send_Clan_Detail(my.guild_id);
				}
			}
			if(my.is_NameChange() && Room_Chatting.instance != null)
			{
				Room_Chatting.instance.script_chat.send_SettingName();
			}
			if(my.is_ClanChange() && Room_Chatting.instance != null)
			{
				if(my.guild_id != 0)
				{
					net.send_Clan_Detail(my.guild_id);
				}
				Room_Chatting.instance.script_chat.send_SettingClan();
			}
		}
	}
	
	/// <summary>
	/// Clan info is stored only when the clan id at offset 0 equals the player's guild id, so
	/// packets for other clans leave my_clan unchanged.
	/// </summary>
	public void set_Rcv_MyInfoClan(byte[] data)
	{
		ST_PLAYER my = UserData.instance.my_data;
		ST_GUILD clan = UserData.instance.my_clan;
		
		int clan_id = Net.readInt(data, 0);
		if(clan_id == my.guild_id)
		{
			clan.set_ClanInfo(data);
		}
	}
	public bool is_Invite()
	{
		// Invites are suppressed while the room is active, or while inventory or shop is open over
		// the room (panel_pre equal to the room panel).
		if(UI_Room.instance != null && UI_Room.instance.isActive())
			return false;
		
		if(UI_Inventory.instance.isActive() && UI_Inventory.instance.panel_pre == UI_Room.instance.panel )
			return false;
		
		if(UI_Shop.instance.isActive() && UI_Shop.instance.panel_pre == UI_Room.instance.panel )
			return false;
		
		return true;
	}
	/// <summary>
	/// Linear search of wlist then ELIST; returns true on the first match and false when neither
	/// contains id.
	/// </summary>
	public bool is_UseItem(int id)
	{
		ST_PLAYER user = UserData.instance.my_data;
		int[] wlist = user.wlist;
		for(int i=0; i<wlist.Length; i++)
		{
			if(wlist[i] == id)  		return true;
		}
		int[] elist = user.ELIST;
		for(int i=0; i<elist.Length; i++)
		{
			if(elist[i] == id)   		return true;
		}
		return false;
	}
	/// <summary>
	/// Same search as is_UseItem, over wbuy then ebuy.
	/// </summary>
	public bool is_BuyItem(int id)
	{
		ST_PLAYER user = UserData.instance.my_data;
		int[] wbuy = user.wbuy;
		for(int i=0; i<wbuy.Length; i++)
		{
			if(wbuy[i] == id)			return true;
		}
		int[] ebuy = user.ebuy;
		for(int i=0; i<ebuy.Length; i++)
		{
			if(ebuy[i] == id)			return true;
		}
		return false;
	}




	/// <summary>
	/// Returns a localized error text, or null when the input is acceptable. Length comes from
	/// Net.get_StringLen, not string.Length. For example, with _len 12, a length of 15 gives
	/// LONG_ID and 0 gives NONE_INPUT.
	/// </summary>
	public string get_ErrType(string str, int _len)
	{
		int _str_len = Net.get_StringLen(str);
		if(_str_len > _len)				return Language.getStr("LONG_ID");
		if(_str_len == 0)				return Language.getStr("NONE_INPUT");
		return null;
	}
	

	/// <summary>
	/// Button callback: "yes" swaps the item panel for the cash item panel; any other name only
	/// plays the no sound. The popup closes either way.
	/// </summary>
	public void popup_CashWindow(IUIObject obj)
	{
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;
		if(btn.name == "yes")
		{
			UI_Item.view(false, false, 0);
			UI_Item_Cash.view(true);
			instance.snd_yes.Play();
		}
		else
		{
			instance.snd_no.Play();
		}
		UI_Popup.view(false);
	}
    /// <summary>
    /// Button sounds. popup_CashWindow plays snd_yes and snd_no through the static instance rather
    /// than this object.
    /// </summary>
    public AudioSource snd_check;
    public AudioSource snd_equip;
    public AudioSource snd_yes;
    public AudioSource snd_no;
    public AudioSource snd_bu;
    public AudioSource snd_typing;
    public AudioSource snd_typing_err;
}
