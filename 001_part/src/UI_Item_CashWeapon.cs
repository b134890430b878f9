/*
 * Shows a single-instance purchase panel for one cash-priced weapon or item, with one button per
 * price option. view(true) instantiates the prefab, and init attaches an ST_PRICE copy of each
 * option to its button. set_Screen then fills the side bar and hides the buttons when the player's
 * rank is below the item's level. A button either sends a buy request or, when cash is short,
 * points the player to the cash window and closes. The server reply reaches set_Receive, which
 * records the purchase, marks the row in UI_Cash and offers to equip the item through popup_Select
 * before closing the panel.
 */
using UnityEngine;

public class UI_Item_CashWeapon : MonoBehaviour {
    public static UI_Item_CashWeapon instance = null;

    public UIPanel panel;
    //////////////////////////////
    //	Button
    public SpriteText msg_title;
    public UIButton[] btn;
    public PackedSprite img_back_main;

    //	SideBar
    public Transform t_weapon;
    public SpriteText txt_info;
    public SpriteText item_description;

    public ST_WEAPON st_weapon;
    public PackedSprite img_level;
    public SpriteText txt_level;

    /// <summary>
    /// Holds the notice shown when the rank is too low; set_Screen hides it when buying is allowed.
    /// </summary>
    public Transform not_sell;
    public SpriteText txt_notice_back;

    ///////////////////////////////////////////////////////////
    //	외부접속 처리
    //
    public static void view(bool isflag, bool isWeapon, int select_id) {
        // init must run before set_Screen, because set_Screen reads the same option prices and
        // hides the buttons init just wired. Closing destroys the panel, so each open builds a
        // fresh copy.
        if (isflag) {
            if (instance != null)
                return;
            //
            GameObject prefab = (GameObject)GameObject.Instantiate(Resources.Load("panel/lobby_itembuy_cashitem"));
            instance = prefab.transform.Find("script").GetComponent<UI_Item_CashWeapon>();
            instance.init(isWeapon, select_id);

            instance.panel.BringIn();
            instance.set_Screen(select_id);
            UI_Main.setExitPopUp(instance.btn_Exit);
        }
        else {
            if (instance != null) {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;
                //
                UI_Main.setExitPopUp(null);
            }
        }
    }

    ////////////////////////////////////////////////////
    //	Init
    //
    public void init(bool isWeapon, int id) {
        // Button i gets price id id*10 + i, e.g. item 5012 with three buttons uses prices 50120,
        // 50121 and 50122.
        for (int i = 0; i < btn.Length; i++) {
            Transform t = btn[i].transform;
            ST_PRICE st = Constant.get_DataPrice(id * 10 + i);

            ST_PRICE _st = btn[i].gameObject.AddComponent<ST_PRICE>();
            _st.set(st);
            //
            t.Find("txt_price").GetComponent<SpriteText>().Text = "" + _st.cash;
            btn[i].SetValueChangedDelegate(btn_Select);
        }
    }

    ////////////////////////////////////////////////////
    //	Set Screen
    //
    private void set_Screen(int id) {
        // The level gate uses option 0 of the item (id*10): with rank 3 and item_level 5, every
        // button is hidden and the message names grade 5.
        ST_WEAPON st = UserData.get_WeaponId(id);
        st_weapon.init(st);
        set_Weapon(st);

        img_back_main.PlayAnim(st.type_slot);

        //
        int my_rank = UserData.instance.my_data.get_Rank();
        int _level = UserData.instance.get_Price(id * 10).item_level;
        if (my_rank < _level) {
            //
            for (int i = 0; i < btn.Length; i++) {
                btn[i].gameObject.SetActiveRecursively(false);
            }
            txt_level.Text = string.Format(Constant.TXT("MSG_SHOP_UNABLE_TO_BUY", "{0}이상부터 구입가능한 무기(장비)로, 현재 계급으로는 구입이 불가능합니다. 계급을 상승시킨 후 구입을 시도해 주세요"), Data.grade[_level].getName());
        }
        else {
            not_sell.gameObject.SetActiveRecursively(false);
        }
        //
        ST_PRICE tp_check = UserData.instance.get_Price(st.id * 10);
        // The badge plays "OFF" for a missing price or a level of zero or below, and otherwise
        // plays the animation whose index is the level.
        if (tp_check == null || tp_check.item_level <= 0) {
            img_level.PlayAnim("OFF");
        }
        else if (tp_check.item_level > 0) {
            img_level.PlayAnim(tp_check.item_level);
        }
    }

