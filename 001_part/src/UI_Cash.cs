/*
 * Drives a cash-shop screen with two scroll lists, one for weapons and one for bombs and skill
 * items, each led by a CASH row that opens the cash purchase view. The static view method creates
 * the panel from a prefab on first use and keeps it as a singleton; later calls only reset
 * positions and bring the panel in. Each frame, Update shows the player's cash, eases the selected
 * list and the left panel toward their active anchors, and enables the list and tab button that
 * match shop_index. The exit, inventory and shop buttons hide this panel and go back to or pass on
 * panel_pre, updating the room status when that panel is the room.
 */
using UnityEngine;

public class UI_Cash : MonoBehaviour
{

    /// <summary>
    /// Update and set_Position() only handle these two shop_index values; any other value leaves
    /// both lists and tab buttons as they were.
    /// </summary>
    public const int TYPE_WEAPON = 0;
    public const int TYPE_ETC = 2;

    /// <summary>
    /// Etc-shop ids fall into bands of ten: bombs up to BOMB_L, then skill items from just above
    /// BOMB_L through SKILLITEM_L.
    /// </summary>
    public const int BOMB_S = 700000;
    public const int BOMB_M = 700010;
    public const int BOMB_L = 700020;

    public const int SKILLITEM_S = 700100;
    public const int SKILLITEM_M = 700110;
    public const int SKILLITEM_L = 700120;

    /// <summary>
    /// Etc entries with an id above this value get no row in set_Shop.
    /// </summary>
    public const int CASH_ETC_LAST_INDEX = 700120;

    public UIPanel panel; // panel for the object
    public UIScrollList list_weapon; // for storing icons 
    public UIScrollList list_etc;
    public UIButton btn_weapon_change;
    public UIButton btn_etc_change;
    public SpriteText label_price;

    public Transform t_active_right;
    public Transform t_deactive_right;
    public Transform t_active_left;
    public Transform t_deactive_left;

    //-----------------------------------
    public GameObject item_weapon;
    public GameObject item_cash;
    public GameObject item_etc;
    public GameObject item_skillitem;

    public Transform t_ui_left;

    private int shop_index = 0; // 0:weapon 2:Bomb
    /// <summary>
    /// popup_Select reads game_id from this without a null check, so it must be assigned before the
    /// popup's buttons can call back.
    /// </summary>
    public ST_PRICE _buy_price = null;
    public bool isSetting = false;

    public UIPanel panel_pre;
    public SpriteText txt_title;



    public static UI_Cash instance = null;
	/// <summary>
	/// _type below zero keeps the tab that was last chosen. set_Init runs on every show, so the
	/// panels start off-screen again and Update slides them in.
	/// </summary>
	public static void view(bool isflag, bool isBring, int _type)
    {
        if (isflag)
        {
            if (instance == null)
            {
				// Only the first show loads the prefab; later shows reuse the same instance and
				// its already-filled lists.
				GameObject _obj = (GameObject)Instantiate(Resources.Load("panel/lobby_cash"));
				instance = _obj.transform.Find("script").GetComponent<UI_Cash>();
            }
            instance.set_Init();
            if (_type >= 0)
            {
                instance.shop_index = _type;
            }
            if (isBring)
            {
                instance.panel.BringIn();
            }

            UserData.instance.panel_display = instance.panel;

            UI_Main.setExit(instance.btn_Exit);
        }
        else
        {
            if (instance != null)
            {
                instance.panel.Dismiss();
                // On hide, the weapon list snaps to the inactive anchor. The etc list is not moved
                // here; set_Init resets it on the next show.
                instance.set_Position(instance.t_deactive_right, instance.list_weapon.transform, true);

                UI_Main.setExit(null);
            }
        }
    }
    public bool isActive() { return this.gameObject.active; }

	void Start(){
	
		// shop_index starts at TYPE_WEAPON, so the weapon tab button starts disabled, the same
		// state Update keeps for that tab.
		btn_weapon_change.controlIsEnabled=false;
		txt_title.Text=Language.getStr("TXT_CASHSHOP_TITLE");
	}
    public void set_Init()
    {

        // Positions are reset only when the left inactive anchor is assigned.
        if (t_deactive_left != null)
        {
            t_ui_left.position = t_deactive_left.position;
            list_weapon.transform.position = t_deactive_right.position;
            list_etc.transform.position = t_deactive_right.position;
        }
    }

