/*
 * Shows a single purchase popup for one weapon or costume: its stats, a level gate, and one buy
 * button per price row. A buy button checks the player's SP, asks for confirmation, and sends a
 * buy request. When the server replies, set_Receive adds the item to the player's purchase list
 * and the inventory, then offers to equip it through popup_Select. The popup is created and
 * destroyed by view; it reads state from UI_Shop, UI_Inventory and UserData, so those must exist
 * while a purchase is in progress.
 */
using UnityEngine;

public class UI_Item : MonoBehaviour
{
	/// <summary>
	/// Set while the popup exists; view(false, …) destroys the panel and sets this to null.
	/// </summary>
	static public UI_Item instance = null;
    public UIPanel panel;

	public SpriteText msg_title;
	public UIButton[] btn;
	
	public PackedSprite img_back_main;
	
	public Transform t_weapon;
	public Transform t_equip;

	public SpriteText txt_info;
	public SpriteText text_speed, text_head, text_defense;
	public SpriteText item_description;

	public Transform not_sell;
	public PackedSprite img_level;
	public SpriteText txt_level;

	/// <summary>
	/// Price row chosen in btn_Select and read by popup_Buy when sending the buy request.
	/// </summary>
	ST_PRICE _st_price;

	//=====================
	// SpriteText
	//=====================
	public SpriteText text_speed_title;
	public SpriteText text_head_title;
	public SpriteText text_defense_title;
	
	//=====================
	// 초기화, 종료 메소드,
	// view(true, true, 0);
	//=====================
	static public void view(bool isflag, bool isWeapon, int select_id)
	{
	    // Opening shows the popup for select_id; closing dismisses the panel, destroys it, clears
	    // instance and clears the popup exit handler.
	    if( isflag == true)
	    {                     
			// Only one popup can exist at a time: a second open request while one is shown is
			// ignored.
			if (instance != null) return;
			
		    GameObject mg = (GameObject) GameObject.Instantiate(Resources.Load("panel/lobby_itembuy"));
		    instance = mg.transform.Find("script").GetComponent<UI_Item>() ;

			instance.init(isWeapon, select_id);
			instance.panel.BringIn();
			instance.set_Screen(select_id);
            UI_Main.setExitPopUp(instance.btn_Exit);
	    }
	    else
	    {
		    if( instance != null )
		    {
                instance.panel.Dismiss();
                // The panel is destroyed rather than kept, so each opening builds fresh ST_PRICE
                // components in init.
                GameObject.DestroyImmediate(instance.panel.gameObject);
                instance = null;
                UI_Main.setExitPopUp(null);
		    }
	    }
	}
	//=====================
	// 초기화
	//=====================
	public void init(bool isWeapon, int id)
	{
		// Button i is bound to price row id*10 + i, so item 10001 uses rows 100010, 100011, … for
		// its buttons.
		for(int i=0; i<btn.Length; i++)
		{
			Transform t_btn = btn[i].transform;
			// A new ST_PRICE component is added to each button and filled from that row, so
			// btn_Select can read the price straight off the clicked button.
			ST_PRICE data = Constant.get_DataPrice(id*10 + i);
			ST_PRICE price = btn[i].gameObject.AddComponent<ST_PRICE>();
			price.set(data);
			t_btn.Find("icon").GetComponent<PackedSprite>().PlayAnim("SP");
			t_btn.Find("img_back").GetComponent<PackedSprite>().PlayAnim(i);
			t_btn.Find("txt_price").GetComponent<SpriteText>().Text = ""+price.sp;
			t_btn.Find("txt_sell").GetComponent<SpriteText>().Text = "";
			// Button 0 is the base price and shows no discount; each later button shows its
			// discount against row id*10.
			t_btn.Find("txt_sale").GetComponent<SpriteText>().Text = i>0? get_Sale(false, price.game_id, i):"";

			// Every buy button goes to btn_Select, which tells them apart by their ST_PRICE
			// component.
			btn[i].SetValueChangedDelegate(btn_Select);
		}
	}

