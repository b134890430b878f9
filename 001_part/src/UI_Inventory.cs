/*
 * Runs the lobby inventory screen, which has a weapon tab and an equipment tab. The static view
 * method creates the panel once from a Resources prefab and then reuses it. Each frame, Update
 * redraws the active tab's summary (four weapon slots or the costume stat bonuses), eases the
 * tab's list and image toward their "active" anchor transforms, and shows only the matching scroll
 * list. Clicking an item writes it into the player's weapon or equipment list and sends the change
 * to the server. The Shop, Cash and Exit buttons pass panel_pre on, so the caller's screen is
 * restored when the next panel closes.
 */
using UnityEngine;

public class UI_Inventory: MonoBehaviour
{
    /// <summary>
    /// Single shared instance, set the first time view(true, …) instantiates the prefab;
    /// view(false, …) leaves it in place, so later calls reuse the same panel.
    /// </summary>
    static public UI_Inventory instance = null;

    public const int TYPE_WEAPON = 0;
    public const int TYPE_EQUIP = 1;

    /// <summary>
    /// Current tab, TYPE_WEAPON or TYPE_EQUIP; Update, set_Position and the two summary builders
    /// all branch on it.
    /// </summary>
    int shop_index;

    public UIPanel panel;

    public UIScrollList list_weapon;
    public UIScrollList list_equip;

    public UIButton btn_weapon_change;
    public UIButton btn_equip_change;

	/// <summary>
	/// Panel that opened the inventory; btn_Exit compares it against the lobby and room panels to
	/// decide where to return.
	/// </summary>
	public UIPanel panel_pre;

    /// <summary>
    /// Weapon slot holders, indexed 0–3 by set_ImageWeapon; each needs "icon_sp", "icon_cash" and
    /// "txt" children.
    /// </summary>
    public Transform[] t_weapon;
    public Transform t_img_weapon;

    public Transform t_img_equip;

    /// <summary>
    /// Anchor transforms: the active ones are where visible content eases to, and the deactive ones
    /// are where hidden content is snapped.
    /// </summary>
    public Transform t_active_left;
    public Transform t_deactive_left;
    public Transform t_active_right;
    public Transform t_deactive_right;
    public Transform t_ui_left;

    public SpriteText text_speed;
    public SpriteText text_head;
    public SpriteText text_defense;

	public GameObject item_weapon;
	public GameObject item_equip;

    /// <summary>
    /// Set once set_Inventory has filled both lists.
    /// </summary>
    public bool isSetting;

    #region SPRITE TEXT

    public SpriteText txt_title;
    public SpriteText text_speed_title;
    public SpriteText text_head_title;
    public SpriteText text_defense_title;

    #endregion

    /// <summary>
    /// With isflag true, creates the panel if needed, optionally plays BringIn, and registers it as
    /// the displayed panel with btn_Exit as the exit handler; with false, dismisses it and clears
    /// the exit handler.
    /// </summary>
    static public void view(bool isflag, bool isBring)
    {
        if (isflag == true)
        {
            if( instance == null)
            {                     
                // The UI_Inventory component lives on a child named "script" of the instantiated
                // prefab, not on its root.
                GameObject mg = (GameObject)GameObject.Instantiate(Resources.Load("panel/lobby_inventory"));
                instance = mg.transform.Find("script").GetComponent<UI_Inventory>();
            }

            if (isBring)
            {
            	instance.panel.BringIn();
            }

            // Runs even when isBring is false, so the inventory becomes the displayed panel
            // without any transition.
            UserData.instance.panel_display = instance.panel;
            UI_Main.setExit(instance.btn_Exit);

        }
        else
        {
            if (instance != null)
            {
                // Both lists snap to the hidden right anchor so the next opening slides in from
                // there instead of resuming where they were.
                instance.panel.Dismiss();
				
                instance.set_Position(instance.t_deactive_right, instance.list_equip.transform, true);
                instance.set_Position(instance.t_deactive_right, instance.list_weapon.transform, true);
				
                UI_Main.setExit(null);
            }
        }
    }

    public bool isActive()
    {
        return gameObject.active;
    }

