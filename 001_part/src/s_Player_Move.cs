/*
 * Chooses a movement clip from stored input each frame and plays it at a speed scaled by the AI's
 * movement speed. The setters store side input in fx, forward input in fz and the inverse of the
 * standing flag in fdown. Play maps these to one of the eight ARY_ANI clips, using the DOWN clips
 * when fdown is set.
 */
using UnityEngine;

public class s_Player_Move : MonoBehaviour {

	public const int M_FOWARD  = 0;
	public const int M_BACKWARD = 1;
	public const int M_LEFT = 2;
	public const int M_RIGHT = 3;
	public const int M_STOP = 4;
	public const int D_FOWARD = 5;
	public const int D_LEFT = 6;
	public const int D_STOP = 7;

	s_Player player;

	public string[] ARY_ANI = new string[] { "UP_FOWARD", "UP_BACKWARD", "UP_LEFT SIDE",
			  								 "UP_RIGHT SIDE", "UP_STOP", "DOWN_FOWARD", 
			  								 "DOWN_LEFT SIDE", "DOWN_STOP" }; 

	float fx;
	float fz;
	bool fy;
	bool fdown;

	// Use this for initialization
	void Start () {
		player = transform.GetComponent<s_Player>();
	}

	// Update is called once per frame
	void Update () {
		if (player.get_Hp() <= 0) {
			return;
		}
		Play();
	}
	
	void Play() {
		float f_x = Mathf.Abs(fx);
		float f_z = Mathf.Abs(fz);

		int ani_index = 0;
		bool down = fdown;
		// Input below 0.11 on both axes counts as stopped. Otherwise the larger axis wins, so fx
		// -0.6 and fz 0.3 pick M_LEFT.
		float EPSILON = 0.11f;
		float f_value = 0f;
		if (down) {
			if(f_x < EPSILON && f_z < EPSILON) {
				ani_index = D_STOP;
			} else {
				ani_index = f_z >= f_x? D_FOWARD: D_LEFT;
			}
		} else {
			if(f_x < EPSILON && f_z < EPSILON) {
				ani_index = M_STOP;
			} else {
				if (f_z >= f_x) {
					ani_index = fz > 0? M_FOWARD:M_BACKWARD;
				} else {
					ani_index = fx > 0? M_RIGHT:M_LEFT;
				}
			}
		}

		switch(ani_index) {
		case M_STOP:
		case D_STOP:
			f_value = 1f;
			break;
		case M_FOWARD:
		case M_BACKWARD:
			f_value = Mathf.Abs(fz);
			break;
		case M_LEFT:
		case M_RIGHT:
			f_value = Mathf.Abs(fx);
			break;
		case D_FOWARD:
			// These two cases keep the sign, so moving backward or right with fdown set gives a
			// negative speed, which plays the clip in reverse.
			f_value = fz;
			break;
		case D_LEFT:
			f_value = -fx;
			break;
		}

		string st_ani = ARY_ANI[ani_index];
		float change = 1;
		switch(ani_index) {
		case M_FOWARD:
		case M_STOP:
			change = 6f;
			break;
		case M_BACKWARD:
			change = 7f;
			break;
		case M_LEFT:
		case M_RIGHT:
			change = player.isPlayer? 5f: 3f;
			break;
		case D_FOWARD:
		case D_STOP:
			change = 3f;
			break;
		case D_LEFT:
			change = 1.5f;
			break;
		}
		// For example, speed 6 with fz 0.5 on M_FOWARD gives 6 * 0.5 / 6 = 0.5. The stop clips use
		// f_value 1.
		animation[st_ani].normalizedSpeed = (player.ai.get_Speed()*f_value)/change;
		animation.CrossFade(st_ani);
	}
	
	public void set_Move_Foward(float f_value) {
		fz = f_value;
	}
	
	public void set_Move_Side(float f_value) {
		fx = f_value;
	}

	public void set_Move_Jump(bool isFlag) {
		fy = isFlag;
	}
	
	public void set_Move_Standing(bool isFlag) {
		fdown = (isFlag==true)?false:true;
	}

	public float get_Move_Foward() {
		return fz;
	}

	public float get_Move_Side() {
		return fx;
	}
}