	//=====================
	// 초기화
	//=====================
	void set_Screen(int id)
	{
		// Ids where id / 10000 is 1 are shown with the weapon layout; all others use the equipment
		// layout.
		bool isWeapon = id/10000 == 1? true:false;
		
		t_weapon.gameObject.SetActiveRecursively(isWeapon);
		t_equip.gameObject.SetActiveRecursively(!isWeapon);

        #region CHECK LEVEL

        if(isWeapon){
            set_Weapon(UserData.get_WeaponId(id));
        }
        else{
            set_Equip(UserData.get_CostumeId(id));
        }

        // When the player's rank is below the item_level of the base price row, all buy buttons
        // are hidden and a message names the required grade; otherwise the not-for-sale overlay is
        // hidden.
        int rank = UserData.instance.my_data.get_Rank();
        int level = UserData.instance.get_Price(id * 10).item_level;
		if (rank < level)
        {
			for (int i = 0; i < btn.Length; i++)
            {
				btn[i].gameObject.SetActiveRecursively(false);
			}
			txt_level.Text = string.Format(Constant.TXT("MSG_SHOP_UNABLE_TO_BUY", "{0}이상부터 구입가능한 무기(장비)로, 현재 계급으로는 구입이 불가능합니다. 계급을 상승시킨 후 구입을 시도해 주세요")
                , Data.grade[level].getName());
		}
		else
		{
			not_sell.gameObject.SetActiveRecursively(false);
		}

        #endregion

        #region SET LEVEL ICON

		if(isWeapon) 
        {
            ST_WEAPON item = UserData.get_WeaponId(id);
            img_back_main.PlayAnim(item.type_slot);

            // The level icon shows "OFF" when there is no base price row or its item_level is 0 or
            // less, and plays the level number otherwise.
            ST_PRICE data = UserData.instance.get_Price(item.id * 10);
            if (data == null || data.item_level <= 0)
            {
                img_level.PlayAnim("OFF");
            }
            else if (data.item_level > 0)
            {
                img_level.PlayAnim(data.item_level);
            }
        } 
        else 
        {                   
			ST_EQUIP item = UserData.get_CostumeId(id);
            img_back_main.PlayAnim(item.type);

            ST_PRICE data = UserData.instance.get_Price(item.id * 10);
            if (data == null || data.item_level <= 0)
            {
                img_level.PlayAnim("OFF");
            }
            else if (data.item_level > 0)
            {
                img_level.PlayAnim(data.item_level);
            }
		}

        #endregion
	}

