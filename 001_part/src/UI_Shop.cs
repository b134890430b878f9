/*
 * Drives the SP shop screen, whose weapon, equipment and supply lists are switched by tab buttons.
 * Unlike the purchase dialogs, the shop instance is created once and reused: view(true) only
 * re-places it off screen, and view(false) dismisses it without destroying it. Each frame, Update
 * shows the SP balance, slides the chosen list and the left UI toward their active anchors, snaps
 * the other lists off screen and enables every tab button except the current one. Row clicks open
 * UI_Item for ids below 30000 or UI_Item_Cash otherwise. Clicks are ignored while another dialog
 * is showing. Leaving the shop reports the player's status to the room when the shop was opened
 * from one.
 */
using UnityEngine;

public class UI_Shop : MonoBehaviour {
    /// <summary>
    /// Values of shop_index; each selects one list and disables its own tab button.
    /// </summary>
    public const int TYPE_WEAPON = 0;
    public const int TYPE_EQUIP = 1;
    public const int TYPE_ETC = 2;

    public static UI_Shop instance = null;

    //	Widget
    public UIPanel panel;
    public UIScrollList list_equip;
    public UIScrollList list_weapon;
    public UIScrollList list_etc;

    public UIButton btn_weapon_change;
    public UIButton btn_equip_change;
    public UIButton btn_etc_change;

    public SpriteText label_price;

    public Transform t_active_right;
    public Transform t_deactive_right;
    public Transform t_active_left;
    public Transform t_deactive_left;

	//////////////////////////////
	//	Shop Tab
    private int shop_index = 0;

    //
    //
    public GameObject item_sp_weapon;
    public GameObject item_sp_equip;
    public GameObject item_sp_etc;

    //
    //
    public Transform t_ui_left;		//LEFT UI

    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    public ST_PRICE _buy_price = null;
    /// <summary>
    /// The panel the shop was opened from; btn_Exit compares it with the lobby and room panels to
    /// decide where to return, and it is passed on to the inventory and cash screens.
    /// </summary>
    public UIPanel panel_pre;	//이전 튜토리얼로 돌아가기

    /// <summary>
    /// Set once set_Shop has filled the lists.
    /// </summary>
    public bool isSetting = false;

    /////////////////////////////////
    //
    public SpriteText txt_title;

    //////////////////////////////////////////////////////////////////////////////
    //	외부 함수 ::

    public static void view(bool isflag, bool isBring, int _type) {
        // A _type below zero keeps the current tab. set_Init runs on every open, so the lists
        // start off screen and Update slides the chosen one in.
        if (isflag) {
            if (instance == null) {
                GameObject prefab = (GameObject)GameObject.Instantiate(Resources.Load("panel/lobby_shop"));
                instance = prefab.transform.Find("script").GetComponent<UI_Shop>();
            }
            
			instance.set_Init();
            if (_type >= 0) {
                instance.shop_index = _type;
            }

            if (isBring) {
                instance.panel.BringIn();
            }
            //
            UserData.instance.panel_display = instance.panel;
            UI_Main.setExit(instance.btn_Exit);
        }
        else if (instance != null) {
			instance.panel.Dismiss ();
            
            // Only the weapon and equipment lists are snapped off screen here; the supply list and
            // the left UI keep their positions.
            instance.set_Position(instance.t_deactive_right, instance.list_equip.transform, true);
            instance.set_Position(instance.t_deactive_right, instance.list_weapon.transform, true);

            UI_Main.setExit(null);
        }
    }

    public bool isActive() {
        return this.gameObject.active;
    }

    //////////////////////////////////////////////////////////////////////////////
    //	Init
    void Start() {
        // The shop opens on the weapon tab, so its button starts disabled before the first Update.
        btn_weapon_change.controlIsEnabled = false;
    }   
	
