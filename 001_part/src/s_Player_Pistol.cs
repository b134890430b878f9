/*
 * Drives handgun firing, reloading, weapon change and running for the owning player while the
 * selected weapon is a handgun. init, called from Start, picks the shot clip by weapon name, names
 * the reload clip and loads sounds from weapon slot 1. If that slot is not a handgun, ANI_SHOT
 * stays null. Update counts a fire cooldown down each frame. In the normal state it checks reload,
 * then a pending weapon change, then firing. OneShat spends one bullet, plays effects and sends a
 * hit scattered by the player's accuracy rate, which each shot then raises.
 */
using UnityEngine;
using System.Collections.Generic;

public class s_Player_Pistol : MonoBehaviour {

	s_Player player;
	s_Player_Ai ai;
	const int DEPTH_NORMAL = 0;
	const int DEPTH_SHOT = 1;
	const int DEPTH_RELOAD = 2;
	const int DEPTH_CHANGE = 4;
	const int DEPTH_RUN = 5;
	int depth = DEPTH_NORMAL;
	
	public string ANI_RELOAD;
	
	private string ANI_SHOT;
	private string ANI_CHANGE = "CHANGE";
	
	public string ANI_RUN = "RUN_PISTOL";
	
	bool isShot = false;
	float time_shot = 0f;
	
	AudioClip snd_fire;
	AudioClip snd_reload;
	
	// Use this for initialization
	void Start () {
		player = transform.GetComponent<s_Player>();
		ai = transform.GetComponent<s_Player_Ai>();
		init();
	}
	
	void init() {
		if (player.get_Weapon(1).type_weapon != WEAPON_TYPE.kWeaponType_Handgun)
			return;
		
		ST_WEAPON st_weapon = player.get_Weapon(1);
                                        
		ANI_SHOT = get_ShotType();
		ANI_RELOAD = "RELOAD_" + st_weapon.ori_name;
		
		snd_fire   = player.get_AudioClip("sound/weapon/SF_S_G_" + st_weapon.ori_name + "_F");    //발사
        snd_reload = player.get_AudioClip("sound/weapon/SF_S_G_" + st_weapon.ori_name + "_R");    //장전
	}
	
	public void set_WeaponInit() {
		animation.Stop(ANI_SHOT);
		animation.Stop(ANI_RUN);
		animation.Stop(ANI_CHANGE);
		animation.Stop(ANI_RELOAD);
		depth = DEPTH_NORMAL;
	}
	
	string get_ShotType() {
		ST_WEAPON st_weapon = player.get_Weapon(1);
		// The four listed names use SHOT_PISTOL2; any other name uses SHOT_PISTOL1.
		switch (st_weapon.name) {
		case "BerettaM92F":
		case "Glock23":
		case "M945c":
		case "LTD.BerettaM92F":
			return "SHOT_PISTOL2";
			
		default:
			return "SHOT_PISTOL1";
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (player.get_Hp() == 0) return;
		
		int w_select = player.get_WeaponSelect();
		ST_WEAPON st_weapon = player.get_Weapon(w_select);
		if (st_weapon.type_weapon != WEAPON_TYPE.kWeaponType_Handgun) {
			if(ANI_SHOT != null)
				animation[ANI_SHOT].normalizedSpeed = 0;
			
			depth = DEPTH_NORMAL;
			return;
		}
		
		isShot = player.state.btn_Fire;
		bool isReload = player.state.btn_Reload;
		
		bool isBreak = animation.IsPlaying(ANI_RELOAD);
		bool isThrowing = animation.IsPlaying("SHOT_GRENADE");
		
		time_shot -= Time.deltaTime;
		switch (depth) {
		case DEPTH_NORMAL:
			ai.isReload = false;
			if (isReload) {
				// The reload clip plays at 0.46 speed, and the reload state waits until it stops
				// before refilling.
				animation[ANI_RELOAD].normalizedSpeed = 0.46f;
				animation.CrossFade(ANI_RELOAD);
				player.Sound(snd_reload);
				depth = DEPTH_RELOAD;
			}
			else if (ai.isWeaponChange) {
				ai.isWeaponChange = false;
				animation.Play(ANI_CHANGE);
				animation.CrossFade(ANI_SHOT);
				depth = DEPTH_CHANGE;
			}
			else if (!isThrowing && time_shot < 0f && isShot && st_weapon.BULLETS_CLIP_CNT > 0) {
				if (animation[ANI_SHOT].normalizedSpeed == 0)
					animation[ANI_SHOT].normalizedSpeed = 3f;
				// The cooldown is 0.08 + (100 - speed_shot) * 0.003 s, so speed_shot 50 gives 0.23
				// s and 100 gives 0.08 s.
				float f_delay1 = 0.08f + (100f - st_weapon.speed_shot)*0.003f;
				time_shot = f_delay1;
				OneShat();
				animation[ANI_SHOT].time = 0f;
				animation.Play(ANI_SHOT);
			}
			else {
				animation.CrossFade(ANI_SHOT);
				
				if (player.state.btn_Run) {
					depth = DEPTH_RUN;
				}
			}
			break;
		
		case DEPTH_RELOAD:
			ai.isReload = true;
			if (isBreak == false) {
				// Passes 1 after a normal reload and -1 when a grenade throw is playing as the
				// reload ends.
				player.reload(isThrowing?-1:1);
				depth = DEPTH_NORMAL;
			}
			break;
		
		case DEPTH_CHANGE:
			if (animation.IsPlaying(ANI_CHANGE))
				break;
			depth = DEPTH_NORMAL;
			break;
			
		case DEPTH_RUN:
			// Freezing the shot clip here is why a shot first resets a zero speed to 3.
			animation[ANI_SHOT].normalizedSpeed = 0f;
			animation.CrossFade(ANI_RUN);
			
			if (player.state.btn_Run == false) {
				depth = DEPTH_NORMAL;
			}
			break;
		}
	}
	
	void OneShat() {
		int w_select = player.get_WeaponSelect();
		ST_WEAPON st_weapon = player.get_Weapon(w_select);
		
		player.Sound(snd_fire);
		Transform t_camera = player.get_Camera();
		
		st_weapon.set_Bullets(st_weapon.BULLETS_CLIP_CNT - 1);
		player.set_Effect_Flame();
		player.set_Effect_Shell();
		
		Vector3 v_dir = t_camera.forward;
		float change = 500;
		// Spread is up to rate / 500 per axis, so rate 100 gives ±0.2. The rate then grows by
		// speed_aim / 1000.
		float f_accurate = player.get_AccuracyRate()/change;
		v_dir += t_camera.up * Random.Range(-f_accurate, f_accurate);
		v_dir += t_camera.right * Random.Range(-f_accurate, f_accurate);
		player.add_AccuracyRate(st_weapon.speed_aim/(change*2));
		player.set_Hitting(true, player.get_Damage(st_weapon), v_dir, 100);

		ai.sight.set_Shake(0.3f);
	}
	
	public void set_Shot(bool isPress) {
		isShot = isPress;
	}
}
