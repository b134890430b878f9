/*
 * Panel for buying a record reset. Awake fills the price from Constant.SC_INIT, the title in
 * English with a fallback text, and the description. btn_Ok opens a confirmation popup with
 * popup_Select as its callback. popup_Select sends the purchase only when the pressed button is
 * named "yes", and closes the popup in both cases. set_Receive handles reply 152: it requests
 * fresh user info, closes the panel and reports success. It also asks for a player refresh when
 * the shop was opened from the room.
 */
using UnityEngine;

public class Info_Shop_Init : MonoBehaviour
{
    public UIPanel panel;
    public SpriteText txt_price;
    public SpriteText txt_title;
    public SpriteText txt_desc;

    public static Info_Shop_Init instance = null;

    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null)
                return;

            GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_shop_init"));
            instance = obj.transform.Find("script").GetComponent<Info_Shop_Init>();
            instance.panel.BringIn();
        }
        else
        {
            if (instance != null)
            {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;
            }
        }
    }

    void Awake()
    {
        txt_price.Text = "" + Constant.SC_INIT;
        txt_title.Text = Constant.TXT("TXT_SHOP_INIT_TITLE", "Reset Recode", LanguageCode.ENGLISH);
        txt_desc.Text = Constant.TXT("TXT_SHOP_INIT_DESC");
    }

    public void set_Receive(int flag, byte[] data)
    {
        switch (flag)
        {
            case 152:
                UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);

                view(false);

                Debug.Log("[RCV] PK_ITEM_INIT !!");
                LoadingBar.view(false);
                MessageError.view(true, Language.getStr("BUY_SHOP_INIT"));

                // nowRoom is true only when the shop is active and was entered from the room
                // panel; only then are the player's item slots refreshed.
                bool nowRoom = (UI_Shop.instance != null && UI_Shop.instance.isActive() && UI_Shop.instance.panel_pre == UI_Room.instance.panel) ? true : false;
                if (nowRoom) UserData.instance.net.send_PlayerRefresh(0); // 아이템 슬롯 갱신
                break;
        }
    }

    public void btn_Ok()
    {
        UI_Main.instance.snd_yes.Play();
        // The confirmation text says that all records are cleared for good and that SP and cash
        // are kept.
        UI_Popup.view(popup_Select, Constant.TXT("TXT_SHOP_INIT_TITLE", "Reset Recode", LanguageCode.ENGLISH), Constant.TXT("MSG_RECORD_RESET", "선택시 모든전적이 초기화되며 복구가 불가능합니다\n(SP 와 CASH 는 보존됩니다)"));
    }

    public void popup_Select(IUIObject obj)
    {
        UI_Main MT = UI_Main.instance;
        ST_PLAYER MD = UserData.instance.my_data;
        Net MN = UserData.instance.net;
        // Does nothing unless a popup is open, so the request cannot be sent after the popup is
        // gone.
        if (UI_Popup.instance == null) return;

        // The callback object is cast to UIBtnChangePanel, and its GameObject name tells the
        // choice.
        UIBtnChangePanel btn = (UIBtnChangePanel)obj;
        if (btn.name == "yes")
        {
            UserData.instance.net.send_BuyItem_Init();

            LoadingBar.view(5.0f);

            UI_Main.instance.snd_yes.Play();
        }
        else
        {
            UI_Main.instance.snd_no.Play();
        }

        UI_Popup.view(false);
    }

    public void btn_Exit()
    {
        view(false);
        UI_Main.instance.snd_no.Play();
    }
}
