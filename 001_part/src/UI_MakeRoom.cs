/*
 * A lobby dialog that creates a room, quick-makes one, or changes the current room's type, mode,
 * map and privacy. view(true, ...) instantiates the panel, keeps it in the static instance, seeds
 * the fields from the static temp_ values and calls set_Init to sync the radio buttons. Start
 * fills the map list with items named by map id, and btn_List_Map parses those names to route
 * clicks to the per-map handlers. btn_Make copies the choices back into the temp_ statics, sends
 * the matching request and usually closes the panel through view(false, ...). set_Receive can
 * reopen that path by switching to TYPE_MAKE with a server-supplied room id.
 */
using UnityEngine;

public class UI_MakeRoom : MonoBehaviour
{
    /// <summary>
    /// btn_Make switches on these values: quick make only sends a request, while make and change
    /// send the chosen settings and close the panel.
    /// </summary>
    public const int TYPE_QUICK = 0;
    public const int TYPE_MAKE = 1;
    public const int TYPE_CHANGE = 2;

    public UIPanel panel;

    public int make_type;
    /// <summary>
    /// This is passed to both the create and the change requests; set_Receive overwrites it with
    /// the id read from a random-make reply.
    /// </summary>
    public int room_id;
    public int room_type;
    public int room_mode;
    public int room_map;
    public int room_pass;

    /// <summary>
    /// These statics outlive the destroyed panel, so the next view(true, ...) starts from the last
    /// choices. btn_Make writes them before its clan check, so even a rejected attempt is
    /// remembered.
    /// </summary>
    public static int temp_type = Constant.ROOM_TP_SINGLE;
    public static int temp_mode;
    public static int temp_map = Constant.ROOM_MAP_H;
    public static int temp_pass;

    public UIRadioBtn[] btn_types;
    public UIRadioBtn[] btn_modes;
    public UIRadioBtn btn_pass;

    public bool is_clan_channel;

    public UIScrollList list_map;
    public Transform list_item;

    /// <summary>
    /// This holds at most one open dialog: view(true, ...) returns early while it is set. Handlers
    /// return when it is null, so they do nothing after teardown.
    /// </summary>
    public static UI_MakeRoom instance;

    public SpriteText txt_clan;
    public SpriteText txt_practice;
    public SpriteText txt_single;
    public SpriteText txt_team;

    public SpriteText txt_grenade;
    public SpriteText txt_melee;
    public SpriteText txt_normal;
    public SpriteText txt_pistol;
    public SpriteText txt_shotgun;
    public SpriteText txt_sniper;
    public SpriteText txt_private;

    public static void view(bool isflag, int id, int make_type)
    {
        if (isflag)
        {
            if (instance != null) return;

            // The prefab must have a child named "script" carrying this component, or the lookup
            // below returns null.
            GameObject obj = (GameObject) Instantiate(Resources.Load("panel/lobby_makeroom"));
            instance = obj.transform.Find("script").GetComponent<UI_MakeRoom>();

            instance.make_type = make_type;
            instance.room_id = id;

            instance.room_type = temp_type;
            instance.room_mode = temp_mode;
            instance.room_map = temp_map;
            instance.room_pass = temp_pass;
           
            // room_pass is kept as 0 or 1, and only 1 shows the private box checked.
            instance.btn_pass.Value = (temp_pass == 1) ? true : false;

            instance.set_Init();

            // The exit handler is registered so that a global exit closes this dialog through
            // btn_Exit.
            UI_Main.setExit(instance.btn_Exit);
        }
        else
        {           
            if (instance != null)
            {
                instance.panel.Dismiss();  
				// The panel is destroyed right away and instance cleared after it, so late button
				// callbacks hit the null checks.
				DestroyImmediate(instance.panel.gameObject);
                instance = null;
				MessageError.view (false, null);
                // The exit handler is cleared and then handed back to the lobby, which assumes
                // UI_Lobby.instance still exists.
                UI_Main.setExit(null);           
                UI_Main.setExit(UI_Lobby.instance.btn_Exit);
            }
        }        
    }