	/// <summary>
	/// Starts on the weapon tab and disables its button, since it is the tab already shown;
	/// btn_Weapon_Change and btn_Equip_Change swap which button is enabled.
	/// </summary>
	void Start ()
	{
	    shop_index = 0;

        btn_weapon_change.controlIsEnabled = false;
	}

    /// <summary>
    /// Snaps the left UI, both images and both lists to their hidden anchors so the slide-in
    /// animates from scratch; it does nothing if t_deactive_left is unassigned.
    /// </summary>
    public void set_Init()
    {
        if (t_deactive_left != null)
        {
            t_ui_left.position = t_deactive_left.position;
            t_img_weapon.position = t_deactive_left.position;
            t_img_equip.position = t_deactive_left.position;
            list_weapon.transform.position = t_deactive_right.position;
            list_equip.transform.position = t_deactive_right.position;
        }
    }

	// Update is called once per frame
	void Update ()
	{
        // The summary builders run every frame, so stat and slot text follows changes to my_data
        // without explicit refresh calls.
        set_ImageWeapon();
        set_ImageCostume();
		set_Position();

        // Only calls SetActiveRecursively when the state actually differs, so the lists are not
        // toggled every frame.
        switch (shop_index)
        {
            case TYPE_WEAPON:
                if (!list_weapon.gameObject.active)
                {
                    list_weapon.gameObject.SetActiveRecursively(true);
                }

                if (list_equip.gameObject.active)
                {
                    list_equip.gameObject.SetActiveRecursively(false);
                }
                break;
            case TYPE_EQUIP:
                if (list_weapon.gameObject.active)
                {
                    list_weapon.gameObject.SetActiveRecursively(false);
                }

                if (!list_equip.gameObject.active)
                {
                    list_equip.gameObject.SetActiveRecursively(true);
                }
                break;
        }
    }

    /// <summary>
    /// For the current tab, the shown list and image ease toward their active anchors while the
    /// other pair snaps to the deactive anchors; t_ui_left always eases in.
    /// </summary>
    void set_Position()
    {
        Transform ls_weapon = list_weapon.transform;
        Transform ls_equip = list_equip.transform;
        switch (shop_index)
        {
            case TYPE_WEAPON:
                set_Position(t_active_right, ls_weapon, false);
                set_Position(t_deactive_right, ls_equip, true);

			    set_Position(t_active_left, t_img_weapon, false);
                set_Position(t_deactive_left, t_img_equip, true);
                break;
            case TYPE_EQUIP:
                set_Position(t_deactive_right, ls_weapon, true);
                set_Position(t_active_right, ls_equip, false);

                set_Position(t_deactive_left, t_img_weapon, true);
                set_Position(t_active_left, t_img_equip, false);
                break;

        }

        set_Position(t_active_left, t_ui_left, false);
    }

    /// <summary>
    /// With is_immediate, moves tgt straight onto src. Otherwise it moves tgt 20% of the remaining
    /// gap per call and stops once within 1 unit, leaving a gap of up to 1 unit.
    /// </summary>
    public void set_Position(Transform src, Transform tgt, bool is_immediate)
    {
        if (is_immediate)
        {
            if (src.position != tgt.position)
            {
                tgt.position = src.position;
            }
        }
        else
        {
            float move = Vector3.Distance(src.position, tgt.position);
            // Example: a 100-unit gap shrinks to 80, 64, 51.2 … and falls below 1 after 21 calls,
            // which is 21 frames when called from Update.
            if (move > 1.0f)
            {
                tgt.position = Vector3.Lerp(tgt.position, src.position, 0.2f);
            }
        }
    }

