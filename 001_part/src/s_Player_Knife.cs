/*
 * Runs a per-frame knife state machine for the owning player while the selected weapon is a knife,
 * reading fire and run input from the player's state. Start links the player and AI components and
 * calls init, which loads the fire sound and finds the knife's transform from weapon slot 2. In
 * the normal state a pending weapon change wins over a swing. A swing needs no grenade throw
 * playing and an expired 0.7 s cooldown. Each swing plays the sound, and coroutines add a
 * kinematic rigidbody to the knife at 0.2 s if it has none and destroy it at 0.5 s.
 */
using UnityEngine;
using System.Collections;

public class s_Player_Knife : MonoBehaviour {

	s_Player player;
	s_Player_Ai ai;
	const int DEPTH_NORMAL = 0;
	const int DEPTH_SHOT = 1;
	const int DEPTH_RELOAD = 2;
	const int DEPTH_CHANGE = 4;
	const int DEPTH_RUN = 5;
	int depth = DEPTH_NORMAL;
	
	private string ANI_SHOT = "SHOT_KNIFE";
	private string ANI_CHANGE = "CHANGE";

	public string ANI_RUN = "RUN_KNIFE";

	bool isShot = false;
	float time_shot = 0;

	AudioClip snd_fire;
	
	Transform t_knife;

	// Use this for initialization
	void Start () {
		player = transform.GetComponent<s_Player>();
		ai = transform.GetComponent<s_Player_Ai>();
		init();
	}

	void init() {
		// Setup runs only when slot 2 holds a knife; otherwise snd_fire and t_knife keep their
		// defaults.
		if (player.get_Weapon(2).type_weapon != WEAPON_TYPE.kWeaponType_Knife)
			return;
				
		ST_WEAPON st_weapon = player.get_Weapon(2);

		snd_fire = player.get_AudioClip("sound/weapon/SF_S_G_" + st_weapon.ori_name + "_F");    //발사

		t_knife = player.weapon_folder.Find(st_weapon.name);
	}
	
	public void set_WeaponInit() {
		animation.Stop(ANI_SHOT);
		animation.Stop(ANI_RUN);
		animation.Stop(ANI_CHANGE);
		depth = DEPTH_NORMAL;
	}
	
	// Update is called once per frame
	void Update () {
		if (player.get_Hp() == 0) return;
		
		int w_select = player.get_WeaponSelect();
		ST_WEAPON st_weapon = player.get_Weapon(w_select);
		// With another weapon selected, the shot clip is frozen at speed 0 and the state drops
		// back to normal.
		if (st_weapon.type_weapon != WEAPON_TYPE.kWeaponType_Knife) {
			if(ANI_SHOT != null)
				animation[ANI_SHOT].normalizedSpeed = 0;
	
			depth = DEPTH_NORMAL;
			return;
		}
		
		isShot = player.state.btn_Fire;

		bool isThrowing = animation.IsPlaying("SHOT_GRENADE");

		time_shot -= Time.deltaTime;
		switch (depth) {
		case DEPTH_NORMAL:
			if (ai.isWeaponChange) {
				ai.isWeaponChange = false;
				animation.Play(ANI_CHANGE);
				animation.CrossFade(ANI_SHOT);
				depth = DEPTH_CHANGE;
			}
			else if (!isThrowing && time_shot < 0f && isShot) {
				// Speed 0 is left by the run state or by deselection, so it is restored to 1.5
				// before a swing.
				if (animation[ANI_SHOT].normalizedSpeed == 0)
					animation[ANI_SHOT].normalizedSpeed = 1.5f;
				time_shot = 0.7f;
				OneShot();

				animation[ANI_SHOT].time = 0;
				animation.CrossFade(ANI_SHOT);
			}
			else {
				// isKnife is 1 for the first 0.5 s of the 0.7 s cooldown: 0.3 s after a swing
				// time_shot is 0.4, which is above 0.2, so it is 1.
				player.state.isKnife = (byte)((time_shot > 0.2f)?1:0);
				animation.CrossFade(ANI_SHOT);

				if (player.state.btn_Run) {
					depth = DEPTH_RUN;
				}
			}
			break;
		
		case DEPTH_CHANGE:
			if (animation.IsPlaying(ANI_CHANGE))
				break;
			
			depth = DEPTH_NORMAL;
			break;
			
		case DEPTH_RUN:
			animation[ANI_SHOT].normalizedSpeed = 0f;
			animation.CrossFade(ANI_RUN);
			
			if (player.state.btn_Run == false) {
				depth = DEPTH_NORMAL;
			}
			break;
		}
	}

	public void OneShot() {
		StartCoroutine( set_Sound(0f) );	
		StartCoroutine( add_Rigidbody(0.2f) );
		StartCoroutine( del_Rigidbody(0.5f) );
	}
	
	public void set_Shot(bool isPress) {
		isShot = isPress;
	}

	IEnumerator set_Sound(float delay) {
		yield return new WaitForSeconds(delay);
		player.Sound(snd_fire);
	}

	IEnumerator add_Rigidbody(float delay) {
		yield return new WaitForSeconds(delay);
		if (t_knife.rigidbody == null) {
			Rigidbody rigid = t_knife.gameObject.AddComponent<Rigidbody>();
			rigid.isKinematic = true;
			rigid.useGravity = false;
		}
	}
	
	IEnumerator del_Rigidbody(float delay) {
		yield return new WaitForSeconds(delay);
		Destroy(t_knife.rigidbody);
	}	
}
