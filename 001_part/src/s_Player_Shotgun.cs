/*
 * Drives the shotgun for the owning player while the selected weapon is a shotgun, with no fire
 * timer. A shot moves through DEPTH_SHOT and DEPTH_SHOT2, and firing is possible again only after
 * they return to normal. Reloading loads shells one at a time: a lowering clip, then one shell
 * clip per missing round, then the ANI_RELOAD clip, after which player.reload is called. A grenade
 * throw during a shot or reload state cuts it short and returns to normal. OneShat fires eight
 * scattered pellets per shell, and any shell effect comes from DEPTH_SHOT2.
 */
using UnityEngine;

public class s_Player_Shotgun : MonoBehaviour {

	s_Player player;
	s_Player_Ai ai;
	const int DEPTH_NORMAL = 0;
	const int DEPTH_SHOT = 1;
	const int DEPTH_SHOT2 = 2;
	const int DEPTH_RELOAD = 3;
	const int DEPTH_CHANGE = 4;
	const int DEPTH_RUN = 5;
	
	const int DEPTH_RELOAD_1 = 10;
	const int DEPTH_RELOAD_2 = 11;
	const int DEPTH_RELOAD_3 = 12;

	public const float R1_time = 0.25f;
	public const float R2_time = 0.7f;
	int depth = DEPTH_NORMAL;

	bool isShot = false;
	bool isShell = false;

	int cnt_reload = 0;

	AudioClip snd_fire;
	AudioClip snd_reload;
	AudioClip snd_bullet;

	public string ANI_RELOAD = string.Empty;
	public string ANI_RELOAD_1 = "RELOAD_SHOTGUN_DOWN";
	public string ANI_RELOAD_2 = "RELOAD_SHOTGUN_BULLET";
	private string ANI_SHOT = "SHOT_SHOTGUN";
	private string ANI_CHANGE = "CHANGE";

	public string ANI_RUN = "RUN_SHOTGUN";

	// Use this for initialization
	void Start () {
		player = transform.GetComponent<s_Player>();
		ai = transform.GetComponent<s_Player_Ai>();
		init();
	}

	void init() {
		if (player.get_Weapon(1).type_weapon != WEAPON_TYPE.kWeaponType_Shotgun)
			return;
		
		ST_WEAPON st_weapon = player.get_Weapon(1);

		ANI_RELOAD = "RELOAD_" + st_weapon.ori_name;

		snd_fire = player.get_AudioClip("sound/weapon/SF_S_G_" + st_weapon.ori_name + "_F");    //발사
		snd_reload = player.get_AudioClip("sound/weapon/SF_S_G_" + st_weapon.ori_name + "_R");    //장전
		snd_bullet = player.get_AudioClip("sound/weapon/SF_S_G_" + st_weapon.ori_name + "_B");	//총알넣기
	}

	public void set_WeaponInit() {
		animation.Stop(ANI_SHOT);
		animation.Stop(ANI_RUN);
		animation.Stop(ANI_CHANGE);
		animation.Stop(ANI_RELOAD);
		animation.Stop(ANI_RELOAD_1);
		animation.Stop(ANI_RELOAD_2);
		depth = DEPTH_NORMAL;
	}