    /// <summary>
    /// The four branches pick which status rows are shown: none for "CASH" and grenades, only power
    /// for knives, and all six for other weapons. Stats are divided by 100 for the progress bars,
    /// so a damage_max of 75 fills 0.75.
    /// </summary>
    public void set_Weapon(ST_WEAPON w) {
        if (w == null)
            return;

        t_weapon.Find("icon_cash").GetComponent<PackedSprite>().PlayAnim(w.name);
        msg_title.Text = w.name;
        Transform t_status = t_weapon.Find("status");

        if (w.name == "CASH") {
            t_status.gameObject.SetActiveRecursively(false);
            txt_info.Text = Language.getStr("CASH");
            msg_title.Text = Language.getStr("NAME_CASH");
        }

        else if (w.type_weapon == Constant.TYPE_KNIFE) {
            // The whole status block is hidden first and then only the power row is switched back
            // on.
            t_status.gameObject.SetActiveRecursively(false);
            Transform t = t_weapon.Find("status/power");
            t.gameObject.SetActiveRecursively(true);
            t.GetComponent<SpriteText>().Text = Language.getStr("Power");
            t.Find("info").GetComponent<UIProgressBar>().Value = w.damage_max / 100f;
            txt_info.Text = string.Empty;
        }
        else if (w.type_weapon == Constant.TYPE_GRENADE) {
            // Only these two grenade names set txt_info; any other grenade keeps whatever text was
            // there before.
            if (w.name == "M67_Grenade") {
                txt_info.Text = Language.getStr("GRENADE");
            }
            if (w.name == "FLASH BANG") {
                txt_info.Text = Language.getStr("FLASHBANG");
            }
            t_status.gameObject.SetActiveRecursively(false);
        }
        else {
            t_status.gameObject.SetActiveRecursively(true);
            t_weapon.Find("status/magazine").GetComponent<SpriteText>().Text = Language.getStr("Magazine");
            t_weapon.Find("status/power").GetComponent<SpriteText>().Text = Language.getStr("Power");
            t_weapon.Find("status/pricision").GetComponent<SpriteText>().Text = Language.getStr("Pricision");
            t_weapon.Find("status/recoil").GetComponent<SpriteText>().Text = Language.getStr("Recoil");
            t_weapon.Find("status/rof").GetComponent<SpriteText>().Text = Language.getStr("Rate of fire");
            t_weapon.Find("status/weight").GetComponent<SpriteText>().Text = Language.getStr("Weight");

            // Magazine is shown as clip size over total rounds, e.g. "30/90".
            t_weapon.Find("status/magazine/info").GetComponent<SpriteText>().Text = string.Concat(w.BULLETS_CLIP_MAX, "/", w.BULLETS_CLIP_TOTAL);
            t_weapon.Find("status/power/info").GetComponent<UIProgressBar>().Value = w.damage_max / 100f;
            t_weapon.Find("status/pricision/info").GetComponent<UIProgressBar>().Value = w.aim_init / 100f;
            t_weapon.Find("status/recoil/info").GetComponent<UIProgressBar>().Value = w.speed_aim / 100f;
            t_weapon.Find("status/rof/info").GetComponent<UIProgressBar>().Value = w.speed_shot / 100f;
            t_weapon.Find("status/weight/info").GetComponent<UIProgressBar>().Value = w.speed_add / 100f;
            txt_info.Text = string.Empty;
        }
    }

    //
    //
    public string get_Sale(bool isCash, int id, int ind) {
        // Same ratio as the cash panel's sale label; isCash picks which way it is shown. E.g. base
        // 30 days for 100 and option 90 days for 250: val_1 = 300, and round(25000/300) = 83, so
        // the days branch shows -17% and the cash branch shows nothing.
        string _val = string.Empty;
        //
        ST_PRICE st_1 = Constant.get_DataPrice(id * 10);
        ST_PRICE st_2 = Constant.get_DataPrice(id * 10 + ind);

        //	30일 정도의 기준점을 참조한다
        //	.. 캐쉬에대한 처리
        if (isCash) {
            int val_1 = st_1.cash * (st_2.days / st_1.days);
            int val_2 = st_2.cash;

            int _sale = Mathf.RoundToInt((float)(100 * val_2) / (float)val_1) - 100;
            if (_sale < 1000 && _sale > 0) {
                _val = "+" + _sale + "%";
            }
        }
        //	..일수에 대한 처리 
        else {
            int val_1 = st_1.cash * (st_2.days / st_1.days);  //	기준점
            int val_2 = st_2.cash;		//	판매가

            int _sale = 100 - Mathf.RoundToInt((float)(100 * val_2) / (float)val_1);
            if (_sale < 1000 && _sale > 0) {
                _val = "-" + _sale + "%";
            }
        }
        return _val;
    }