    /// <summary>
    /// Fills the four weapon slot displays from the player's weapon list, but only while the weapon
    /// tab is shown.
    /// </summary>
    void set_ImageWeapon()
    {
        if (shop_index != TYPE_WEAPON) return;

        UI_Main ui_main = UI_Main.instance;
        ST_PLAYER data = UserData.instance.my_data;
        for (int i = 0; i < 4; i++)
        {
            ST_WEAPON item = UserData.get_WeaponId(data.get_Wlist(i));
            PackedSprite icon_sp = t_weapon[i].Find("icon_sp").GetComponent<PackedSprite>();
            PackedSprite icon_cash = t_weapon[i].Find("icon_cash").GetComponent<PackedSprite>();
            SpriteText txt = t_weapon[i].Find("txt").GetComponent<SpriteText>();

            icon_cash.active = false;
            icon_sp.active = false;

            // Ids from 10000 to 19999 (id / 10000 == 1) show the icon_sp sprite and every other id
            // shows icon_cash; both are hidden first so exactly one is visible.
            if (item.id / 10000 == 1)
            {
                icon_sp.active = true;
                icon_sp.PlayAnim(item.name);
                if (txt.Text != item.name)
                {
                    txt.Text = item.name;
                }
            }
            else
            {
                icon_cash.active = true;
                icon_cash.PlayAnim(item.name);
                if (txt.Text != item.name)
                {
                    txt.Text = item.name;
                }
            }
        }
    }

    /// <summary>
    /// Shows the player's total costume bonuses while the equipment tab is shown, using the same
    /// conversion as UI_Item.set_Equip.
    /// </summary>
    void set_ImageCostume()
    {
        if (shop_index != TYPE_EQUIP) return;

        UI_Main ui_main = UI_Main.instance;
        ST_PLAYER data = UserData.instance.my_data;

        float speed = data.get_SpeedAdd();
        float defense = data.get_DefenseAdd();
        float head = data.get_HeadshotAdd();

        int speed_int = get_Speed(speed);
        // The integer division in get_HeadShot/get_Defense truncates before multiplying by 3: a
        // raw value of 7 gives 7/3 = 2, shown as "6%".
        int head_int = 3 * get_HeadShot(head);
        int defense_int = 3 * get_Defense(defense);

        text_speed.Text = "+" + speed_int;
        text_head.Text = head_int + "%";
        text_defense.Text = defense_int + "%";
    }

	/// <summary>
	/// Builds both scroll lists from the player's purchase arrays, one item per non-zero id.
	/// </summary>
	public void set_Inventory()
	{
		// A weapon list that already has items counts as already built, so repeated calls do not
		// create duplicates.
		if (list_weapon.Count > 0)
		{
			return;
		}
		
		// Weapon ListBox
		list_weapon.ClearList(true);
		
		UI_Main ui_main = UI_Main.instance;
		ST_PLAYER data = UserData.instance.my_data;
			
		for (int i = 0; i < data.wbuy.Length; i++)
		{
			// A zero entry is an empty purchase slot and gets no list item.
			if (data.wbuy[i] == 0)
			{
				continue;
			}

			add_List(true, data.wbuy[i]);
		}
		
		// Equip ListBox
		list_equip.ClearList(true);

		for (int i = 0; i < data.ebuy.Length; i++)
		{
			if (data.ebuy[i] == 0)
			{
				continue;
			}

			add_List(false, data.ebuy[i]);
		}
		
		isSetting = true;
	}
	
	/// <summary>
	/// Creates one list item from the weapon or costume prefab at the position chosen by
	/// UserData.get_ListIndex and initialises it in inventory mode; UI_Item.set_Receive also calls
	/// it after a purchase.
	/// </summary>
	public void add_List(bool isWeapon, int id)
	{
		if (isWeapon)
		{
			ST_WEAPON data = UserData.get_WeaponId(id);
			int list_ind = UserData.instance.get_ListIndex(list_weapon, item_weapon, data);
			Transform itemT = list_weapon.CreateItem(item_weapon, list_ind).transform;
			
			Item_Weapon script = itemT.Find("script").GetComponent<Item_Weapon>();
			script.set_Weapon(data, Item_Weapon.SHOP_TYPE_INVEN);
		}
		else
		{
			ST_EQUIP data = UserData.get_CostumeId(id);
			int list_ind = UserData.instance.get_ListIndex(list_equip, item_equip, data);
			Transform itemT = list_equip.CreateItem(item_equip, list_ind).transform;
			
			Item_Equip script = itemT.transform.Find("script").GetComponent<Item_Equip>();
			script.set_Costume(data, false);
		}
	}