    public void set_Init()
    {
        for (int i = 0; i < btn_types.Length; i++)
        {
            UIRadioBtn btn = btn_types[i];
            // Type values are one-based against the button array. For example, type 1 selects
            // btn_types[0].
            if (i == (this.room_type - 1)) btn.Value = true;
        }

        for (int i = 0; i < btn_modes.Length; i++)
        {
            UIRadioBtn btn = btn_modes[i];
            // Mode values index the mode buttons directly, so mode 0 selects btn_modes[0].
            if (i == this.room_mode) btn.Value = true;
        }

        // A clan channel is recognised only by its name containing the localized text for
        // TXT_CLAN_FOR_COMPARE.
        is_clan_channel = (UserData.instance.channel.ch_name.Contains(Constant.TXT("TXT_CLAN_FOR_COMPARE","클랜"))) ? true : false;

        if (is_clan_channel)
        {
            // This overrides the type seeded from temp_type. Every type button is disabled, and
            // then index 2 is enabled and selected, so btn_types needs at least three entries.
            room_type = Constant.ROOM_TP_CLAN;
            foreach(UIRadioBtn btn in btn_types){
                btn.controlIsEnabled = false;
            }
			btn_types[2].controlIsEnabled = true;
			btn_types[2].Value = true;
        }
        else
        {
            foreach (UIRadioBtn btn in btn_types)
            {
                btn.controlIsEnabled = true;
            }
        }
    }

    void Start()
    {
        bool isNew = false;

        panel.BringIn();

        // Item order follows SC_OPEN_MAP_LIST.
        for (int i = 0; i < Constant.SC_OPEN_MAP_LIST.Length; ++i)
        {
            UIListItemContainer item = list_map.CreateItem(list_item.gameObject) as UIListItemContainer;

            // The item name must stay the numeric map id, because btn_List_Map recovers the id
            // with int.Parse on this name.
            item.name = Constant.SC_OPEN_MAP_LIST[i] + "";

            Item_Map item_script = item.transform.Find("script").GetComponent<Item_Map>();

            isNew = false;
            // A map is flagged new if its id appears anywhere in SC_NEW_MAP_LIST. Repeated ids in
            // that list do not change the result.
            for (int j = 0; j < Constant.SC_NEW_MAP_LIST.Length; ++j)
            {
                if (Constant.SC_OPEN_MAP_LIST[i] == Constant.SC_NEW_MAP_LIST[j])
                {
                    isNew = true;
                }
            }

            item_script.init(Constant.SC_OPEN_MAP_LIST[i],isNew);
        }

        // The random entry is always appended last and is never flagged new.
        UIListItemContainer item_last = list_map.CreateItem(list_item.gameObject) as UIListItemContainer;

        item_last.name = Constant.SC_OPEN_MAP_LIST_RANDOM + "";

        Item_Map item_script_last = item_last.transform.Find("script").GetComponent<Item_Map>();

        item_script_last.init(Constant.SC_OPEN_MAP_LIST_RANDOM, false);

        // Set callback method for UIScrollList

        list_map.SetValueChangedDelegate(btn_List_Map);
    }

    void Update()
    {
    
    }

    /// <summary>
    /// Only ROOM_RANDOM_MAKE is handled, and the room id is read as an int at offset 0. Ids of zero
    /// or below are ignored. A positive id turns this into a normal make, so btn_Make sends a
    /// create for that id and closes the panel.
    /// </summary>
    public void set_Receive(int flag, byte[] data)
    {
        if (flag == P2PMSG.ROOM_RANDOM_MAKE)
        {
            int room_id = Net.readInt(data, 0);
            if (room_id > 0)
            {
                this.make_type = UI_MakeRoom.TYPE_MAKE;
                this.room_id = room_id;
                btn_Make();
            }
        }
    }

