/*
 * Drives one shop entry of three kinds: set_Etc records the kind, picks the background frame and
 * shows the price, and list_Click later routes a tap to the matching button handler. Each handler
 * plays a sound and compares the user's sp with the price. If sp is short it shows a shortfall
 * popup and stops; otherwise it opens the matching shop panel and hides the error message.
 */
using UnityEngine;

public class Item_Etc : MonoBehaviour
{
	public const int TYPE_CODENAME = 0;
	public const int TYPE_INIT = 1;
	public const int TYPE_ITEM = 2;
	public int item_type;
	public PackedSprite img_back;
	public SpriteText txt_price;
	
	public void set_Etc(int type)
	{
		item_type = type;

		// A type outside 0 to 2 leaves the image and text unchanged, and list_Click then does
		// nothing.
		switch (item_type) {
		case TYPE_CODENAME:
			img_back.PlayAnim(0);
			txt_price.Text = (UserData.instance.my_data.is_FirstUser() ? "0" : "" + Constant.SC_CODENAME);
			break;
		case TYPE_INIT:
			img_back.PlayAnim(1);
			txt_price.Text = ""+Constant.SC_INIT;
			break;
		case TYPE_ITEM:
			img_back.PlayAnim(2);
			txt_price.Text = "" + Constant.SC_ITEM;
			break;
		}
	}

	public void list_Click()
	{
		switch (item_type) {
		case TYPE_CODENAME:
			btn_Codename();
			break;
		case TYPE_INIT:
			btn_Init();
			break;
		case TYPE_ITEM:
			btn_Item();
			break;
		}
	}
	public void btn_Codename()
	{
		UI_Main.instance.snd_equip.Play();
		
		int my_sp = UserData.instance.my_data.sp;
		// First users pay 0 for the codename; everyone else pays Constant.SC_CODENAME.
		int price = (UserData.instance.my_data.is_FirstUser() ? 0 : Constant.SC_CODENAME);
		if (price > my_sp) {
			// The popup reports the missing amount, e.g. price 300 with sp 120 shows 180.
			string msg = string.Format(Language.getStr("SP_NOT_ENNOUGH"), "" + (price - my_sp));
			UI_Popup.view(0, "-NOTICE-", msg);
			return;
		}
		
		Info_Shop_Codename.view(true);
		MessageError.view(false, null);
	}
	
	public void btn_Init()
	{
		UI_Main.instance.snd_equip.Play();
		
		int my_sp = UserData.instance.my_data.sp;
		int price = Constant.SC_INIT;
		if (price > my_sp) {
			string msg = string.Format(Language.getStr("SP_NOT_ENNOUGH"), ""+(price-my_sp));
			UI_Popup.view(0, "-NOTICE-", msg);
			return;
		}
		Info_Shop_Init.view(true);
		MessageError.view(false, null);
	}
	public void btn_Item()
	{
		UI_Main.instance.snd_equip.Play();
		
		int my_sp = UserData.instance.my_data.sp;
		int price = Constant.SC_ITEM;
		if (price > my_sp) {
			string msg = string.Format(Language.getStr("SP_NOT_ENNOUGH"), "" + (price - my_sp));
			UI_Popup.view(0, "-NOTICE-", msg);
			return;
		}
		Info_Shop_ItemBuy.view(true);
		MessageError.view(false, null);
	}
}
