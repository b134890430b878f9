/*
 * Panel for buying a game-item pack. Awake fills the price from Constant.SC_ITEM, along with the
 * title and description. btn_Ok sends the request and shows a five-second loading bar. set_Receive
 * handles reply 151: it requests fresh user info, closes this panel, and passes the nine counts
 * read from the reply to Info_Shop_Item.
 */
using UnityEngine;

public class Info_Shop_ItemBuy : MonoBehaviour
{
    public UIPanel panel;
    public SpriteText txt_price;
    public SpriteText txt_title;
    public SpriteText txt_desc;

    public static Info_Shop_ItemBuy instance = null;

    public static void view(bool isflag)
    {
        if (isflag)
        {
            if (instance != null)
                return;

            GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_shop_itembuy"));
            instance = obj.transform.Find("script").GetComponent<Info_Shop_ItemBuy>();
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
        txt_price.Text = "" + Constant.SC_ITEM;
        txt_title.Text = Constant.TXT("TXT_SHOP_ITEMBUY_TITLE");
        txt_desc.Text = Constant.TXT("TXT_SHOP_ITEMBUY_DESC");
    }

    public void set_Receive(int flag, byte[] data)
    {
        switch (flag)
        {
            case 151:
                UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
                view(false);

                Debug.Log("[RCV] PK_ITEM_GAME !!");
                {
                    // The payload holds nine ints at byte offsets 0, 4, ... 32, so it needs at
                    // least 36 bytes. They follow the item-kind order Info_Shop_Item expects.
                    int[] ary = new int[9];
                    for (int i = 0 ; i < 9 ; i++)
                    {
                        ary[i] = Net.readInt(data, i * 4);
                    }
                    
                    Info_Shop_Item.view(ary);
                }

                LoadingBar.view(false);
                break;
        }
    }

    public void btn_Ok()
    {
        UserData.instance.net.send_BuyItem_Buf();

        LoadingBar.view(5.0f);

        UI_Main.instance.snd_yes.Play();
    }

    public void btn_Exit()
    {
        view(false);
        UI_Main.instance.snd_no.Play();
    }
}