    public void btn_Type_Single()
    {
        // The early return means the click sound plays only when the selection actually changes.
        // The type, mode and map handlers below all follow this pattern.
        if (this.room_type == Constant.ROOM_TP_SINGLE) return;

        this.room_type = Constant.ROOM_TP_SINGLE;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Type_Team()
    {
        if (this.room_type == Constant.ROOM_TP_TEAM) return;

        this.room_type = Constant.ROOM_TP_TEAM;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Type_Clan()
    {
        if (this.room_type == Constant.ROOM_TP_CLAN) return;

        this.room_type = Constant.ROOM_TP_CLAN;

        UI_Main.instance.snd_check.Play();
    }

	public void btn_Type_Practice()
	{
		if (this.room_type == Constant.ROOM_TP_PRACTICE) return;

		this.room_type = Constant.ROOM_TP_PRACTICE;
		
		UI_Main.instance.snd_check.Play();
	}

    public void btn_Pass()
    {
        UI_Main.instance.snd_check.Play();

        // Any non-zero value switches back to 0. The explanatory popup appears only when privacy
        // is being turned on.
        if (room_pass == 0)
        {
            btn_pass.Value = true;
            room_pass = 1;
            UI_Popup.view(0, "--INFO--", Constant.TXT ("TXT_DESC_PRIVATE_SETTING", "비공개 설정을 체크하시면 초대장으로만 입장할 수 있습니다"));
        }
        else
        {
            btn_pass.Value = false;
            room_pass = 0;
        }
    }

    public void btn_Mode_Normal()
    {
        if (this.room_mode == Constant.ROOM_MOD_NORMAL) return;

        this.room_mode = Constant.ROOM_MOD_NORMAL;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Mode_Sniper()
    {
        if (this.room_mode == Constant.ROOM_MOD_SNIPER) return;

        this.room_mode = Constant.ROOM_MOD_SNIPER;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Mode_Shotgun()
    {
        if (this.room_mode == Constant.ROOM_MOD_SHOTGUN) return;

        this.room_mode = Constant.ROOM_MOD_SHOTGUN;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Mode_Pistol()
    {
        if (this.room_mode == Constant.ROOM_MOD_PISTOL) return;

        this.room_mode = Constant.ROOM_MOD_PISTOL;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Mode_Knife()
    {
        if (this.room_mode == Constant.ROOM_MOD_KNIFE) return;
        
        this.room_mode = Constant.ROOM_MOD_KNIFE;
     
        UI_Main.instance.snd_check.Play();
    }

    public void btn_Mode_Grenade()
    {
        if (this.room_mode == Constant.ROOM_MOD_GRENADE) return;

        this.room_mode = Constant.ROOM_MOD_GRENADE;

        UI_Main.instance.snd_check.Play();
    }


    public void btn_Map_Factory2()
    {
        // Each map handler stores its own constant. These do not always match the method name:
        // btn_Map_Silo2 stores ROOM_MAP_CS3 and btn_Map_Train stores ROOM_MAP_CS2. btn_List_Map
        // routes by the same constants.
        if (this.room_map == Constant.ROOM_MAP_F2 ) return;

        this.room_map = Constant.ROOM_MAP_F2;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Factory()
    {
        if (this.room_map == Constant.ROOM_MAP_F) return;

        this.room_map = Constant.ROOM_MAP_F;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Nervegas2()
    {
        if (this.room_map == Constant.ROOM_MAP_N2) return;

        this.room_map = Constant.ROOM_MAP_N2;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Nervegas()
    {
        if (this.room_map == Constant.ROOM_MAP_N) return;

        this.room_map = Constant.ROOM_MAP_N;
        
        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Shanghai2()
    {
        if (this.room_map == Constant.ROOM_MAP_S2) return;

        this.room_map = Constant.ROOM_MAP_S2;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Shanghai()
    {
        if (this.room_map == Constant.ROOM_MAP_S) return;

        this.room_map = Constant.ROOM_MAP_S;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Silo2()
    {
        if (this.room_map == Constant.ROOM_MAP_CS3) return;

        this.room_map = Constant.ROOM_MAP_CS3;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Silo()
    {
        if (this.room_map == Constant.ROOM_MAP_CS) return;

        this.room_map = Constant.ROOM_MAP_CS;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Train()
    {
        if (this.room_map == Constant.ROOM_MAP_CS2) return;

        this.room_map = Constant.ROOM_MAP_CS2;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Tunnel()
    {
        if (this.room_map == Constant.ROOM_MAP_TC1) return;

        this.room_map = Constant.ROOM_MAP_TC1;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Fortress()
    {
        if (this.room_map == Constant.ROOM_MAP_TC2) return;

        this.room_map = Constant.ROOM_MAP_TC2;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Dataroom()
    {
        if (this.room_map == Constant.ROOM_MAP_IT) return;

        this.room_map = Constant.ROOM_MAP_IT;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Bunker()
    {
        if (this.room_map == Constant.ROOM_MAP_BW) return;

        this.room_map = Constant.ROOM_MAP_BW;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Park()
    {
        if (this.room_map == Constant.ROOM_MAP_BA) return;

        this.room_map = Constant.ROOM_MAP_BA;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Harbor()
    {
        if (this.room_map == Constant.ROOM_MAP_H) return;

        this.room_map = Constant.ROOM_MAP_H;

        UI_Main.instance.snd_check.Play();
    }

    public void btn_Map_Random()
    {
		// Nothing happens while room_map already holds a value at or above the random marker.
		// Otherwise a concrete map index is drawn at once, so room_map holds a real map rather
		// than the marker.
		if (this.room_map >= Constant.SC_OPEN_MAP_LIST_RANDOM )
		{
			return;
		}
		
		this.room_map = UI_Room.get_RandomRoom_Index();
		
		UI_Main.instance.snd_check.Play();
    }

    public void btn_Make()
    {
        if (instance == null) return;

        Net net = UserData.instance.net;

		// The random marker is resolved before it is saved or sent, so temp_map and the request
		// carry a concrete map.
		if( this.room_map >= Constant.SC_OPEN_MAP_LIST_RANDOM )
		{
			this.room_map =UI_Room.get_RandomRoom_Index();
		}

        temp_type = this.room_type;
        temp_mode = this.room_mode;
        temp_map = this.room_map;
        temp_pass = this.room_pass;

        // A clan room needs a clan, and a clan id of 0 counts as none. The error is shown, nothing
        // is sent and the panel stays open.
        if (this.room_type == Constant.ROOM_TP_CLAN && UserData.instance.my_clan.id == 0)
        {
			MessageError.view (true, Language.getStr("NONE_CLAN"));
            return;
        }

        switch(make_type)
        {
            case TYPE_QUICK:
                // Quick make sends none of the chosen settings and leaves the panel open.
                UserData.instance.net.send_Lobby_QuickMake();
                break;

			case TYPE_MAKE:
                UI_Main.instance.snd_yes.Play();
                net.send_RoomCreat_Ex(this.room_id, this.room_type, this.room_mode, this.room_map, this.room_pass);
                view(false, 0, 0);
                break;

            case TYPE_CHANGE:
                UI_Main.instance.snd_yes.Play();
                // UI_Room.instance must exist here, and set_CheckRoomReceive runs after this panel
                // has already been torn down.
                net.send_RoomInfoChange_Ex(this.room_id, this.room_type, 0, this.room_map, -1, -1, -1, this.room_mode, this.room_pass);
                view(false, 0, 0);

                UI_Room.instance.set_CheckRoomReceive();
                break;
        }
    }

    public void btn_Exit()
    {
        // The null check ignores presses that arrive after the panel is gone.
        if (instance == null) return;

        UI_Main.instance.snd_no.Play();

        view(false, 0, 0);
    }


    public void btn_List_Map(IUIObject obj)
    {
		
        if (instance == null) return;

        UIScrollList list_map = (UIScrollList)obj;
		
        // The clicked control sits under the list item container, whose name Start set to the map
        // id.
        Transform tr_child = list_map.LastClickedControl.transform;
		
        // int.Parse throws if the container name is not numeric. Ids with no matching case are
        // silently ignored.
        switch(int.Parse(tr_child.parent.name))
        {
            case Constant.ROOM_MAP_F2 :
                btn_Map_Factory2();
                break;

            case Constant.ROOM_MAP_N2:
                btn_Map_Nervegas2();
                break;

            case Constant.ROOM_MAP_S2:
                btn_Map_Shanghai2();
                break;

            case Constant.ROOM_MAP_CS3:
                btn_Map_Silo2();
                break;

			case Constant.ROOM_MAP_CS2:
				btn_Map_Train();
				break;

            case Constant.ROOM_MAP_TC1:
                btn_Map_Tunnel();
                break;
            case Constant.ROOM_MAP_TC2:
                btn_Map_Fortress();
                break;

            case Constant.ROOM_MAP_IT:
                btn_Map_Dataroom();
                break;

            case Constant.ROOM_MAP_BW:
                btn_Map_Bunker();
                break;

            case Constant.ROOM_MAP_BA:
                btn_Map_Park();
                break;
            case Constant.ROOM_MAP_H:
                btn_Map_Harbor();
                break;
            case Constant.ROOM_MAP_F:
                btn_Map_Factory();
                break;
            case Constant.ROOM_MAP_N:
                btn_Map_Nervegas();
                break;
            case Constant.ROOM_MAP_S:
                btn_Map_Shanghai();
                break;
            case Constant.ROOM_MAP_CS:
                btn_Map_Silo();
                break;
			case Constant.SC_OPEN_MAP_LIST_RANDOM :
				btn_Map_Random();
				break;
        }
    }

	/// <summary>
	/// Awake runs during Instantiate, so the labels are localized before view assigns fields and
	/// calls set_Init.
	/// </summary>
	void Awake()
	{
		txt_clan.Text = Language.getStr ("TXT_BATTLE_CLAN");
		txt_practice.Text = Language.getStr ("TXT_BATTLE_PRACTICE");
		txt_single.Text = Language.getStr ("TXT_BATTLE_SINGLE");
		txt_team.Text = Language.getStr ("TXT_BATTLE_TEAM");
		txt_private.Text = Language.getStr ("TXT_BATTLE_PRIVATE");

		// The type labels and the private label are auto-sized with 42, and the mode labels below
		// with 59.
		Constant.GetFontAutoSize ( txt_clan, txt_clan.Text, 42 );
		Constant.GetFontAutoSize ( txt_practice, txt_practice.Text, 42 );
		Constant.GetFontAutoSize ( txt_single, txt_single.Text, 42 );
		Constant.GetFontAutoSize ( txt_team, txt_team.Text, 42 );
		Constant.GetFontAutoSize ( txt_private, txt_private.Text, 42 );
		
		txt_grenade.Text = Language.getStr ("TXT_BATTLE_GRENADE");
		txt_melee.Text = Language.getStr ("TXT_BATTLE_MELEE");
		txt_normal.Text = Language.getStr ("TXT_BATTLE_NORMAL");
		txt_pistol.Text = Language.getStr ("TXT_BATTLE_PISTOL");
		txt_shotgun.Text = Language.getStr ("TXT_BATTLE_SHOTGUN");
		txt_sniper.Text = Language.getStr ("TXT_BATTLE_SNIPER");

		Constant.GetFontAutoSize ( txt_grenade, txt_grenade.Text, 59 );
		Constant.GetFontAutoSize ( txt_melee, txt_melee.Text, 59 );
		Constant.GetFontAutoSize ( txt_normal, txt_normal.Text, 59 );
		Constant.GetFontAutoSize ( txt_pistol, txt_pistol.Text, 59 );
		Constant.GetFontAutoSize ( txt_shotgun, txt_shotgun.Text, 59 );
		Constant.GetFontAutoSize ( txt_sniper, txt_sniper.Text, 59 );
	}
}
