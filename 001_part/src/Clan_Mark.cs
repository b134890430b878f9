/*
 * Shows a three-part clan emblem on three packed sprites, taken from either a player record or a
 * guild record. Animation 0 is the blank emblem, and mark value n plays animation 1 + n. A sprite
 * is restarted only when its current index differs, so calling draw every frame does not keep
 * resetting the animations.
 */
using UnityEngine;


public class Clan_Mark : MonoBehaviour
{
	public PackedSprite img_mark1;
	
	public PackedSprite img_mark2;
	
	public PackedSprite img_mark3;

	public void draw(ST_PLAYER st){
		// A player counts as clanless only when the guild id is 0 and the guild name is empty;
		// otherwise all three guild_mark entries must exist.
		if(st == null || (st.guild_id == 0 && st.guild_name == string.Empty)){
			img_mark1.PlayAnim(0);
			img_mark2.PlayAnim(0);
			img_mark3.PlayAnim(0);
		}else{
			if(img_mark1.CurAnimIndex != 1 + st.guild_mark[0]) img_mark1.PlayAnim(1 + st.guild_mark[0]);
			if(img_mark2.CurAnimIndex != 1 + st.guild_mark[1]) img_mark2.PlayAnim(1 + st.guild_mark[1]);
			if(img_mark3.CurAnimIndex != 1 + st.guild_mark[2]) img_mark3.PlayAnim(1 + st.guild_mark[2]);
		}
	}
	
	public void draw_Clan(ST_GUILD st){
		if(st == null || st.id == 0){
			img_mark1.PlayAnim(0);
			img_mark2.PlayAnim(0);
			img_mark3.PlayAnim(0);
		}else{
			if(img_mark1.CurAnimIndex != 1 + st.mark[0]) img_mark1.PlayAnim(1 + st.mark[0]);
			if(img_mark2.CurAnimIndex != 1 + st.mark[1]) img_mark2.PlayAnim(1 + st.mark[1]);
			if(img_mark3.CurAnimIndex != 1 + st.mark[2]) img_mark3.PlayAnim(1 + st.mark[2]);
		}
	}
}
