/*
 * Costume entry for the shop list and the owned-items list. set_Costume copies the costume,
 * records which list it is in, and sets the day label. Update redraws the icon, the check and
 * sold-out marks, the stats, the sale badge and the level badge every frame.
 */
using UnityEngine;

public class Item_Equip : MonoBehaviour {

    public ST_EQUIP st_e;
    public UIListItemContainer item;
    public Transform list;
    public  SpriteText text_name;
    public SpriteText text_speed;
    public SpriteText text_head;
    public SpriteText text_defense;
    public SpriteText text_day;
    public PackedSprite img_icon;
    public PackedSprite img_back;
    public PackedSprite img_check;
    public PackedSprite img_soldout;
    public PackedSprite img_new;

    public Transform t_info;
    public SpriteText txt_info;
    public PackedSprite img_level;

    public UIButton btn;
	
    private bool _isShop = false;
	
    public SpriteText text_speed_title;
	public SpriteText text_head_title;
	public SpriteText text_defense_title;

	// Update is called once per frame
	void Update () {
		
        ST_EQUIP equip = st_e;
        if (equip == null) return;

		
		img_icon.PlayAnim(equip.name);
        img_back.PlayAnim(equip.type);
		
        if (_isShop)
        {
            // In the shop, frame 0 of the sold-out mark is shown when the item is bought; in the
            // owned list, the check shows frame 0 when the item is in use.
            img_soldout.PlayAnim(UI_Main.instance.is_BuyItem(st_e.id) ? 0 : 1);
            img_check.PlayAnim(1);
        }
        else
        {
            img_check.PlayAnim(UI_Main.instance.is_UseItem(st_e.id) ? 0 : 1);
            img_soldout.PlayAnim(1 );
        }

		string value1 = "+"+get_Speed(equip.speed);
		// Stats are shown in steps of 3 percent, rounded down: defense 10 gives (int)(10 / 3) = 3,
		// then 3 * 3 = 9, shown as "9%".
		string value2 = get_HeadShot(equip.head_decrease)*3 + "%";
		string value3 = get_Defense(equip.defense)*3 + "%";
 
		// Texts are written only when they change.
		if(text_speed.Text != value1)	text_speed.Text = value1;
		if(text_head.Text != value2)	text_head.Text = value2;
		if(text_defense.Text != value3) text_defense.Text = value3;

        int aniType = equip.sell_type;
        // A sell type above 3 falls back to badge frame 0.
        if (aniType > 3) aniType = 0;

        // The badge is started only when it is not already playing, so it is not restarted every
        // frame.
        if (img_new.IsAnimating() == false)
            img_new.PlayAnim(aniType);

        // Prices are keyed by costume id times 10; a missing entry or a level of 0 or less shows
        // "OFF".
        ST_PRICE cost = UserData.instance.get_Price(equip.id * 10);
        if (cost == null || cost.item_level <= 0)
        {
            img_level.PlayAnim("OFF");
        }
        else if (cost.item_level > 0)
        {
            img_level.PlayAnim(cost.item_level);
        }
        // A hidden button hides the whole list container.
        if (btn.IsHidden())
            item.gameObject.SetActiveRecursively(false);
    }

	public void set_Costume(ST_EQUIP c , bool isShop)
	{
        _isShop = isShop;
		UIListItem li = list.GetComponent<UIListItem>();
        st_e.init( c );
        list.gameObject.name = c.name;
		text_name.Text = c.Name;
		
		
		if(isShop)
		{
			text_day.Text = "";
			int rank = UserData.instance.my_data.get_Rank();
			// With no price entry there is no level to wait for, as Update shows "OFF".
			ST_PRICE price = UserData.instance.get_Price( st_e.id * 10 );
			int rank_end = (price == null) ? 0 : price.item_level;
			// A player whose rank is below the item's level sees a red "not buyable" label.
			if(rank < rank_end)
			{
				Constant.GetFontAutoSize(text_day , Constant.TXT("MSG_NO_BUYABLE" , "구입불가") , 60);
				text_day.SetColor(Color.red);
			}
			else
			{
				text_day.Text = "";
				text_day.SetColor(Color.black);
			}
		}
		else
		{
			// The expiry is in seconds. Day 100000 is above 84624, giving 1 + 100000 / 86400 = 2
			// days; 50000 gives 13 hours; 600 gives 10 minutes.
			int day = UserData.instance.my_data.get_ExpireDay(false , c.id) - 1;
			
			if(day > 10000000) text_day.Text = Language.getStr("UNLIMITED");
			else if(day > 84624) text_day.Text = (1+day / 86400)	+ Language.getStr("Days");
			else if(day > 3600) text_day.Text = day/3600		+ Language.getStr("Hour");
			else	   text_day.Text = day/60			+ Language.getStr("Min");
			
			text_day.SetColor(Color.black);
		}
		
        txt_info.Text = "";
	}
	
	
	public int get_Speed(float val)
	{
		// Counts tenths of the speed value and drops any fraction.
		return (int)(val /.1F);
	}
	
	public int get_Defense(float val)
	{
		return (int)(val /3F);
	}
	
	public int get_HeadShot(float val)
	{
		return (int)(val /3F);
	}
	
	void Start()
	{
		
		Constant.GetFontAutoSize(text_speed_title , Constant.TXT("help_speed") , 52);
		Constant.GetFontAutoSize(text_head_title , Constant.TXT("help_avoid headshot") , 52);
		Constant.GetFontAutoSize(text_defense_title , Constant.TXT("help_defense") , 52);
	}
}