	//=====================
	// 초기화
	//=====================	
	public void set_Weapon(ST_WEAPON w){
		// Fills the weapon panel. The branch is chosen by name ("CASH"), then by weapon type:
		// knife, grenade, or any other weapon with full stats.
		if(w == null) return;

        t_weapon.Find("icon").GetComponent<PackedSprite>().PlayAnim(w.name);
		msg_title.Text = w.name;
		
		Transform status = t_weapon.Find("status");
		if(w.name == "CASH") {
			status.gameObject.SetActiveRecursively(false);
			txt_info.Text = Language.getStr("CASH");
			msg_title.Text = Language.getStr("NAME_CASH");
		
		} else if(w.type_weapon == Constant.TYPE_KNIFE) {
			// For a knife, the status group is hidden and then only its "power" child is
			// re-enabled, so power is the only bar shown.
			status.gameObject.SetActiveRecursively(false);

			Transform power = t_weapon.Find("status/power");
			power.gameObject.SetActiveRecursively(true);
			power.GetComponent<SpriteText>().Text = Language.getStr("Power");
			power.Find("info").GetComponent<UIProgressBar>().Value = w.damage_max/100.0f;
			txt_info.Text = "";

		} else if(w.type_weapon == Constant.TYPE_GRENADE) {
			// Grenade descriptions are matched by exact weapon name; any other grenade keeps the
			// previous txt_info text.
			if(w.name == "M67_Grenade") {
				txt_info.Text = Language.getStr("GRENADE");
			}
			if(w.name == "FLASH BANG") {
				txt_info.Text = Language.getStr("FLASHBANG");
			}
			status.gameObject.SetActiveRecursively(false);

		} else {
			status.gameObject.SetActiveRecursively(true);
						
			t_weapon.Find("status/magazine").GetComponent<SpriteText>().Text = Language.getStr("Magazine");
			t_weapon.Find("status/power").GetComponent<SpriteText>().Text = Language.getStr("Power");
			t_weapon.Find("status/pricision").GetComponent<SpriteText>().Text = Language.getStr("Pricision");
			t_weapon.Find("status/recoil").GetComponent<SpriteText>().Text = Language.getStr("Recoil");
			t_weapon.Find("status/rof").GetComponent<SpriteText>().Text = Language.getStr("Rate of fire");
			t_weapon.Find("status/weight").GetComponent<SpriteText>().Text = Language.getStr("Weight");

			// The stat bars take values divided by 100, so a damage_max of 45 fills 0.45 of the
			// power bar.
			t_weapon.Find("status/magazine/info").GetComponent<SpriteText>().Text = w.BULLETS_CLIP_MAX+"/"+w.BULLETS_CLIP_TOTAL;
			t_weapon.Find("status/power/info").GetComponent<UIProgressBar>().Value = w.damage_max/100.0f;
			t_weapon.Find("status/pricision/info").GetComponent<UIProgressBar>().Value = w.aim_init/100.0f;
			t_weapon.Find("status/recoil/info").GetComponent<UIProgressBar>().Value = w.speed_aim/100.0f;
			t_weapon.Find("status/rof/info").GetComponent<UIProgressBar>().Value = w.speed_shot/100.0f;
			t_weapon.Find("status/weight/info").GetComponent<UIProgressBar>().Value = w.speed_add/100.0f;
			
			txt_info.Text = "";
		}
	}
	
	//=====================
	// 초기화
	//=====================	
	public void set_Equip(ST_EQUIP w){
		// Fills the costume panel, using the same truncating conversion as UI_Inventory, for
		// example defense 10 gives 10/3 = 3, shown as "9%".
		if(w == null) return;
		Transform status = t_equip.Find("status");
		
		t_equip.Find("icon").GetComponent<PackedSprite>().PlayAnim(w.name);
		msg_title.Text = w.Name;
		status.gameObject.SetActiveRecursively(true);
		txt_info.Text = "";

		int speed = get_Speed(w.speed);
		int head_int = 3 * get_HeadShot(w.head_decrease);
		int defense_int = 3 * get_Defense(w.defense);

		text_speed.Text = "+"+speed;
		text_head.Text = head_int + "%";
		text_defense.Text = defense_int + "%";


		text_speed_title.Text = Constant.TXT("TXT_INVEN_SPEED");
		text_head_title.Text = Constant.TXT("TXT_INVEN_AVOID_HEADSHOT");
		text_defense_title.Text = Constant.TXT("TXT_INVEN_DEFENCE");
	}

	//=====================
	// 할인 퍼센트.
	//=====================
    public string get_Sale(bool isCash, int id, int ind)
	{
		// Compares row id*10+ind with the base row scaled to the same duration and returns the
		// difference as a percentage string, or "" when it is not between 1 and 999.
		string data="";
		ST_PRICE d0 = Constant.get_DataPrice(id*10);
		ST_PRICE d1 = Constant.get_DataPrice(id*10+ind);
		
		if(isCash){  // 캐쉬
			// The day ratio uses integer division. Example: base 100 SP for 10 days and row 270 SP
			// for 30 days gives sp = 300; the SP branch yields 100 − 90 = 10, so "-10%", while the
			// cash branch gets −10 and returns "".
			int sp = d0.sp*(d1.days/d0.days);
			int sp2 = d1.sp;
			int n = Mathf.RoundToInt((float)(sp2*100)/((float)sp) )-100;
			if(n < 1000 && n > 0) {
				data = "+"+n+"%";
			}
		} else {     // 스프
			int sp = d0.sp*(d1.days/d0.days);
			int sp2 = d1.sp;
			int n = 100-Mathf.RoundToInt((float)(sp2*100)/((float)sp) );
			if(n < 1000 && n > 0) {
				data = "-"+n+"%";
			}
			
		}
		return data;
	}
	