    /// <summary>
    /// Skipped when t_deactive_left is unassigned, and then everything stays where it was.
    /// </summary>
    public void set_Init() {
        if (t_deactive_left != null) {
            t_ui_left.position = t_deactive_left.position;		
			list_weapon.transform.position = t_deactive_right.position;
			list_equip.transform.position = t_deactive_right.position;
			list_etc.transform.position = t_deactive_right.position;
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    //	Main	:: 화면 보정 / 각 오프젝트에 대한 Update 처리
    void Update() {
        //..
        UI_Main main = UI_Main.instance;
        // Runs every frame while active, so a change to shop_index from a tab button is applied on
        // the next frame.
        ST_PLAYER my_data = UserData.instance.my_data;

        label_price.Text = "" + my_data.sp;

        //..
        //	화면 조정 시스템
        set_Position();

        //	Tab 버튼 활성화 비활성화
        switch(shop_index) {
            case TYPE_WEAPON:
                // Enabled and active states are written only when they differ, so repeated frames
                // cause no extra SetActiveRecursively calls.
                if (btn_weapon_change.controlIsEnabled != false)
                    btn_weapon_change.controlIsEnabled = false;
                if (btn_equip_change.controlIsEnabled != true)
                    btn_equip_change.controlIsEnabled = true;
                if (btn_etc_change.controlIsEnabled != true)
                    btn_etc_change.controlIsEnabled = true;
                //..
                if (list_weapon.gameObject.active != true)
                    list_weapon.gameObject.SetActiveRecursively(true);
                if (list_equip.gameObject.active != false)
                    list_equip.gameObject.SetActiveRecursively(false);
                if (list_etc.gameObject.active != false)
                    list_etc.gameObject.SetActiveRecursively(false);
                break;
            case TYPE_EQUIP:
                if (btn_weapon_change.controlIsEnabled != true)
                    btn_weapon_change.controlIsEnabled = true;
                if (btn_equip_change.controlIsEnabled != false)
                    btn_equip_change.controlIsEnabled = false;
                if (btn_etc_change.controlIsEnabled != true)
                    btn_etc_change.controlIsEnabled = true;
                //..
                if (list_weapon.gameObject.active != false)
                    list_weapon.gameObject.SetActiveRecursively(false);
                if (list_equip.gameObject.active != true)
                    list_equip.gameObject.SetActiveRecursively(true);
                if (list_etc.gameObject.active != false)
                    list_etc.gameObject.SetActiveRecursively(false);
                break;
            case TYPE_ETC:
                if (btn_weapon_change.controlIsEnabled != true)
                    btn_weapon_change.controlIsEnabled = true;
                if (btn_equip_change.controlIsEnabled != true)
                    btn_equip_change.controlIsEnabled = true;
                if (btn_etc_change.controlIsEnabled != false)
                    btn_etc_change.controlIsEnabled = false;
                //..
                if (list_weapon.gameObject.active != false)
                    list_weapon.gameObject.SetActiveRecursively(false);
                if (list_equip.gameObject.active != false)
                    list_equip.gameObject.SetActiveRecursively(false);
                if (list_etc.gameObject.active != true)
                    list_etc.gameObject.SetActiveRecursively(true);
                break;
       }

    }

    //////////////////////////////////////////////////////////
    //	화면보정
    void set_Position() {
        //
        UI_Main main = UI_Main.instance;
        
        // Only the selected list is animated toward t_active_right; the others jump straight to
        // t_deactive_right.
        Transform t_weapon = list_weapon.transform;
        Transform t_equip = list_equip.transform;
        Transform t_etc = list_etc.transform;

        switch(shop_index) {
            case TYPE_WEAPON:
                set_Position(t_active_right, t_weapon, false);		//	무기
                set_Position(t_deactive_right, t_equip, true);		//	장비
                set_Position(t_deactive_right, t_etc, true);        //  소모품
                break;
            case TYPE_EQUIP:
                set_Position(t_deactive_right, t_weapon, true);
                set_Position(t_active_right, t_equip, false);
                set_Position(t_deactive_right, t_etc, true); 
                break;
            case TYPE_ETC:
                set_Position(t_deactive_right, t_weapon, true);
                set_Position(t_deactive_right, t_equip, true);
                set_Position(t_active_right, t_etc, false); 
                break;
        }
        set_Position(t_active_left, t_ui_left, false);
    }

    /// <summary>
    /// The animated path moves 20% of the remaining distance per call and stops once within one
    /// unit, without snapping. E.g. a gap of 10 becomes 8, then 6.4, and shrinks by a factor of 0.8
    /// each frame.
    /// </summary>
    public void set_Position(Transform src, Transform tgt, bool is_immediate) {
        if (is_immediate) {
            if (src.position != tgt.position) {
                tgt.position = src.position;
            }
        }
        else {
            float dist = Vector3.Distance(src.position, tgt.position);

            if (dist > 1f) {
                tgt.position = Vector3.Lerp(tgt.position, src.position, 0.2f);
            }
        }
    }

    //
    // When click the button "SHOP" at the top of screen, set a creation of shop.
    //	상점버튼 클릭시 상점에 대한 생성
    public void set_Shop() {
        //
        //	[무기] 한번 생성 후 더이상 갱신하지 않는 방식으로 처리
        if (list_weapon.Count == 0) {
            // Each list is filled only while empty, so later calls leave existing rows and their
            // check or sold-out marks untouched.
            ST_WEAPON[] st = UserData.instance.get_ShopLIst_SpWeapon();
            for (int i = 0; i < st.Length; i++) {
                Transform t = list_weapon.CreateItem(item_sp_weapon, i).transform;
                //..
                Item_Weapon item = t.transform.Find("script").GetComponent<Item_Weapon>();
                item.set_Weapon(st[i], Item_Weapon.SHOP_TYPE_SP);
            }
        }

        //
        //	[장비] 한번 생성 후 더이상 갱신하지 않는 방식으로 처리
        if (list_equip.Count == 0) {
            ST_EQUIP[] es = UserData.instance.get_ShopList_SpEquip();
            for (int i = 0; i < es.Length; i++) {
                Transform t = list_equip.CreateItem(item_sp_equip, i).transform;
                Item_Equip item = t.transform.Find("script").GetComponent<Item_Equip>();
                item.set_Costume(es[i], true);
            }
        }

        //
        //	[소모품] 한번 생성 후 더이상 갱신하지 않는 방식으로 처리
        if (list_etc.Count == 0) {
            // The supply list always gets exactly three rows, indexed 0 to 2, for
            // Item_Etc.set_Etc.
            for (int i = 0; i < 3; i++) {
                Transform t = list_etc.CreateItem(item_sp_etc).transform;
                Item_Etc item = t.Find("script").GetComponent<Item_Etc>();
                item.set_Etc(i);
            }
        }
        //..
        isSetting = true;
    }


    ///////////////////////////////////////////////////////
    //	수동 처리 함수

    //
    //	무기 구입 대화상자
    public void btn_Weapon() {
        //예외처리
        UI_Main main = UI_Main.instance;

        if (is_DisplayPanel())
            return;
        //..
        Transform t = list_weapon.LastClickedControl.transform.parent;
        // The clicked control is a child of the row, so its parent holds the "check" and "soldout"
        // sprites and the ST_WEAPON data. Either sprite playing "ON" makes the click do nothing.
        Transform t_check = t.Find("check");
        UVAnimation curAnim = t_check.GetComponent<PackedSprite>().GetCurAnim();
        if (curAnim.name == "ON")
            return;
        //.. 구매완료
        Transform t_soldout = t.Find("soldout");
        curAnim = t_soldout.GetComponent<PackedSprite>().GetCurAnim();
        if (curAnim.name == "ON")
            return;

        //
        main.snd_equip.Play();

        ST_WEAPON s_weapon = t.GetComponent<ST_WEAPON>();
        // Ids from 30000 up open the cash-charge panel, not a purchase dialog for the item itself.
        if (s_weapon.id < 30000) {
            UI_Item.view(true, true, s_weapon.id);
        }
        else {
            UI_Item_Cash.view(true);
        }
        //
    }

    //
    //
	//	장비 구입 대화상자
    public void btn_Equip() {
         //예외처리
        UI_Main main = UI_Main.instance;

        if (is_DisplayPanel())
            return;

        Transform t = list_equip.LastClickedControl.transform.parent;
        Transform t_check = t.Find("check");
        UVAnimation curAnim = t_check.GetComponent<PackedSprite>().GetCurAnim();
        if (curAnim.name == "ON")
            return;
        //.. 구매완료
        Transform t_soldout = t.Find("soldout");
        curAnim = t_soldout.GetComponent<PackedSprite>().GetCurAnim();
        if (curAnim.name == "ON")
            return;

        //..
        main.snd_equip.Play();

        // The equipment version reads ST_EQUIP from the row and passes false to UI_Item as its
        // second argument.
        ST_EQUIP s_equip = t.GetComponent<ST_EQUIP>();
        if (s_equip.id < 30000) {
            UI_Item.view(true, false, s_equip.id);
        }
        else {
            UI_Item_Cash.view(true);
        }
        //
    }

    //
    //
	//	소모품(보급품) 구입 대화상자
    public void btn_Etc() {
        //예외처리
        UI_Main main = UI_Main.instance;

        if (is_DisplayPanel())
            return;
        //..
        Transform t = list_etc.LastClickedControl.transform.parent;
        //..
        main.snd_equip.Play();

        //
        Item_Etc item = t.Find("script").GetComponent<Item_Etc>();
        // Supply rows handle their own purchase through Item_Etc.
        item.list_Click();
    }

    //	Tab Btn Processing
    public void btn_Weapon_Change() {
        // Only the index changes here; Update moves the lists and toggles the tab buttons on the
        // following frames.
        shop_index = TYPE_WEAPON;
        UI_Main.instance.snd_check.Play();
    }
    public void btn_Equip_Change() {
        shop_index = TYPE_EQUIP;
        UI_Main.instance.snd_check.Play();
    }
    public void btn_Etc_Change() {
        shop_index = TYPE_ETC;
        UI_Main.instance.snd_check.Play();
    }

    //
    //	다른 대화 상자(창)이 나타났는가를 검사한다.
    public bool is_DisplayPanel() {
        //	Item Confirm
        if (UI_Item.instance != null)
            return true;
        //	Cash Confirm
        if (Popup_Cash.instance != null)
            return true;
        //	UI_Popup
        if (UI_Popup.instance != null) {
            return true;
        }
        //	Loading	:: Shop
        if (LoadingBar.instance != null) {
            return true;
        }
        // Returns true when any of the item dialog, the cash popup, a generic popup or the loading
        // bar exists.
        return false;
    }

    //
    //
    //	인벤토리 보기
    public void btn_Inventory() {
        UI_Main main = UI_Main.instance;
        main.snd_equip.Play();

        // The shop is hidden first, then the inventory opens with the same return panel.
        UI_Shop.view(false, false, 0);
        UI_Inventory.view(true, true);
        UI_Inventory.instance.set_Init();
        UI_Inventory.instance.panel_pre = this.panel_pre;

        //	방 정보 갱신 후, 이동
        if (panel_pre == UI_Room.instance.panel) {
            // When the shop was opened from a room, the player's status there becomes 3. All other
            // fields sent to the server are -1.
            ST_ROOM my_room = UserData.instance.room_data;
            Net net = UserData.instance.net;
            UI_Room.instance.set_MySatus(3);
            net.send_RoomInfoChange_Ex(my_room.ID, -1, -1, -1, -1, 3, -1, -1, -1);
        }
    }

    //
    //
    //	캐쉬 구매 사이트
    public void btn_Cash() {
        UI_Main main = UI_Main.instance;
        main.snd_equip.Play();

        UI_Shop.view(false, false, -1);
        UI_Cash.view(true, true, -1);
        UI_Cash.instance.set_Init();
        UI_Cash.instance.panel_pre = this.panel_pre;

        //	방 정보 갱신 후, 이동
        if (panel_pre == UI_Room.instance.panel) {
            // Same as the inventory path, with status 4 for the cash screen.
            ST_ROOM my_room = UserData.instance.room_data;
            Net net = UserData.instance.net;
            UI_Room.instance.set_MySatus(4);
            net.send_RoomInfoChange_Ex(my_room.ID, -1, -1, -1, -1, 4, -1, -1, -1);
        }
    }

	//
	//	버튼 : 나가기
    public void btn_Exit() {
        UI_Main main = UI_Main.instance;
        main.snd_check.Play();

        // With a return panel that is neither the lobby nor the room, the shop simply closes.
        UI_Shop.view(false, false, 0);
        //
        if (panel_pre == UI_Lobby.instance.panel) {
            UI_Lobby.view(true);
        }
        else if (panel_pre == UI_Room.instance.panel) {
            // Back in the room, the player's status is reset to 0 and the server is told before
            // the room is shown.
            UI_Room.instance.set_MySatus(0);
            UserData.instance.net.send_RoomInfoChange_Ex(UserData.instance.room_data.ID, -1, -1, -1, -1, 0, -1, -1, -1);
            UI_Room.view(true, true);
        }
    }

    //
    //
    void Awake() {
        txt_title.Text = Language.getStr("TXT_SPSHOP_TITLE");
    }
}
