/*
 * Shows one weapon entry in a shop or inventory list. set_Weapon takes the weapon and a list kind,
 * stores both, pushes the unused icon back 20 units along z, and fills in the availability or
 * remaining-time text and the stat bars. Start plays the icon and slot background for the weapon
 * in st_w, and Update keeps the sold-out, check, new and level sprites in step with the user's
 * data every frame.
 */
using UnityEngine;

public class Item_Weapon : MonoBehaviour {

	public const int SHOP_TYPE_INVEN = 1;
	public const int SHOP_TYPE_SP = 2;
	public const int SHOP_TYPE_CASH = 3;
	
	public ST_WEAPON st_w;
	public UIListItemContainer item;
	public Transform list;
	public SpriteText txt_name;
	public PackedSprite img_icon_sp;
	public PackedSprite img_icon_cash;
	public PackedSprite img_back;
	
	public SpriteText f_magazine;
	public UIProgressBar f_power;
	public UIProgressBar f_pricision;
	public UIProgressBar f_recoil;
	public UIProgressBar f_weight;
	public UIProgressBar f_rof;
	
	public PackedSprite img_check;
	public PackedSprite img_soldout;
	public SpriteText txt_day;
	public Transform t_info;
	public SpriteText txt_info;
	public PackedSprite img_new;
	public PackedSprite img_level;

    public SpriteText txt_cash_price;
    public PackedSprite img_cash_icon;

	public UIButton btn;
	
	int shop_type;
	
