/*
 * Shows a purchase panel for a skill bundle and handles the purchase, in the same way as the bomb
 * panel. The static view builds the panel once for a non-null price. It also registers btn_Exit
 * with UI_Main as the back-button handler, and closing clears that handler. btn_Ok checks the
 * user's cash against the price, then either opens the cash popup or sends a buy-item request
 * behind a five-second loading bar. set_Receive reacts to flag 227 by closing the panel, asking
 * for fresh user info and showing a purchase message.
 */
using UnityEngine;

public class Info_Shop_Skill : MonoBehaviour
{
	public static Info_Shop_Skill instance = null;
	public UIPanel panel;
	public ST_PRICE st_price;
	public SpriteText txt_price;
	public SpriteText txt_info;
	public SpriteText txt_title;

	public static void view(ST_PRICE price)
	{
		if(price != null)
		{
			// An open panel keeps its price. A second call neither rebuilds the panel nor
			// registers a new handler.
			if(instance != null)
				return;
			
			GameObject obj = GameObject.Instantiate( Resources.Load("panel/info_shop_skill") ) as GameObject;
			instance = obj.transform.Find("script").GetComponent<Info_Shop_Skill>();
			instance.st_price.set( price );
			instance.init();
			instance.txt_price.Text = price.cash + "";
			instance.panel.BringIn();
            //백버튼 처리
            UI_Main.setExitPopUp(new delegateExitView(instance.btn_Exit));
        }
		else
		{
			if(instance == null)
				return;
			
			instance.panel.Dismiss();
			GameObject.DestroyImmediate(instance.panel.gameObject);
			instance = null;
            //백버튼 처리 팝업창으로 
            UI_Main.setExitPopUp(null);
        }
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/**
	 * 내용 구성 스킬 SKU
		(SP 1000)
		(SP 7000)
		(SP 20000)
 	*/
	void init()
	{
		// The three ids share one title, and each sets its own info text. Any other id leaves both
		// text fields as they were in the prefab.
		switch(st_price.id)
		{
		case 700100: // (SP 1000)
			txt_title.Text = Constant.TXT("help_skill_title", "SKILL") ;
			txt_info.Text =  Constant.TXT("TXT_MSG_SKILL_ITEMS", "[#FFFF00FF]구입시 모든 스킬과 SP가 지급됩니다.\n\n[#FFFFFFFF]- 모든 스킬 10개씩 지급(총 90개)\n- 1000 SP지급") ;
			break;
		case 700110: // (SP 7000)
			txt_title.Text =  Constant.TXT("help_skill_title", "SKILL") ;
			txt_info.Text = Constant.TXT("TXT_MSG_SKILL_ITEMM", "[#FFFF00FF]구입시 모든 스킬과 SP가 지급됩니다.\n\n[#FFFFFFFF]- 모든 스킬 50개씩 지급(총 450개)\n- 7000 SP지급") ;
			break;
		case 700120: // (SP 20000)
			txt_title.Text = Constant.TXT("help_skill_title", "SKILL") ;
			txt_info.Text =  Constant.TXT("TXT_MSG_SKILL_ITEML", "[#FFFF00FF]구입시 모든 스킬과 SP가 지급됩니다.\n\n[#FFFFFFFF]- 모든 스킬 100개씩 지급(총 900개)\n- 20000 SP지급") ;
			break;	
		}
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
			
			// Worked example: cash 200 and price 500 put 300 into the MOVE_CASH message.
			string str = string.Format(Language.getStr("MOVE_CASH") , "" +(price - cash));
			UI_Popup.view( new EZValueChangedDelegate(ui.popup_CashWindow) , "-NOTICE-" ,str );
			view(null);
            UI_Main.instance.snd_check.Play();
            return;
		}
		
		//send
		UserData.instance.net.send_Buy_Item(st_price.id, null);
		LoadingBar.view(5.0f);
        UI_Main.instance.snd_yes.Play();
    }
	
	public void btn_Exit()
	{
		// This guard lets the back-button handler run safely after the panel has already closed.
		if(Info_Shop_Skill.instance == null)
			return;
        UI_Main.instance.snd_no.Play();
        view(null);
	}

	public void set_Receive(int flag , byte[] data)
	{
		const int F_BUY_ITEM = 227;

		// Replies with any other flag are ignored. The panel and loading bar then stay as they
		// are.
		if(flag == F_BUY_ITEM)
		{
			LoadingBar.view(false);
			view (null);

			// User info is requested again so the cash and skill counts reflect the purchase.
			UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);
			MessageError.view(true , Constant.TXT("BUY_CASH" , "구매되었습니다"));
		}
	}
}