	// Update is called once per frame
	void Update () {
		if (player.get_Hp() == 0) return;
		
		int w_select = player.get_WeaponSelect();
		ST_WEAPON st_weapon = player.get_Weapon(w_select);
		if (st_weapon.type_weapon != WEAPON_TYPE.kWeaponType_Shotgun) {
			if(ANI_SHOT != null)
				animation[ANI_SHOT].normalizedSpeed = 0;
			
			depth = DEPTH_NORMAL;
			return;
		}
		
		isShot = player.state.btn_Fire;
		bool isReload = player.state.btn_Reload;
		bool isThrowing = animation.IsPlaying("SHOT_GRENADE");
		switch (depth) {
		case DEPTH_NORMAL:
			ai.isReload = false;
			if (isReload) {
				// 재장전
				cnt_reload = st_weapon.BULLETS_CLIP_MAX - st_weapon.BULLETS_CLIP_CNT;
				// cnt_reload is the number of missing shells, so max 8 with 3 loaded gives 5 shell
				// loads. A full clip gives 0 and goes straight to the closing clip.
				depth = DEPTH_RELOAD_1;
			}
			else if (ai.isWeaponChange) {
				ai.isWeaponChange = false;
				animation.Play(ANI_CHANGE);
				animation.CrossFade(ANI_SHOT);
				depth = DEPTH_CHANGE;
			}
			else if (!isThrowing && isShot && st_weapon.BULLETS_CLIP_CNT > 0) {
				if (animation[ANI_SHOT].normalizedSpeed == 0)
					animation[ANI_SHOT].normalizedSpeed = 1.3f;
				OneShat();
				animation[ANI_SHOT].time = 0f;
				animation.Play(ANI_SHOT);
				
				// DEPTH_SHOT blocks the next shot until the post-shot sequence finishes, even with
				// fire held.
				depth = DEPTH_SHOT;
			}
			else {
				animation.CrossFade(ANI_SHOT);
				
				if (player.state.btn_Run) {
					depth = DEPTH_RUN;
				}
			}
			break;
		
		case DEPTH_SHOT:
			if(isThrowing) {
				// A throw jumps the shot clip to 3 s in and returns to normal without finishing
				// the sequence.
				animation[ANI_SHOT].time = 3f;
				animation.CrossFade(ANI_SHOT);
				depth = DEPTH_NORMAL;
				break;
			}
			// For these names, the pump clip ANI_RELOAD starts 0.2 s before the shot clip ends.
			// Other names go straight to DEPTH_SHOT2.
			if (st_weapon.name == "Remington M870" || st_weapon.name == "GOLD Remington M870") {
				float f_length2 = animation[ANI_SHOT].length - 0.2f;
				if (animation[ANI_SHOT].time >= f_length2) {
					animation.CrossFade(ANI_RELOAD);
					isShell = false;
					depth = DEPTH_SHOT2;
				}
			}
			else {
				isShell = false;
				depth = DEPTH_SHOT2;
			}
			break;
		
		case DEPTH_SHOT2:
			if(isThrowing) {
				animation[ANI_SHOT].time = 3f;
				animation.CrossFade(ANI_SHOT);
				depth = DEPTH_NORMAL;
				break;
			}
			if (st_weapon.name == "Remington M870" || st_weapon.name == "GOLD Remington M870") {
				// isShell makes the shell effect fire once per shot, when the pump clip passes 0.5
				// s.
				if (isShell == false && animation[ANI_RELOAD].time > 0.5f) {
					isShell = true;
					player.set_Effect_Shell();
				}

				if (animation.IsPlaying(ANI_RELOAD)) {
					break;
				}
			}
			else if (st_weapon.name == "Benelli M1" || st_weapon.name == "GOLD Benelli M1" || st_weapon.name == "ALCAD Benelli M1") {
				// The Benelli names eject at once, then wait for the shot clip's time to reach its
				// length. Any other name returns to normal with no shell effect.
				if (isShell == false) {
					isShell = true;
					player.set_Effect_Shell();
				}
				if (animation[ANI_SHOT].time < animation[ANI_SHOT].length) {
					break;
				}
			}
			depth = DEPTH_NORMAL;
			break;
			
		case DEPTH_RELOAD_1:
			if(isThrowing) {
				animation[ANI_SHOT].time = 3f;
				animation.CrossFade(ANI_SHOT);
				player.reload(-1);
				depth = DEPTH_NORMAL;
				break;
			}
			// ai.isReload stays true through the later reload states until the normal state clears
			// it.
			ai.isReload = true;
			animation.CrossFade(ANI_RELOAD_1);
			// The lowering clip runs until it passes R1_time (0.25 s), then shell loading starts.
			if (animation[ANI_RELOAD_1].time > R1_time) {
				depth = DEPTH_RELOAD_2;
			}
			break;

		case DEPTH_RELOAD_2:
			if(isThrowing) {
				animation[ANI_SHOT].time = 3f;
				animation.CrossFade(ANI_SHOT);
				player.reload(-1);
				depth = DEPTH_NORMAL;
				break;
			}
			// A new shell can start once the previous shell clip has stopped or passed R2_time
			// (0.7 s).
			bool wait = true;
			if (animation.IsPlaying(ANI_RELOAD_2) == false)
				wait = false;
			if (animation[ANI_RELOAD_2].time > R2_time)
				wait = false;

			// Starting a shell sets wait, so the closing branch below can't run in the same frame.
			// With cnt_reload 2, the closing clip starts only after the second shell clip ends or
			// passes 0.7 s.
			if (cnt_reload > 0 && wait == false) {
				cnt_reload--;
				animation.CrossFade(ANI_RELOAD_2);
				animation[ANI_RELOAD_2].time = 0f;
				player.Sound(snd_bullet);
				wait = true;
			}
			
			
			if (cnt_reload == 0 && wait == false) {
				animation.CrossFade(ANI_RELOAD);
				player.Sound(snd_reload);
				depth = DEPTH_RELOAD_3;
			}
			break;
			
		case DEPTH_RELOAD_3:
			if (animation.IsPlaying(ANI_RELOAD) == false) {
				// Passes 1 after a full sequence, or -1 if a grenade throw is playing as the
				// closing clip ends.
				player.reload(isThrowing?-1:1);
				animation.CrossFade(ANI_SHOT);
				animation[ANI_SHOT].time = 3f;
				depth = DEPTH_NORMAL;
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
	
	void OneShat() {
		int w_select = player.get_WeaponSelect();
		ST_WEAPON st_weapon = player.get_Weapon(w_select);
		
		player.Sound(snd_fire);
		Transform t_camera = player.get_Camera();
		
		st_weapon.set_Bullets(st_weapon.BULLETS_CLIP_CNT - 1);
		player.set_Effect_Flame();

		// 데미지 계산
		float change = 100;
		float f_accurate = player.get_AccuracyRate()/change;
		// Fires eight pellets, each with its own offset up to rate / 100 per axis and full weapon
		// damage. The rate rises once by speed_aim / 100 after all of them.
		for (int i=0; i < 8; i++) {
			Vector3 v_dir = t_camera.forward;
			v_dir += t_camera.up * Random.Range(-f_accurate, f_accurate);
			v_dir += t_camera.right * Random.Range(-f_accurate, f_accurate);
			player.set_Hitting(true, player.get_Damage(st_weapon), v_dir, 100);
		}
		player.add_AccuracyRate(st_weapon.speed_aim/change);

		ai.sight.set_Shake(0.3f);
	}
	
	public void set_Shot(bool isPress) {
		isShot = isPress;
	}
}
