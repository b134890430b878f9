/*
 * Shows the reward popup that follows a shop purchase and fills it from a type code and an amount
 * or item code. Calling view(true, ...) loads the panel prefab from Resources and takes the
 * component from its "script" child. It keeps that component in the static instance, brings the
 * panel in, fills it through set, and opens the particle overlay. Calling view(false, ...)
 * dismisses and destroys the panel and clears instance. The popup closes either through Click,
 * which also closes the overlay, or five seconds after Start; the overlay then runs out on its own
 * five-second timer.
 */
using UnityEngine;
using System.Collections;

public class Info_Shop_Bomb_Effect : MonoBehaviour
{
	public UIPanel panel;
	
	public GameObject obj_equip;
	public GameObject obj_skill;
	public GameObject obj_sp;	
	public GameObject obj_weapon;
	public SpriteText txt_item_title;

    /// <summary>
    /// Holds the open popup, or null when none is shown; view uses it to allow only one at a time.
    /// </summary>
    public static Info_Shop_Bomb_Effect instance = null;

    public static void view(bool isflag, int type, int item_len)
    {
        if (isflag)
        {
            // A second open request while a popup is showing is ignored, and the open popup keeps
            // its contents.
            if (instance != null)
                return;

            GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_shop_bomb_effect"));
            instance = obj.transform.Find("script").GetComponent<Info_Shop_Bomb_Effect>();
            instance.panel.BringIn();

            instance.set(type , item_len);
			Info_Shop_Bomb_Particle.view(true);
        }
        else
        {
            if (instance != null)
            {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                // Clearing instance lets the next view(true, ...) build a fresh popup.
                instance = null;
            }
        }
    }
	
	void set(int type , int item_len)
	{
		// Hides every group first, so only the one chosen below is visible.
		obj_equip.SetActiveRecursively(false);
		obj_skill.SetActiveRecursively(false);
		obj_sp.SetActiveRecursively(false);		
		obj_weapon.SetActiveRecursively(false);
		
		switch(type)
		{
		// Type 100 shows the SP group, with item_len as the amount earned.
		case 100 :
			obj_sp.SetActiveRecursively(true);
			SpriteText txt_sp = obj_sp.transform.Find("txt").GetComponent<SpriteText>();
			txt_sp.Text = item_len + "";
			txt_item_title.Text = Constant.TXT("MSG_EARN_SP" , "SP 획득");
			break;
			
		case 200 :
			// check weapon or equip			
			if( item_len / 100000 == 1 ) // 무기
			{
				obj_weapon.SetActiveRecursively(true);
				ST_WEAPON weapon_info = UserData.get_WeaponId(item_len / 10);
				PackedSprite ps_weapon = obj_weapon.transform.Find("icon").GetComponent<PackedSprite>();
				ps_weapon.PlayAnim( weapon_info.name );
				txt_item_title.Text = string.Format(Constant.TXT("MSG_EARN_ITEM" , " 획득") , weapon_info.name);
			}
			else
			{
				obj_equip.SetActiveRecursively(true);
				ST_EQUIP equip_info = UserData.get_CostumeId(item_len / 10);
				PackedSprite ps_equip = obj_equip.transform.Find("icon").GetComponent<PackedSprite>();
				ps_equip.PlayAnim( equip_info.name );
				txt_item_title.Text = string.Format(Constant.TXT("MSG_EARN_ITEM" , " 획득") , equip_info.name);
			}
			break;
			
		// Any other type is a skill: the icon plays frame type - 1, so type 3 shows frame 2, and
		// item_len is the count.
		default : // 기술
			obj_skill.SetActiveRecursively(true);
			SpriteText txt_skill = obj_skill.transform.Find("txt").GetComponent<SpriteText>();
			txt_skill.Text = item_len + "";
			PackedSprite ps = obj_skill.transform.Find("icon").GetComponent<PackedSprite>();
			ps.PlayAnim(type - 1);
			txt_item_title.Text = Constant.TXT("MSG_EARN_SKILL" , "SKILL 획득");
			break;
		}
	}
		
	// Use this for initialization
	void Start () {
        StartCoroutine(set_Destroy());
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Closes the popup and the particle overlay together.
	/// </summary>
	public void Click()
	{
        view(false , 0 , 0);
		Info_Shop_Bomb_Particle.view(false);
	}
	
    IEnumerator set_Destroy()
    {
        yield return new WaitForSeconds(5.0f);
        view(false , 0 , 0);
    }
}
