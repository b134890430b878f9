/*
 * Shows a cash-charge panel as a single instance: view(true) builds it from a prefab, gives each
 * button one charge package and registers the exit handler, and view(false) destroys it. Pressing
 * a package hands the ST_PRICE that init copied onto that button to Popup_Cash. When set_Receive
 * gets a reply with flag 227 or 228 whose game id falls in the 90000 range, it shows a success
 * popup, clears the stored pending-purchase keys, requests fresh user info and closes the panel.
 */
using UnityEngine;

public class UI_Item_Cash : MonoBehaviour {
    /// <summary>
    /// The one live panel; null means closed, and view, btn_Select and btn_Exit test it before
    /// doing anything.
    /// </summary>
    public static UI_Item_Cash instance = null;

    public UIPanel panel;
    //////////////////////////////
    //	Button
    public UIButton[] btn;

    public SpriteText txt_title;

    ///////////////////////////////////////////////////////////
    //	외부접속 처리
    //
    public static void view(bool isflag) {
        // A second open is ignored while an instance exists. Closing destroys the whole panel
        // object, so the next open instantiates a fresh prefab and runs init again.
        if (isflag) {
            if (instance != null)
                return;
            //
            GameObject prefab = (GameObject)GameObject.Instantiate(Resources.Load("panel/lobby_itembuy_cash"));
            instance = prefab.transform.Find("script").GetComponent<UI_Item_Cash>();
            instance.init();

            instance.panel.BringIn();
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
    public void init() {
        // Buttons and charge entries are paired by index, so the charge list needs at least as
        // many entries as btn has elements.
        ST_PRICE[] st_price = UserData.instance.get_ShopList_CashCharge();

        //Daily 무료 제공 대비 기준점
        int _day_set = 0;
        int _cash_set = 0;

        for (int i = 0; i < btn.Length; i++) {
            Transform t = btn[i].transform;

            //
            ST_PRICE st = btn[i].gameObject.AddComponent<ST_PRICE>();
            st.set(st_price[i]);

            // The first package sets the base rate that every button's sold and bonus figures are
            // measured against.
            if (i == 0) {
                _day_set = st.days;
                _cash_set = st.cash;
            }
            //
            t.Find("img_back").GetComponent<PackedSprite>().PlayAnim(i);
            // days is shown divided by 100 with two decimals, e.g. 499 becomes 4.99.
            t.Find("txt_price").GetComponent<SpriteText>().Text = string.Format("{0:F2}", st.days / 100f);
            t.Find("icon").GetComponent<PackedSprite>().PlayAnim(1);
            // Integer math, e.g. base days 100 and cash 1000 with a package of days 500 and cash
            // 5500: sold shows 500/100*1000 = 5000 and bonus shows 5500-5000 = 500.
            t.Find("txt_sell").GetComponent<SpriteText>().Text = "" + st.days / _day_set * _cash_set;
            t.Find("txt_bonus").GetComponent<SpriteText>().Text = "" + (st.cash - st.days / _day_set * _cash_set);
            Debug.Log("== " + st.days + "," + _day_set + "," + _cash_set);
            Debug.Log("== " + st.days / _day_set * _cash_set);
            Debug.Log("== " + (st.cash - st.days / _day_set * _cash_set));
            //
            btn[i].SetValueChangedDelegate(btn_Select);
        }
    }

    //
    //
    public ST_PRICE get_PriceData(int item_id) {
        // Linear search over the ST_PRICE components on the cash price object; the first match
        // wins and null comes back when no id matches.
        ST_PRICE[] st_arr = UserData.instance.price_cash_item.GetComponents<ST_PRICE>();
        for (int i = 0; i < st_arr.Length; i++) {
            if (st_arr[i].id == item_id)
                return st_arr[i];
        }
        return null;
    }

    //
    //
    public string get_Sale(int id, int ind) {
        // Price ids are item id times 10 plus an option index, so option ind is compared against
        // option 0 of the same item. The result is empty unless the option gives more cash than
        // the base rate, and "ERROR" when the option has no price entry.
        string _val = string.Empty;
        //
        ST_PRICE st_1 = Constant.get_DataPrice(id * 10);
        ST_PRICE st_2 = Constant.get_DataPrice(id * 10 + ind);
        if (st_2 == null) {
            Debug.Log("ERROR DATA NOT FOUND!!!");
            return "ERROR";
        }

        //	30일 정도의 기준점을 참조한다
        int val_1 = st_1.cash * (st_2.days / st_1.days);
        int val_2 = st_2.cash;

        int _sale = Mathf.RoundToInt((float)(100 * val_2) / (float)val_1) - 100;
        // Values of 1000 or more and anything not above zero leave the label empty.
        if (_sale < 1000 && _sale > 0) {
            _val = "+" + _sale + "%";
        }
        //
        return _val;
    }

    public void btn_Select(IUIObject obj) {
        if (instance == null)
            return;

        UI_Main.instance.snd_check.Play();
        UI_Main main = UI_Main.instance;
        Net net = UserData.instance.net;
        ST_PLAYER tPlayer = UserData.instance.my_data;
        UIButton btn = (UIButton)obj;

        ST_PRICE tPrice = btn.GetComponent<ST_PRICE>();
        Popup_Cash.view(true, tPrice);
    }

    ///////////////////////////////////////////////////////////
    //	예외처리
    public void btn_Exit() {
        if (instance == null)
            return;

        UI_Main.instance.snd_no.Play();
        view(false);
    }

    ///////////////////////////////////////////////////////////
    //	패킷 정보
    public void set_Receive(int flag, byte[] data) {
        if (flag != 227 && flag != 228)
            return;


        //
        ST_PRICE st = Constant.get_DataPrice(Net.readInt(data, 0));
        //
        LoadingBar.view(false);

        // The loading bar is already hidden, so any other game id leaves the panel open without a
        // message.
        if (st.game_id / 10000 == 9) {
            UI_Popup.view(0, "Success", Language.getStr("BUY_CASH"));
            PlayerPrefs.SetInt("BUYITEM", 0);
            PlayerPrefs.SetString("BUYITEM_BILL", null);

            //
            UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
            view(false);
        }
    }

    void Awake() {
        txt_title.Text = Constant.TXT("TXT_CASH_TITLE");
    }
}