    /// <summary>
    /// Equips the clicked weapon into the slot given by its type_slot, then pushes the player data
    /// and requests a refresh from the server.
    /// </summary>
    public void btn_Weapon()
    {
        UI_Main ui_main = UI_Main.instance;
        Net net = UserData.instance.net;
        ST_PLAYER data = UserData.instance.my_data;
        // The button that was clicked is a child of the list item, and the ST_WEAPON component
        // sits on that item's parent.
        Transform weaponT = list_weapon.LastClickedControl.transform.parent;
        int id = weaponT.GetComponent<ST_WEAPON>().id;
        if (ui_main.is_UseItem(id))
        {
            //왼쪽의 무기슬롯 중에 id가 있을 시, 장착 못함.
            return;
        }

        // The check marks are updated before the slot is overwritten.
        set_DisableWeapon(weaponT, id);
        int type_slot = UserData.get_WeaponId(id).type_slot;
        data.set_Wlist(type_slot, id);

        net.send_UserInfoChange_Ex(data);
        net.send_PlayerRefresh(0);
        ui_main.snd_equip.Play();
    }

    /// <summary>
    /// Equips the clicked costume, or takes it off if it is already in use. It does nothing while a
    /// loading bar is shown.
    /// </summary>
    public void btn_Equip()
    {
        if (is_DisplayPanel())
        {
            return;
        }

        UI_Main ui_main = UI_Main.instance;
        Net net = UserData.instance.net;
        ST_PLAYER data = UserData.instance.my_data;
        Transform equipT = list_equip.LastClickedControl.transform.parent;
        int id = equipT.GetComponent<ST_EQUIP>().id;
        bool isChanged = ui_main.is_UseItem(id);
        int type = UserData.get_CostumeId(id).type;
        // Items of types 1–4 that are already in use cannot be taken off; any other type falls
        // through.
        if (isChanged)
        {
            switch (type)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    return;
            }
        }

