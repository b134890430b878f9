/*
 * Panel for buying a codename change. Start fills the field with the current codename and shows
 * the price. That price is "0" when is_FirstUser is true, and Constant.SC_CODENAME otherwise.
 * btn_Ok checks the input, sends the purchase request and shows a five-second loading bar.
 * set_Receive handles reply 153: it requests fresh user info, closes the panel and reports
 * success. It then sets the price label of the last clicked shop entry to SC_CODENAME and asks for
 * a player refresh when the shop was opened from the room.
 */
using UnityEngine;

public class Info_Shop_Codename : MonoBehaviour
{
    public UIPanel panel;
    public UITextField textfiled;
    public SpriteText txt_price;
    public SpriteText txt_title;
    public SpriteText txt_codename;

    public static Info_Shop_Codename instance = null;

    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null)
                return;

            GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_shop_codename"));
            instance = obj.transform.Find("script").GetComponent<Info_Shop_Codename>();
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

    // Use this for initialization
    void Start()
    {
        textfiled.Text = UserData.instance.my_data.codename;
        txt_price.Text = !UserData.instance.my_data.is_FirstUser() ? "" + Constant.SC_CODENAME : "0";
        txt_title.Text = Constant.TXT("TXT_CHANGE_CODENAME_TITLE");
        txt_codename.Text = Constant.TXT("TXT_CHANGE_CODENAME");
    }

    public void btn_Ok()
    {
        // check_StringLen is given a limit of 10; results 0 (empty) and 1 (too long) stop the
        // purchase, and any other value goes on to send it.
        int rtn = UI_Util.check_StringLen(textfiled.Text, 10);
        if (rtn == 0)
        {
            // A warning is shown only when no other popup is open, but the purchase stops either
            // way.
            if (UI_Popup.instance == null)
                UI_Popup.view(0, "--INFO--", Language.getStr("NONE_INPUT"));
            return;
        }
        else if (rtn == 1)
        {
            if (UI_Popup.instance == null)
                UI_Popup.view(0, "--INFO--", Language.getStr("LONG_ID"));
            return;
        }

        UserData.instance.net.send_BuyItem_Nick(textfiled.Text);
        LoadingBar.view(5.0f);
        UI_Main.instance.snd_yes.Play();
    }

    public void btn_Exit()
    {
        view(false);
        UI_Main.instance.snd_no.Play();
    }

    public void set_Receive(int flag, byte[] data)
    {
        switch (flag)
        {
            case 153:
                UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
                view(false);

                LoadingBar.view(false);
                MessageError.view(true, Language.getStr("BUY_SHOP_CODENAME"));

                {
                    // The entry last clicked in the shop's etc list is taken to be this codename
                    // item.
                    Transform tf = UI_Shop.instance.list_etc.LastClickedControl.transform.parent;
                    Item_Etc cs = tf.Find("script").GetComponent<Item_Etc>();
                    cs.txt_price.Text = "" + Constant.SC_CODENAME;
                }

                // nowRoom is true only when the shop is active and its previous panel is the room
                // panel.
                bool nowRoom = (UI_Shop.instance != null && UI_Shop.instance.isActive() && UI_Shop.instance.panel_pre == UI_Room.instance.panel) ? true : false;
                if (nowRoom) UserData.instance.net.send_PlayerRefresh(0); // 아이템 슬롯 갱신
                break;
        }
    }
}
