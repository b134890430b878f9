/*
 * Replays the mark sprite's animation at anim_index every frame, so each item shows its own
 * numbered mark.
 */
using UnityEngine;

public class Item_Mark : MonoBehaviour
{
	public PackedSprite mark;
	public UIButton btn;
	public int anim_index;
	
	void Update()
	{
		mark.PlayAnim(anim_index);
	}
}