    /// <summary>
    /// Runs every frame from Update. The hidden list snaps to the inactive anchor, while the shown
    /// list and the left panel ease toward their active anchors.
    /// </summary>
    private void set_Position()
    {
        UI_Main _main = UI_Main.instance;

		Transform t_weapon = list_weapon.transform;
        Transform t_etc = list_etc.transform;

        switch (shop_index)
        {
		case UI_Cash.TYPE_WEAPON:
			this.set_Position(t_active_right, t_weapon, false );

			this.set_Position(t_deactive_right, t_etc, true);

			break;
		case UI_Cash.TYPE_ETC:
			this.set_Position(t_deactive_right, t_weapon, true);
			this.set_Position(t_active_right, t_etc, false);

			break;
		}
		this.set_Position(t_active_left, t_ui_left, false);
    }

    /// <summary>
    /// In eased mode, each call moves tgt 20% of the way to src. A gap of 100 shrinks to 80, then
    /// 64, and so on. Movement stops once the gap is 1 unit or less, so tgt can end just short of
    /// src.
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
            float _dist = Vector3.Distance(src.position, tgt.position);
            if (_dist > 1.0f)
            {
                tgt.position = Vector3.Lerp(tgt.position, src.position, 0.2f);
            }
        }
    }
    public void set_Shop()
    {

        // The Count checks make rows get built only once per instance, so repeated calls add
        // nothing.
        if (list_weapon.Count == 0)
        {
            //현금무기
            Transform _ctrl = list_weapon.CreateItem(item_cash).transform;
            _ctrl.name = "CASH";
            ST_WEAPON[] list_cash_weapon = UserData.instance.get_ShopList_CashWeapon();
            
			for (int i = 0; i < list_cash_weapon.Length; i++)
            {
				// Weapon rows start at index 1 so the CASH row created above stays first.
				Transform ctrl =list_weapon.CreateItem(item_weapon, i + 1).transform;
                Item_Weapon item_weapon_ = ctrl.Find("script").GetComponent<Item_Weapon>();
				item_weapon_.set_Weapon(list_cash_weapon[i], Item_Weapon.SHOP_TYPE_CASH);
            }
        }

        if (list_etc.Count == 0)
        {
            Transform _ctrl = list_etc.CreateItem(item_cash).transform;
            _ctrl.name = "CASH";
			
            ST_PRICE[] list_BombShop = UserData.instance.get_ShopList_CashEtc();
            for (int i = 0; i < list_BombShop.Length; i++)
            {
                // Ids above 700120 are skipped. Ids in (700020, 700120] use the skill template,
                // and ids up to 700020 use the bomb template. For example, 700110 becomes a skill
                // row and 700010 a bomb row.
                if (list_BombShop[i].id <= CASH_ETC_LAST_INDEX)
					if( BOMB_L < list_BombShop[i].id && list_BombShop[i].id <= SKILLITEM_L){
						Transform ctrl =list_etc.CreateItem(item_skillitem).transform;
						Item_Skill item_skill_ = ctrl.Find("script").GetComponent<Item_Skill>();
						item_skill_.set(list_BombShop[i]);
					}else{
						Transform ctrl =list_etc.CreateItem(item_etc).transform;
						Item_Bomb item_bomb_ = ctrl.Find("script").GetComponent<Item_Bomb>();
						item_bomb_.set(list_BombShop[i]);
					}
                    
            }
        }
    }

    void Update()
    {
        UI_Main _main = UI_Main.instance;

        ST_PLAYER my = UserData.instance.my_data;

        // Refreshed each frame, so the label follows cash changes without any explicit
        // notification.
        label_price.Text = "" + my.cash;

        this.set_Position();

        switch (shop_index)
        {
		case UI_Cash.TYPE_WEAPON:
			// Each flag is written only when it differs, so steady frames change no control state.
			if (btn_weapon_change.controlIsEnabled)
				btn_weapon_change.controlIsEnabled = false;
			if (!btn_etc_change.controlIsEnabled)
				btn_etc_change.controlIsEnabled = true;
			
			if (!list_weapon.gameObject.active)
				list_weapon.gameObject.SetActiveRecursively(true);
			if (list_etc.gameObject.active)
				list_etc.gameObject.SetActiveRecursively(false);
			break;
		case UI_Cash.TYPE_ETC:
			if (!btn_weapon_change.controlIsEnabled)
				btn_weapon_change.controlIsEnabled = true;
			if (btn_etc_change.controlIsEnabled)
				btn_etc_change.controlIsEnabled = false;

			if (list_weapon.gameObject.active)
				list_weapon.gameObject.SetActiveRecursively(false);
			if (!list_etc.gameObject.active)
				list_etc.gameObject.SetActiveRecursively(true);
			break;
        }
        

    }

    /// <summary>
    /// Returns true unconditionally, so the early returns in btn_Weapon and btn_Etc are not taken.
    /// </summary>
    public static bool checkInappPurchase()
    {
        return true;
    }

    public void btn_Weapon()
    {

        // The clicked control's parent is the row, and its name tells the CASH row apart from item
        // rows.
        Transform _control = this.list_weapon.LastClickedControl.transform.parent; // selected item control
		if (_control.name == "CASH")
        {
            if (!checkInappPurchase())
                return;

            UI_Item_Cash.view(true);

            UI_Main _main = UI_Main.instance;
            _main.snd_equip.Play();
        }
        else
        {
            // Clicks are ignored while either the check sprite or the soldout sprite on the row
            // plays its ON animation.
            Transform check = _control.transform.Find("check");
			UVAnimation _anim_check = check.GetComponent<PackedSprite>().GetCurAnim();
            if (_anim_check.name == "ON")
            {
                return;
            }

            Transform soldout = _control.transform.Find("soldout");
            UVAnimation _anim_soldout = soldout.GetComponent<PackedSprite>().GetCurAnim();
            if (_anim_soldout.name == "ON")
            {
                return;
            }
            // The row's ST_WEAPON component supplies the id for the weapon detail view.
            ST_WEAPON wep = _control.GetComponent<ST_WEAPON>();

            UI_Item_CashWeapon.view(true, true, wep.id);
            
            UI_Main _main = UI_Main.instance;
            _main.snd_equip.Play();
        }
        
        Debug.Log("------scroll list weapon--------");
        return;
    }

    public void btn_Etc()
    {

        Transform _control = this.list_etc.LastClickedControl.transform.parent; // selected item control
		
        if (_control.name == "CASH")
        {
            if (!checkInappPurchase())
                return;

            UI_Item_Cash.view(true);

            UI_Main _main = UI_Main.instance;
            _main.snd_equip.Play();

            return;
        }


		// The id's remainder mod 1000 picks the popup. For 700020 the remainder is 20, below 100,
		// so the bomb view opens. For 700110 it is 110, so the skill view opens. A remainder of
		// 200 or more opens nothing, but the sound below still plays.
		ST_PRICE price = _control.GetComponent<ST_PRICE>();

        // bomb item
        if ( price.id % 1000 < 100){
            Info_Shop_Bomb.view(price);
        }
        // skill item
        else if ( price.id % 1000 < 200) {
			Info_Shop_Skill.view(price);
		}
		
        UI_Main.instance.snd_equip.Play();
   
        return;
    }

    /// <summary>
    /// Only the index changes here; Update applies the list and button states on the next frame.
    /// </summary>
    public void btn_Weapon_Change()
    {
		shop_index =TYPE_WEAPON;
        UI_Main.instance.snd_check.Play();
    }
    public void btn_Etc_Change()
    {

		shop_index =TYPE_ETC;
        UI_Main.instance.snd_check.Play();
    }

    /// <summary>
    /// Returns to whichever panel opened the shop. When that was the room, the player's status is
    /// reset to PLAY_NONE locally and sent to the server before the room view is shown.
    /// </summary>
    public void btn_Exit()
    {
        UI_Main _main = UI_Main.instance;

        _main.snd_check.Play();

        UI_Cash.view(false, false, -1);
        
		// If panel_pre matches neither the lobby nor the room, no panel is shown after this one is
		// dismissed.
		if ( panel_pre == UI_Lobby.instance.panel) {
            UI_Lobby.view(true);
        }
        else if (panel_pre == UI_Room.instance.panel)
        {
            UI_Room.instance.set_MySatus((int)ST_ROOM.USER_STATUS.PLAY_NONE);
            UserData.instance.net.send_RoomInfoChange_Ex(UserData.instance.room_data.ID,
                -1, -1, -1, -1, (int)ST_ROOM.USER_STATUS.PLAY_NONE, -1,-1,-1);

            UI_Room.view(true, true);

        }

    }


    /// <summary>
    /// panel_pre is handed on so the inventory can return to the same screen. In a room, the status
    /// PLAY_INVEN is set locally and sent to the server.
    /// </summary>
    public void btn_Inventory()
    {
        UI_Main _main = UI_Main.instance;

        _main.snd_equip.Play();
        UI_Cash.view(false, false, -1);
        UI_Inventory.view(true, true);
        UI_Inventory.instance.set_Init();
        UI_Inventory.instance.panel_pre = panel_pre;

        if (panel_pre == UI_Room.instance.panel)
        {
            ST_ROOM _room_data = UserData.instance.room_data;
            Net _net = UserData.instance.net;

            UI_Room.instance.set_MySatus((int)ST_ROOM.USER_STATUS.PLAY_INVEN);
            _net.send_RoomInfoChange_Ex(_room_data.ID,
                -1, -1, -1, -1, (int)ST_ROOM.USER_STATUS.PLAY_INVEN, -1,-1,-1);
        }
    }

    /// <summary>
    /// This mirrors btn_Inventory, but opens the regular shop with status PLAY_SHOP.
    /// </summary>
    public void btn_Shop()
    {

        UI_Main _main = UI_Main.instance;

        _main.snd_equip.Play();
        UI_Cash.view(false, false, -1);
        UI_Shop.view(true, true, -1);
        UI_Shop.instance.set_Init();
        UI_Shop.instance.panel_pre = panel_pre;

        if (panel_pre == UI_Room.instance.panel)
        {
            ST_ROOM _room_data = UserData.instance.room_data;
            Net _net = UserData.instance.net;

            UI_Room.instance.set_MySatus((int)ST_ROOM.USER_STATUS.PLAY_SHOP);
            _net.send_RoomInfoChange_Ex(_room_data.ID,
                -1, -1, -1, -1, (int)ST_ROOM.USER_STATUS.PLAY_SHOP, -1,-1,-1);
        }
    }
    
    /// <summary>
    /// game_id / 10000 equal to 1 or 5 counts as a weapon. For example, 15003 gives 1, so the
    /// weapon slot is set, while 23001 gives 2 and goes to the costume slot. On yes, the changed
    /// player data is sent and a refresh requested.
    /// </summary>
    public void popup_Select(IUIObject obj)
    {
        UI_Main _main = UI_Main.instance;
        ST_PLAYER my = UserData.instance.my_data;
        Net _net = UserData.instance.net;

        // Without a popup, this returns with no sound and no popup close.
        if (UI_Popup.instance == null)
        {
            return;
        }

        UIBtnChangePanel _cp = (UIBtnChangePanel)obj;
        ST_PRICE price = _buy_price;
        bool isWeapon = ((price.game_id / 10000) == 1 || (price.game_id / 10000) == 5);

		if (_cp.name == "yes"){

            //무기
			if (isWeapon == true)
            {
				ST_WEAPON _item = UserData.get_WeaponId(price.game_id);
                my.set_Wlist(_item.type_slot, price.game_id);
            }
            //의상
            else
            {
                ST_EQUIP _item = UserData.get_CostumeId(price.game_id);
                my.set_Elist(_item.type, price.game_id);
            }

            _net.send_UserInfoChange_Ex(my);
            _net.send_PlayerRefresh(0);

            UI_Main.instance.snd_yes.Play();
        }
        else
        {
            UI_Main.instance.snd_no.Play();
        }

        UI_Popup.view(false);
    }

    /// <summary>
    /// Yes opens the update address; any other button plays the no sound. The popup closes in both
    /// cases.
    /// </summary>
    public static void popup_goto(IUIObject obj)
    {
        UI_Main _main = UI_Main.instance;

        if (UI_Popup.instance == null)
        {
            return;
        }

        UIBtnChangePanel _cp = (UIBtnChangePanel)obj;

        if (_cp.name == "yes")
        {
            Application.OpenURL(Constant.WWW_UPDATE_APP);
        }
        else
        {
            UI_Main.instance.snd_no.Play();
        }

        UI_Popup.view(false);
    }
}
