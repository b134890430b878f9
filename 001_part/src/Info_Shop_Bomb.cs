/*
 * Shows a purchase panel for one price entry and handles the purchase. The static view opens the
 * panel when given a price and closes it when given null, keeping at most one panel in the static
 * instance. btn_Ok either sends the purchase request or, when the user's cash is too low, points
 * the user to the cash window. set_Receive takes the server reply, closes the panel and shows the
 * reward effect.
 */
using UnityEngine;

public class Info_Shop_Bomb : MonoBehaviour
{
	public static Info_Shop_Bomb instance = null;
	public UIPanel panel;
	public ST_PRICE st_price;
	public SpriteText txt_price;
	public SpriteText txt_info;
	public SpriteText txt_title;
	public SpriteText txt_notice;

	public static void view(ST_PRICE price)
	{
		if(price != null)
		{
			// A second open call while a panel exists is ignored, so the first price stays shown.
			if(instance != null)
				return;
			
			GameObject obj = GameObject.Instantiate( Resources.Load("panel/info_shop_bomb") ) as GameObject;
			instance = obj.transform.Find("script").GetComponent<Info_Shop_Bomb>();
			instance.st_price.set( price );
			instance.txt_price.Text = price.cash + "";
			instance.init();
			instance.panel.BringIn();
		}
		else
		{
			// Closing when no panel is open does nothing.
			if(instance == null)
				return;

			instance.panel.Dismiss();
			GameObject.DestroyImmediate(instance.panel.gameObject);
			// Clearing the reference lets the next view call build a fresh panel.
			instance = null;
		}
	}
	// Use this for initialization
	void Start ()
	{
        txt_title.Text = Language.getStr("TXT_SHOP_BOMB_TITLE");
        txt_notice.Text = Language.getStr("TXT_SHOP_BOMB_NOTICE"); 

    }
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void btn_Ok()
	{
		UI_Main ui = UI_Main.instance;

		int cash = UserData.instance.my_data.cash;
		int price = st_price.cash;
		//돈이 없으면 캐쉬창 팝업
		if(cash < price)
		{
			// ns.6 : 인앱 결제 사용 가능여부 체크
			if(UI_Cash.checkInappPurchase() == false)
				return;
			
			string str = string.Format(Language.getStr("MOVE_CASH") , "" +(price - cash));
			UI_Popup.view( new EZValueChangedDelegate(ui.popup_CashWindow) , "-NOTICE-" ,str );
			view(null);
            UI_Main.instance.snd_check.Play();
            return;
		}

		//send
		UserData.instance.net.send_Buy_Bomb(st_price.id);
		LoadingBar.view(5.0f);
        UI_Main.instance.snd_yes.Play();
    }

	public void btn_Exit()
	{
		if(Info_Shop_Bomb.instance == null)
			return;
        UI_Main.instance.snd_no.Play();
        view(null);
	}

	public void init()
	{
		// Any other id leaves txt_info as it was in the prefab.
		switch(st_price.id)
		{
		case 700000:
			txt_info.Text = Constant.TXT("MSG_SHOP_BOMB_1" , "- SP 500~20000\n- 1일짜리 무기 또는 장비\n- 스킬 10개 (종류는 랜덤)");
			break;
		case 700010:
			txt_info.Text = Constant.TXT("MSG_SHOP_BOMB_2" , "- SP 1000~40000\n- 1일짜리 무기 또는 장비\n- 스킬 20개 (종류는 랜덤)");
			break;
		case 700020:
			txt_info.Text = Constant.TXT("MSG_SHOP_BOMB_3" , "- SP 2500~100000\n- 1일짜리 무기 또는 장비\n- 스킬 50개 (종류는 랜덤)");
			break;	
		}
	}
	
	public void set_Receive(int flag , byte[] data)
	{
		const int F_BUY_BOMB = 228;

		if(flag == F_BUY_BOMB)
		{
			// The loading bar started in btn_Ok is closed before the panel is destroyed.
			LoadingBar.view(false);
			view (null);

			// The reply holds int values at byte offsets 4 and 8, which are passed to the effect
			// panel as SP and item id.
			int sp = Net.readInt(data , 4);
			int item_id = Net.readInt(data , 8);
	
			Info_Shop_Bomb_Effect.view(true , sp , item_id);

			UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
		}
	}
}