        set_DisableEquip(equipT, id);
        // For a worn item of another type, for example type 5, the slot is set to 0, which takes
        // it off; otherwise the clicked id is written into the slot.
        data.set_Elist(type, isChanged ? 0 : id);
        net.send_UserInfoChange_Ex(data);
        net.send_PlayerRefresh(0);
        ui_main.snd_equip.Play();
    }

    /// <summary>
    /// Walks every weapon list item and, for each one with the same tag and the same type_slot as
    /// the clicked weapon, plays animation 1 in reverse on its "check" sprite; set_DisableEquip
    /// does the same for costume types.
    /// </summary>
    void set_DisableWeapon(Transform src, int id)
    {
        int slot_id = UserData.get_WeaponId(id).type_slot;
        UIScrollList list = list_weapon;
        for (int i = 0; i < list.Count; i++)
        {
            Transform tgt = list.GetItem(i).transform;
            int item_id = tgt.GetComponent<ST_WEAPON>().id;
            // Items whose tag differs from the clicked item's are skipped before their slot is
            // compared.
            if (src.tag != tgt.tag)
            {
                continue;
            }

            int tgt_slot_id = UserData.get_WeaponId(item_id).type_slot;
            if (slot_id == tgt_slot_id)
            {
                tgt.Find("check").GetComponent<PackedSprite>().PlayAnimInReverse(1);
            }
        }
    }

    void set_DisableEquip(Transform src, int id)
    {
        int slot_id = UserData.get_CostumeId(id).type;
        UIScrollList list = list_equip;
        for (int i = 0; i < list.Count; i++)
        {
            Transform tgt = list.GetItem(i).transform;
            int item_id = tgt.GetComponent<ST_EQUIP>().id;
            if (src.tag != tgt.tag)
            {
                continue;
            }

            int tgt_slot_id = UserData.get_CostumeId(item_id).type;
            if (slot_id == tgt_slot_id)
            {
                tgt.Find("check").GetComponent<PackedSprite>().PlayAnimInReverse(1);
            }
        }
    }
	
    /// <summary>
    /// Switches to the weapon tab. Update then moves the lists and images on the following frames.
    /// </summary>
    public void btn_Weapon_Change()
    {
        UI_Main ui_main = UI_Main.instance;
        if (is_DisplayPanel())
        {
            return;
        }
        ui_main.snd_check.Play();
        btn_weapon_change.controlIsEnabled = false;
        btn_equip_change.controlIsEnabled = true;
        shop_index = TYPE_WEAPON;
    }

    public void btn_Equip_Change()
    {
        UI_Main ui_main = UI_Main.instance;
        if (is_DisplayPanel())
        {
            return;
        }
        ui_main.snd_check.Play();
        btn_equip_change.controlIsEnabled = false;
        btn_weapon_change.controlIsEnabled = true;
        shop_index = TYPE_EQUIP;
    }
    /// <summary>
    /// Converts a raw value to display units by dividing by 0.1 and truncating toward zero, so a
    /// result just below a whole number drops to the lower integer.
    /// </summary>
    public int get_Speed(float val)
    {
        return (int)(val / 0.1f);
    }

    public int get_Defense(float val)
    {
        return (int)(val / 3.0f);
    }

    public int get_HeadShot(float val)
    {
        return (int)(val / 3.0f);
    }

    /// <summary>
    /// Callers such as btn_Equip and the tab buttons return early when this reports true.
    /// </summary>
    public bool is_DisplayPanel()
    {
        if (LoadingBar.instance != null)    //loading bar가 있다면 일단 모두 막아버립니다.
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Closes the inventory and opens the shop, passing panel_pre on so that leaving the shop goes
    /// back to the same screen.
    /// </summary>
    public void btn_Shop()
    {
        UI_Main ui_main = UI_Main.instance;
        ui_main.snd_equip.Play();
        view(false, false);
        UI_Shop.view(true, true, -1);
        UI_Shop.instance.set_Init();
		UI_Shop.instance.panel_pre = panel_pre;

        // When the inventory was opened from a room, sets the player's room status to 4 and sends
        // it to the server, with every other field passed as -1.
        if (panel_pre == UI_Room.instance.panel)
        {
            ST_ROOM room = UserData.instance.room_data;
			Net net = UserData.instance.net;
            UI_Room.instance.set_MySatus(4);
            net.send_RoomInfoChange_Ex(room.ID, -1, -1, -1, -1, 
				4, -1, -1, -1);
        }
    }

    /// <summary>
    /// Same flow as btn_Shop, but opens the cash panel.
    /// </summary>
    public void btn_Cash()
    {
        UI_Main ui_main = UI_Main.instance;
        ui_main.snd_equip.Play();
        view(false, false);
        UI_Cash.view(true, true, -1);
        UI_Cash.instance.set_Init();
        UI_Cash.instance.panel_pre = panel_pre;

        if (panel_pre == UI_Room.instance.panel)
        {
            ST_ROOM room = UserData.instance.room_data;
            Net net = UserData.instance.net;
            UI_Room.instance.set_MySatus(4);
            net.send_RoomInfoChange_Ex(room.ID, -1, -1, -1, -1,
                4, -1, -1, -1);
        }
    }

    /// <summary>
    /// Closes the inventory and reopens whichever of the lobby or room panels opened it.
    /// </summary>
    public void btn_Exit()
    {        
        UI_Main ui_main = UI_Main.instance;
        ST_ROOM room = UserData.instance.room_data;
        Net net = UserData.instance.net;
        ui_main.snd_check.Play();
        view(false, false);

        if (panel_pre == UI_Lobby.instance.panel)
        {
            UI_Lobby.view(true);
        }
        else if (panel_pre == UI_Room.instance.panel)
        {
            // Returning to a room sets the status back to 0, undoing the 4 set by
            // btn_Shop/btn_Cash.
            UI_Room.instance.set_MySatus(0);
            net.send_RoomInfoChange_Ex(room.ID, -1, -1, -1, -1,
                0, -1, -1, -1);
            UI_Room.view(true, true);
        }
    }

    /// <summary>
    /// Fills the localised title texts once, when the component is loaded.
    /// </summary>
    void Awake()
    {
        #region SPRITE TEXT

        txt_title.Text = Constant.TXT("TXT_INVEN_TITLE");
        text_speed_title.Text = Constant.TXT("TXT_INVEN_SPEED");
        text_head_title.Text = Constant.TXT("TXT_INVEN_AVOID_HEADSHOT");
        text_defense_title.Text = Constant.TXT("TXT_INVEN_DEFENCE");

        #endregion
    }
}
