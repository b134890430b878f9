/*
 * set copies a price entry and names the parent after its id; each frame redraws its icon and
 * cash.
 */
using UnityEngine;

public class Item_Skill : MonoBehaviour {

	public PackedSprite img_icon;
	public ST_PRICE st_price;
	public SpriteText s_text;

	public void set(ST_PRICE _st)
	{
		st_price.set(_st);
		transform.parent.gameObject.name = "" + st_price.id;
	}

	void Update ()
	{
		img_icon.PlayAnim(st_price.id + "");
		s_text.Text = st_price.cash+"";
	}
}
