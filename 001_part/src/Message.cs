/*
 * Shows short on-screen messages, each a prefab instance whose script joins a shared static list.
 * Every frame, a message eases toward a slot set by its index in that list. It shows a weapon icon
 * and headshot marker when it has a weapon id, and removes itself after about four seconds or once
 * the main object is inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Message : MonoBehaviour {

    /// <summary>
    /// Shared order of live messages; removing one moves every later message up a slot.
    /// </summary>
    public static ArrayList list = new ArrayList();
	public UIPanel          panel;
	public SpriteText 		text_A;
	public SpriteText 		text_B;
	public PackedSprite 	icon_sp;
	public PackedSprite 	icon_cash;

	public  int 			weapon_jd;
	public PackedSprite 	img_head;
	public  bool 			is_headshot;
	public  string 			str_a;
	public  string 			str_b;

	public	Transform 		pos;
	public	float 			display_y;
	private float 			time = 4.0f;

	public static void set_Message(string msg,string color)
	{
		// A null defender text selects the single-text layout, and a weapon id of zero hides the
		// icons.
		set_Message(0, msg, null, color, null, false);
	}

	public static void set_Message(int wid,string text_atk,string text_def,string color1,string color2,bool is_head)
	{
		
		GameObject child = (GameObject)Instantiate(Resources.Load("panel/message"));
		Message message=child.transform.Find("script").GetComponent<Message>();
		
		message.weapon_jd	 = wid;
		message.str_a		 = text_atk;
		message.str_b		 = text_def;
		message.is_headshot  = is_head;

		if(text_def == null)
		{
			message.text_A.Text = color1+text_atk;
			message.text_B.Text = color1+text_atk;
		}
		else
		{
			message.text_A.Text = color1+text_atk+"                "+color2+text_def;
			message.text_B.Text = color1+text_atk+"                "+color2+text_def;
		}
		
		// Added before BringIn, so the new message takes the last slot.
		list.Add(message);
		message.panel.BringIn();
	}

	void Update ()  
	{
		int i= list.IndexOf(this);
		
		Vector3 to_pos = pos.position;
		// Moves halfway to the target each frame; for example, index 2 targets y = -24, so from 0
		// the message goes to -12, then -18.
		float y = Mathf.Lerp (to_pos.y, -i*12	, 0.5f);
		pos.transform.position =new Vector3 (to_pos.x, y, to_pos.z);
		
		
		if ( weapon_jd > 0)
		{
			
			ST_WEAPON weapon = UserData.get_WeaponId( weapon_jd );
			
			// Ids 10000 to 19999 use icon_sp; other positive ids use icon_cash.
			if( weapon_jd/10000 ==1 )
			{  
				icon_cash.active = false;
				icon_sp.active = true;
				icon_sp.PlayAnim( icon_sp.GetStateIndex( weapon.name ) );
				
			}else
			{
				icon_sp.active = false;
				icon_cash.active = true;
				icon_cash.PlayAnim( icon_cash.GetStateIndex( weapon.name ) );
			}
			img_head.PlayAnim( is_headshot ? "HEAD":"OFF" );
		}else
		{
			icon_sp.active = false;
			icon_cash.active = false;
			img_head.PlayAnim( "OFF" );
		}
		
		if( str_b !=null  )
		{
			// Icons shift left and the headshot marker shifts right by the attacker text's width.
			icon_sp.SetOffset( new Vector3( -text_A.GetWidth(str_a),0,0) );
			icon_cash.SetOffset( new Vector3( -text_A.GetWidth(str_a),0,0) );
			img_head.SetOffset( new Vector3(  text_A.GetWidth(str_a),0,0) );
		}
		
		time-=Time.deltaTime;
		if ( time <0 || !Main.instance.gameObject.active)
		{
			// Leaving the list first frees the slot before the whole prefab instance is destroyed.
			list.Remove(this);
			DestroyImmediate( transform.parent.gameObject );
		}
	}
}
