/*
 * Shows the items granted by a game-item purchase, one slot for each item kind with a positive
 * count. Passing an array to view opens and fills the panel, and passing null closes it. Start
 * brings in each item panel and starts two timers. After 2 seconds the item panels are dismissed.
 * After 2.3 seconds the whole panel is destroyed and a purchase message is shown.
 */
using UnityEngine;
using System.Collections;

public class Info_Shop_Item : MonoBehaviour
{
	
	public UIPanel panel;
	public UIPanel[] panel_item;
	public SpriteText[] txt_item;
	public PackedSprite[] img_item;
	
	/// <summary>
	/// The ordinals are passed to PlayAnim as frame indices, so the order must match the icon
	/// sprite's animations.
	/// </summary>
	enum shop_icon_ani{
		item_bullet_primary		,
		item_bullet_secondary	,
		item_exp_up				,
		item_grenade_plus		,
		item_grenade_up			,
		item_hp					,
		item_knife_up			,
		item_respawn			,
		item_teamkill			,			
	}
	
	public static Info_Shop_Item instance = null;
	
	public static void view(int[] ary)
    {
        if (ary != null)
        {
            if (instance != null)
                return;
            
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_shop_item"));
            instance = obj.transform.Find("script").GetComponent<Info_Shop_Item>();            
			// Filled before Start runs, so the counts and icons are already set when the item
			// panels are brought in.
			instance.set_Item(ary);
			instance.panel.BringIn();
			
        } else {
            if (instance != null){
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;
            }
        }
    }
	
	
	// Use this for initialization
	void Start () {
        StartCoroutine(set_Close());
		
		for(int i = 0; i < panel_item.Length ; i++)
			panel_item[i].BringIn();

        StartCoroutine(set_CloseItem());
	}

    IEnumerator set_CloseItem()
    {
        yield return new WaitForSeconds(2.0f);

        int i = 0;
        while (i < panel_item.Length)
            panel_item[i++].Dismiss();
    }

    IEnumerator set_Close()
    {
        yield return new WaitForSeconds(2.3f);
        view(null);
        MessageError.view(true, Language.getStr("BUY_SHOP_ITEM"));
    }
	
	/// <summary>
	/// Array index i is the item kind, 0 to 8 in enum order, and each positive count takes the next
	/// free slot. With ary {0,3,0,0,1,0,0,0,0}, slot 0 shows 3 with item_bullet_secondary and slot
	/// 1 shows 1 with item_grenade_up. The number of positive counts must not go past the slot
	/// arrays.
	/// </summary>
	public void set_Item(int[] ary)
	{
        int slot = 0;
		shop_icon_ani ani = shop_icon_ani.item_bullet_primary;
		for(int i = 0 ; i < ary.Length ; i++)
		{
			int count = ary[i];
			
			if(count > 0)
			{
				txt_item[slot].Text = "" + count;
				
				// Each case maps i to the enum member of the same ordinal; an index above 8 keeps
				// the previous icon.
				switch(i)
				{
					case 2 : ani = shop_icon_ani.item_exp_up			; break;
					case 3 : ani = shop_icon_ani.item_grenade_plus		; break;
					case 4 : ani = shop_icon_ani.item_grenade_up		; break;
					case 5 : ani = shop_icon_ani.item_hp				; break;
					case 6 : ani = shop_icon_ani.item_knife_up			; break;
					case 0 : ani = shop_icon_ani.item_bullet_primary	; break;
					case 7 : ani = shop_icon_ani.item_respawn			; break;
					case 1 : ani = shop_icon_ani.item_bullet_secondary	; break;
					case 8 : ani = shop_icon_ani.item_teamkill			; break;																														
				}
				
				img_item[slot].PlayAnim((int)ani);
                slot++;
			}
		}
	}
}