	void Start()
	{
		ST_WEAPON w = st_w;
		// Nothing is drawn until a weapon has been assigned.
		if (w == null)
			return;
		
		//icon, back
		if (w.id/10000 == 1) img_icon_sp.PlayAnim(w.name);
		else img_icon_cash.PlayAnim(w.name);
		
		img_back.PlayAnim(w.type_slot);
	}
	void Update()
	{
		ST_WEAPON w = st_w;
		bool buy = UI_Main.instance.is_BuyItem(st_w.id);
		bool use = UI_Main.instance.is_UseItem(st_w.id);
		
		// Shop lists show the sold-out mark when the item is bought and keep the check off;
		// inventory lists show the check when the item is in use and keep the sold-out mark off.
		if (shop_type != SHOP_TYPE_INVEN) {
			UVAnimation anim = img_soldout.GetCurAnim();
			string txt = (buy ? "ON" : "OFF");
			// The animation is replayed only when its name differs, so the sprite is not restarted
			// every frame.
			if ((anim == null) || (anim.name != txt))
				img_soldout.PlayAnim(txt);
			
			anim = img_check.GetCurAnim();
			if ((anim == null) || (anim.name != "OFF"))
				img_check.PlayAnim("OFF");
		}
		else {
			
			UVAnimation anim = img_soldout.GetCurAnim();
			if ((anim == null) || (anim.name != "OFF"))
				img_soldout.PlayAnim("OFF");
			
			string txt = (use ? "ON" : "OFF");
			anim = img_check.GetCurAnim();
			if ((anim == null) || (img_check.GetCurAnim().name != txt))
				img_check.PlayAnim(txt);
		}
		
		int ani_id = w.sell_type;
		// A sell_type above 3 falls back to frame 0, e.g. 5 becomes 0.
		if (ani_id > 3)
			ani_id = 0;
		
		if (!img_new.IsAnimating())
			img_new.PlayAnim(ani_id);

		//item level
		ST_PRICE product = UserData.instance.get_Price(w.id*10);
		if (product == null || product.item_level <= 0) {
			UVAnimation anim = img_level.GetCurAnim();
			if ((anim == null) || (anim.name != "OFF"))
				img_level.PlayAnim("OFF");
		}
		else {
			if (product.item_level > 0) {
				// The level frame is replayed only when the level changes.
				if (img_level.CurAnimIndex != product.item_level)
					img_level.PlayAnim(product.item_level);
			}
		}

		//visible
		if (btn.IsHidden()) {
			// Once the button is hidden, the whole list entry is deactivated.
			item.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void set_Weapon(ST_WEAPON w, int Shop_Type)
	{
		shop_type = Shop_Type;
		st_w.init(w);
		
		list.gameObject.name = w.name;
		Constant.GetFontAutoSize(txt_name, w.name, 76);
		
		st_w = w;
		if (w.id/10000 == 1) img_icon_cash.transform.Translate(0, 0, 20);
		else img_icon_sp.transform.Translate(0, 0, 20);

        img_cash_icon.transform.Translate(0, 0, 20);

		/********************************************************************
		 * 
		 * item private info
		 *******************************************************************/
		if (shop_type == SHOP_TYPE_SP || shop_type == SHOP_TYPE_CASH) {
			

			int rank = UserData.instance.my_data.get_Rank();
			// The price record's item_level is compared with the user's rank, and a user below it
			// sees a red not-buyable text.
			int item_rank = UserData.instance.get_Price(st_w.id*10).item_level;
			if (rank < item_rank) {
				Constant.GetFontAutoSize(txt_day, Constant.TXT("MSG_NO_BUYABLE","구입불가"), 60);
				txt_day.SetColor(Color.red);
			}
			else {
                if (shop_type == SHOP_TYPE_CASH)
                {
                    txt_day.Text = "";

                    // Cash entries show the price in their own text and leave txt_day empty.
                    txt_cash_price.Text = UserData.instance.get_Price(st_w.id*10).cash + "";
                    txt_cash_price.SetColor(Color.black);
                    // This undoes the earlier +20 z shift of the cash icon.
                    img_cash_icon.transform.Translate(0, 0, -20);
                }
                else
                {
                    // Sp entries show nothing for ids 10000 to 19999 and the unlimited label for
                    // other ids.
                    txt_day.Text = (st_w.id / 10000 == 1 ? "" : Language.getStr("UNLIMITED"));
                    txt_day.SetColor(Color.black);
                }
			}
		}
		else {
			// The remaining seconds, less one, pick the unit: above 10,000,000 counts as
			// unlimited, above 84624 gives days as 1 + t/86400, above 3600 gives hours, and
			// anything else gives minutes. For example, 90000 gives 2 days and 7200 gives 2 hours.
			int time_left = UserData.instance.my_data.get_ExpireDay(true, w.id) - 1;
			if (time_left >10000000)
				txt_day.Text = Language.getStr("UNLIMITED");
			else if (time_left > 84624)	//1day
				txt_day.Text = (1 + time_left/86400) + Language.getStr("Days");
			else if (time_left > 60*60)	//1hour
				txt_day.Text = (time_left / 3600) + Language.getStr("Hour");
			else
				txt_day.Text = (time_left / 60) + Language.getStr("Min");

			txt_day.SetColor(Color.black);
		}
		
		// Knives show only the power bar, and the other stat groups are pushed back along z.
		if (w.type_weapon == Constant.TYPE_KNIFE) {
			f_magazine.transform.parent.Translate(0, 0, 20);
			f_pricision.transform.parent.Translate(0, 0, 20);
			f_recoil.transform.parent.Translate(0, 0, 20);
			f_weight.transform.parent.Translate(0, 0, 20);
			f_rof.transform.parent.Translate(0, 0, 20);

			txt_info.Text = "";
			f_power.Value = w.damage_max / 100f;
		}
		else if (w.type_weapon == Constant.TYPE_GRENADE) {				
			f_magazine.transform.parent.Translate(0, 0, 20);
			f_power.transform.parent.Translate(0, 0, 20);
			f_pricision.transform.parent.Translate(0, 0, 20);
			f_recoil.transform.parent.Translate(0, 0, 20);
			f_weight.transform.parent.Translate(0, 0, 20);
			f_rof.transform.parent.Translate(0, 0, 20);

			if (w.name == "M67_Grenade") {
				Constant.GetFontAutoSize(txt_info, Language.getStr("GRENADE"), 109);
			}
			if (w.name == "FLASH BANG") {
				Constant.GetFontAutoSize(txt_info, Language.getStr("FLASHBANG"), 109);
			}
		}
		else {
			txt_info.Text = "";
			
			// Each stat is divided by 100 for its bar, e.g. damage_max 45 fills 0.45.
			f_magazine.Text = ""+w.BULLETS_CLIP_MAX + "/" + w.BULLETS_CLIP_TOTAL;
			f_power.Value = w.damage_max / 100f;
			f_pricision.Value = w.aim_init / 100f;
			f_recoil.Value = w.speed_aim / 100f; 
			f_weight.Value = w.speed_add / 100f;
			f_rof.Value = w.speed_shot / 100f;
		}
	}
}