	//=====================
	// SP로 구입
	//=====================
	public void btn_Select(IUIObject obj)
	{
	    // Handles a buy button click: if the player's SP is short, shows a notice with the missing
	    // amount; otherwise remembers the price row and asks for confirmation.
	    if( instance == null ) return;
        UI_Main.instance.snd_check.Play();
		UI_Main ui_main = UI_Main.instance;
        Net net = UserData.instance.net;
		ST_PLAYER data = UserData.instance.my_data;
		
		UIButton bnt = (UIButton) obj;
		// The button's name must parse as an integer, otherwise int.Parse throws before the
		// purchase goes on.
		int i = int.Parse(bnt.name);
		
        ST_PRICE price = bnt.GetComponent<ST_PRICE>();

		if(data.sp < price.sp){
			string message = string.Format(Language.getStr("SP_NOT_ENNOUGH"), ""+(price.sp-data.sp) );
			UI_Popup.view(0, "-NOTICE-", message );
			return;
		}
		
		_st_price = price;
		
		// price.days is divided by 86400 to turn seconds into whole days for the message.
		string msg = string.Format(Constant.TXT("MSG_SHOP_BUY_ITEM_BY_SP", "{0} {1}일권을 {2}SP로 구입하시겠습니까?")
            , msg_title.Text, price.days / 86400, price.sp);
		UI_Popup.view(popup_Buy, "--BUY--", msg);
	}
	
	//=====================
	// 팝업, btn_yes, btn_no
	//=====================
	public void popup_Buy(IUIObject obj)
	{
        // Confirmation handler: "yes" shows the loading bar and sends the buy request for
        // _st_price; any other button only plays the cancel sound. The popup closes either way.
        UI_Main ui_main = UI_Main.instance;
        Net net = UserData.instance.net;
		UIBtnChangePanel ChangePanel = (UIBtnChangePanel) obj;
		
		if(ChangePanel.name == "yes")
		{				
			UI_Main.instance.snd_yes.Play();
		
			ST_PLAYER data = UserData.instance.my_data;
			UIButton bnt = (UIButton) obj;

			LoadingBar.view(0.5f);
			net.send_Buy_Item(_st_price.id, null);
		} else {
			UI_Main.instance.snd_no.Play();
		}
		UI_Popup.view(false);
	}
	
	//=====================
	// 초기화. 종료
	//=====================
	public void btn_Exit()
	{
        // Guarded because the popup may already have been destroyed.
        if (instance == null) return;
        UI_Main.instance.snd_no.Play();
        view(false, false, 0);
	}
	
	//=====================
	// 수치 변환.
	//=====================
	public int get_Speed(float val)
	{
		// Same conversions as in UI_Inventory: speed divides by 0.1, defense and headshot divide
		// by 3, all truncated.
		return (int) (val / 0.1f);
	}
	
	public int get_Defense(float val)
	{
		return (int) (val / 3.0f);
	}
	
	public int get_HeadShot(float val)
	{
		return (int) (val / 3.0f);
	}
	
	//=====================
	// 잔액 부족, 팝업.
	//=====================
	private void set_CashFlow(ST_PRICE data)
	{
		// Opens the cash top-up popup for the given price row.
		Popup_Cash.view(true, data);
	}

