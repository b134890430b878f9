/*
 * Drives a full-screen flash overlay from two countdown timers. set_FlashBag starts a 5-second
 * blind with a beep, set_Grenade starts a 0.6-second flicker, and set_Clear stops both. Each frame
 * while the camera is enabled, the timers run down and the overlay alpha follows the larger one.
 * When both expire, the overlay is hidden and the player's sound stops.
 */
using UnityEngine;

public class Effect_Camera : MonoBehaviour {
	public float cnt_flash ;
	public float cnt_grenade;
	float _glow_color = 0 ;
	public void set_FlashBag(){
		cnt_flash = 5.0f;
		cnt_grenade = 0;
		AudioClip ac = Main.instance.get_Player().get_AudioClip("sound/weapon/flash_Beep");
		Main.instance.get_Player().Sound(ac);
	}
	public void set_Grenade () {
		cnt_flash = 0;
		cnt_grenade = 0.6f;
	}
	public void set_Clear(){
		cnt_flash = 0 ;
		cnt_grenade = 0;
	}
	// Update is called once per frame
	void Update () {
		if( !transform.camera.enabled ) return ;

		_glow_color = 0;
		if( cnt_flash > 0 ){
			cnt_flash -= Time.deltaTime ;
			_glow_color = Mathf.Clamp(cnt_flash - 1, 0, 0.99f) ;
		}
		if( cnt_grenade > 0 ){
			cnt_grenade -= Time.deltaTime ;
			_glow_color = Mathf.Clamp(cnt_grenade, 0, 0.6f) ;
		}

		PackedSprite flash = UI_Control.instance.flash_back;
		if( flash == null ) return ;
		MeshRenderer renderer = flash.GetComponent<MeshRenderer>();
		if( renderer == null ) return ;

		if( cnt_flash > 0 || cnt_grenade > 0 ){
			float visual = Mathf.Max(cnt_flash, cnt_grenade);
			if( renderer.enabled == false ){
				renderer.enabled = true ;
			}
			Color c = flash.Color ;
			// Alpha is capped at 0.99, so a flashbang holds the overlay near opaque until its
			// timer drops below 0.99 and fades only in its last second, while a grenade starts at
			// 0.6.
			c.a = Mathf.Clamp(visual, 0, 0.99f);	
			flash.SetColor( c );
		}
		else{
			// Acting only on the visible-to-hidden change means StopSound runs once per expiry,
			// not on every idle frame.
			if( renderer.enabled ){
				renderer.enabled = false ;
				Main.instance.get_Player().StopSound();
			}
		}
	}
}