    ///////////////////////////////////////////////////////////
    //	Cash Button
    public void btn_Select(IUIObject obj) {
        if (instance == null)
            return;

        UI_Main.instance.snd_check.Play();
        UI_Main main = UI_Main.instance;
        Net net = UserData.instance.net;
        ST_PLAYER tPlayer = UserData.instance.my_data;
        UIButton btn = (UIButton)obj;
        // Button names must parse as integers, since int.Parse throws before any purchase logic
        // runs.
        int our = int.Parse(btn.name);

        ST_PRICE tPrice = btn.GetComponent<ST_PRICE>();
        //
        if (tPlayer.cash < tPrice.cash) {
            //	For Android Year
            if (UI_Cash.checkInappPurchase() == false) return;
            //..

            string _str = string.Format(Language.getStr("MOVE_CASH"), string.Empty + (tPrice.cash - tPlayer.cash));
            UI_Popup.view(main.popup_CashWindow, "-NOTICE-", _str);
            //
            view(false, false, 0);
        }
        else {
            // The loading bar stays up until set_Receive hides it when the buy reply arrives.
            LoadingBar.view(0.5f);
            net.send_Buy_Item(tPrice.id, null);
        }
    }

    ///////////////////////////////////////////////////////////
    //	예외처리
    public void btn_Exit() {
        if (instance == null)
            return;

        UI_Main.instance.snd_no.Play();
        view(false, false, 0);
    }

    ///////////////////////////////////////////////////////////
    //	인벤토리 (캐릭터)
    //
    public int get_Speed(float val) {
        // Convert stat floats to whole display steps by truncation, e.g. speed 0.25 gives 2 and
        // defense 10 gives 3.
        return (int)(val / 0.1f);
    }
    public int get_Defense(float val) {
        return (int)(val / 3f);
    }
    public int get_HeadShot(float val) {
        return (int)(val / 3f);
    }

    //
    //
    private void set_CashFlow(ST_PRICE data) {
        Popup_Cash.view(true, data);
    }

    //	@Packet Processing	( 인벤토리에서 판매하는 아이템의 구입 )
    //	.. 구입시 인벤토리 반영 처리
    public void set_Receive(int flag, byte[] data) {
        //
        if (flag != 227 && flag != 228)
            return;


        //
        ST_PRICE st = Constant.get_DataPrice(Net.readInt(data, 0));
        //
        LoadingBar.view(false);

        //
        if (st.game_id / 10000 == 5) {
            // Only replies with flag 227 or 228 and a game id between 50000 and 59999 reach this
            // step. The bought price is stored on UI_Cash.instance._buy_price, because
            // popup_Select reads it there after this panel has closed.
            ST_WEAPON tWeapon = UserData.get_WeaponId(st.game_id);

            //	구입하여 구매 이력 기록하기
            UserData.instance.my_data.add_BuyList(st);
            UI_Inventory.instance.add_List(true, tWeapon.id);

            //	캐쉬 진행창 제거 및 구입 마크 온
            Transform p = UI_Cash.instance.list_weapon.LastClickedControl.transform.parent;
            // Plays the check sprite backwards on the row last clicked in UI_Cash's weapon list,
            // the same sprite the shop buttons test for "ON".
            p.Find("check").GetComponent<PackedSprite>().PlayAnimInReverse(0);
            //

            UI_Cash.instance._buy_price = st;

            //	## Auto 착용 선택 Or 인벤토리 사용 예약
            UI_Popup.view(popup_Select, "CASH SHOP", Language.getStr("SHOP_USE"));
            //	## .. ##

            UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
            view(false, false, 0);
        }
    }

    /// <summary>
    /// Game ids in the 10000 or 50000 range go into the weapon slot list by slot type, and all
    /// other ids into the equipment list by costume type. "yes" saves the change and requests a
    /// refresh, any other button only plays a sound, and both close the popup.
    /// </summary>
    public void popup_Select(IUIObject obj) {
        UI_Main main = UI_Main.instance;
        ST_PLAYER my_data = UserData.instance.my_data;
        Net net = UserData.instance.net;

        // When no popup is showing, the click is ignored and nothing is saved.
        if (UI_Popup.instance == null)
            return;
        //
        UIBtnChangePanel btn = (UIBtnChangePanel)obj;
        ST_PRICE _buy_price = UI_Cash.instance._buy_price;

        bool isEquip_Weapon = false;
        if (_buy_price.game_id / 10000 == 1 || _buy_price.game_id / 10000 == 5) {
            isEquip_Weapon = true;
        }
        //
        if (btn.name == "yes") {
            if (isEquip_Weapon) {
                ST_WEAPON tWeapon = UserData.get_WeaponId(_buy_price.game_id);
                my_data.set_Wlist(tWeapon.type_slot, _buy_price.game_id);
            }
            else {
                ST_EQUIP tEquip = UserData.get_CostumeId(_buy_price.game_id);
                my_data.set_Elist(tEquip.type, _buy_price.game_id);
            }

            //	.. save Character	(Minimum Data)
            net.send_UserInfoChange_Ex(my_data);
            net.send_PlayerRefresh(0);
            UI_Main.instance.snd_yes.Play();
        }
        else {
            UI_Main.instance.snd_no.Play();
        }
        UI_Popup.view(false);
    }

    ////////////////////////////////////////////////////
    //	Default
    //
    void Start() {
        // Fills the rank notice text once, when the panel starts.
        txt_notice_back.Text = Constant.TXT("TXT_CASH_NOTICEBACK");
    }
}
