/*
 * Holds one player's state snapshot: position, sight, input flags, hp and weapon choice. The ammo
 * counts for two weapons are stored through UserData's set_GameData and check_GameData pair.
 */
using UnityEngine;

public class PlayerBuffer : MonoBehaviour
{
	public byte isReceive;
	
    public Vector3 info_position = Vector3.zero;
    public Vector2 info_sight    = Vector2.zero;
	public bool    btn_Stand     = true;

	public float into_hp		= 100;
	public bool btn_Fire		= false;
	public bool btn_Throw		= false;
	public bool btn_Reload		= false;
	public bool btn_Run		 	= false;
	public int	sel_weapon		= 0;
	private int bullets_w1		= 0;
    private int bullets_w2  	= 0;
	public byte isKnife;
	
	public Vector2 btn_Move 	= new Vector2(0, 0);
	public Vector2 btn_Sight	= new Vector2(0, 0);
	public bool btn_Jump 		= false;
	
	public float time_remain		= 0.0f;
	public int   receive_cnt		= 0;
	public int   comp_position_cnt 	= 0;
//====================================================================================================	
	public void set_Position (Vector3 pos) {
		// Unity's Vector3 == compares approximately. Example: the same position sent three times
		// after a different one gives 0, 1, 2; any change resets the count to 0.
		this.comp_position_cnt = this.info_position == pos ? this.comp_position_cnt + 1 : 0;
		this.info_position = pos;
	}
	private float _bullets_w1 = 0.0f;
	public int BULLETS_W1
	{
		get
		{
			// Each int is paired with a float field, and both are passed to UserData. The getter
			// returns 0 whenever check_GameData reports false.
			if (UserData.instance.check_GameData(this.bullets_w1, this._bullets_w1) == false) {
				return 0;
			}
			return this.bullets_w1;
		}
		set
		{
			// Both backing fields are passed by ref, so the value and its float partner are set in
			// one call.
			UserData.instance.set_GameData(ref this.bullets_w1, ref this._bullets_w1, value);
		}
	}
	private float _bullets_w2 = 0.0f;
	public int BULLETS_W2
	{
		get
		{
			if (UserData.instance.check_GameData(this.bullets_w2, this._bullets_w2) == false) {
				return 0;
			}
			return this.bullets_w2;
		}
		set
		{
			UserData.instance.set_GameData(ref this.bullets_w2, ref this._bullets_w2, value);
		}
	}
}