	//=====================
	// 패킷 수신
	//=====================
    public void set_Receive(int flag, byte[] data)
	{
		// Handles only packets with flag 227 and ignores all others; the first int of the payload
		// is the bought price row id.
		if(flag != 227) return;
		
		ST_PRICE buy_item = Constant.get_DataPrice(Net.readInt(data, 0));
		
		UI_Shop ui_shop = UI_Shop.instance;
		
		// Weapons (game_id / 10000 == 1) and costumes (== 2) each update the purchase list, the
		// inventory list and the shop's last clicked entry; any other id skips this block but
		// still refreshes user info and closes the popup.
		if(buy_item.game_id/10000 == 1)
		{	//type buy
			ST_WEAPON item = UserData.get_WeaponId(buy_item.game_id);
			
			UserData.instance.my_data.add_BuyList(buy_item);
			UI_Inventory.instance.add_List(true, item.id);
			
			// Marks the shop item that started this purchase, so UI_Shop.instance and its last
			// clicked control must still exist.
			Transform obj = ui_shop.list_weapon.LastClickedControl.transform.parent;
			obj.Find("check").GetComponent<PackedSprite>().PlayAnimInReverse(0);
			ui_shop._buy_price = buy_item;
			UI_Popup.view(popup_Select, "SHOP", Language.getStr("SHOP_USE"));
		}
		else if(buy_item.game_id/10000 == 2)
        {			
			ST_EQUIP item = UserData.get_CostumeId(buy_item.game_id);
			
			UserData.instance.my_data.add_BuyList(buy_item);
			UI_Inventory.instance.add_List(false, item.id);

			Transform obj = ui_shop.list_equip.LastClickedControl.transform.parent;
			obj.Find("check").GetComponent<PackedSprite>().PlayAnimInReverse(0);
			ui_shop._buy_price = buy_item;
			UI_Popup.view(popup_Select, "SHOP", Language.getStr("SHOP_USE"));
		}

		// Asks the server for the player's full info after a purchase, whichever branch ran.
		UserData.instance.net.send_UserInfo(UserData.instance.my_data.id);

        // A player refresh is sent only when the shop is open and was opened from a room.
        bool isCondition = UI_Shop.instance != null && UI_Shop.instance.isActive()
            && UI_Shop.instance.panel_pre == UI_Room.instance.panel;
        if (isCondition)
        {
            UserData.instance.net.send_PlayerRefresh(0);
        }

		// The buy popup closes once the reply is processed; popup_Select stays open independently.
		UI_Item.view(false, false, 0);
    }
	
	//=====================
	// 팝업, btn_yes, btn_no
	//=====================
	public void popup_Select(IUIObject obj)
	{
        // After a purchase, "yes" equips the bought item into its slot and syncs with the server;
        // any other answer only plays a sound. The popup closes afterwards.
        UI_Main ui_main = UI_Main.instance;
        ST_PLAYER data = UserData.instance.my_data;
        Net net = UserData.instance.net;

        // Returns without doing anything if the popup has already closed.
        if (UI_Popup.instance == null)
        {
            return;
        }
		UIBtnChangePanel ChangePanel = (UIBtnChangePanel) obj;
		
		ST_PRICE buy_item = UI_Shop.instance._buy_price;
        // Ids where game_id / 10000 is 1 or 5 go to the weapon list; all others go to the
        // equipment list.
        bool isWeapon = buy_item.game_id / 10000 == 1
            || buy_item.game_id / 10000 == 5;

		if(ChangePanel.name == "yes")
        {
            #region SET ITEM LIST

            if (isWeapon)
            {
                ST_WEAPON item = UserData.get_WeaponId(buy_item.game_id);
                data.set_Wlist(item.type_slot, buy_item.game_id);
            }
            else
            {
                ST_EQUIP item = UserData.get_CostumeId(buy_item.game_id);
                data.set_Elist(item.type, buy_item.game_id);
            }
			
			net.send_UserInfoChange_Ex(data);
			net.send_PlayerRefresh(0);

            #endregion

            UI_Main.instance.snd_yes.Play();
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}

		UI_Popup.view(false);

	}
}
