/*
 * Runs the sniper's animation and firing state machine each frame. init reads the slot-0 weapon
 * once to build animation and sound names. Update holds DEPTH_NORMAL while the selected weapon is
 * not a sniper; otherwise it moves between the normal, reload, change and run depths based on
 * button state and ai flags. OneShat spends a bullet, plays effects, sends a hit along the
 * camera's forward direction and applies recoil when the local player is zoomed.
 */
using UnityEngine;

public class s_Player_Sniper : MonoBehaviour
{
	const int DEPTH_NORMAL = 0;
	const int DEPTH_RUN = 5;
	const int DEPTH_SHOT = 1;
	const int DEPTH_RELOAD = 2;
	const int DEPTH_CHANGE = 4;

	int depth;

	s_Player player;
	s_Player_Ai ai;
	bool isShot;

	public string ANI_RELOAD;
	string ANI_SHOT;
	string ANI_CHANGE = "CHANGE";
	public string ANI_RUN = "RUN_SNIPER";
	float time_shot;


	AudioClip snd_fire;
	AudioClip snd_reload;

	void Start()
	{
		player = transform.GetComponent<s_Player> ();
		ai = transform.GetComponent<s_Player_Ai> ();

		init ();
	}

	void init()
	{
		// Names and sounds are set only when slot 0 holds a sniper; otherwise ANI_SHOT stays null,
		// which the non-sniper branch of Update checks.
		if (player.get_Weapon(0).type_weapon != Constant.WEAPON_SNIPER)
			return;

		ST_WEAPON wp = player.get_Weapon(0);
		// PSG-1 gets its own shot clip, while the reload clip and sound paths are built from
		// ori_name for every weapon.
		ANI_SHOT = (wp.ori_name == "PSG-1")?"SHOT_PSG-1":"SHOT_SNIPER";
		ANI_RELOAD = "RELOAD_"+wp.ori_name;
		snd_fire = player.get_AudioClip("sound/weapon/SF_S_G_"+ wp.ori_name + "_F");
		snd_reload = player.get_AudioClip("sound/weapon/SF_S_G_"+ wp.ori_name +"_R");
	}

	public void set_WeaponInit()
	{
		animation.Stop (ANI_SHOT);
		animation.Stop (ANI_RUN);
		animation.Stop (ANI_CHANGE);
		animation.Stop (ANI_RELOAD);

		depth = DEPTH_NORMAL;
	}

	void Update()
	{
		if (player.get_Hp () == 0)
			return;

		int index = player.get_WeaponSelect();
		ST_WEAPON cur_wp = player.get_Weapon(index);

		if (cur_wp.type_weapon != Constant.WEAPON_SNIPER) {
			// Speed 0 freezes the shot clip while another weapon is out; the shot branch restores
			// speed 1.
			if(ANI_SHOT != null)
				animation [ANI_SHOT].normalizedSpeed = 0;
			depth = DEPTH_NORMAL;
			return;
		}

		isShot = player.state.btn_Fire;
		bool isReload = player.state.btn_Reload;
		bool isThrow = animation.IsPlaying ("SHOT_GRENADE");
		bool isReloadAnim = animation.IsPlaying (ANI_RELOAD);
		time_shot -= Time.deltaTime;

		switch(depth)
		{
		case DEPTH_NORMAL:
			ai.isReload = false;

			if (isReload) {
				animation.CrossFade(ANI_RELOAD);
				player.Sound(snd_reload);
				depth = DEPTH_RELOAD;
			} else if (ai.isWeaponChange) {
				ai.isWeaponChange = false;
				animation.Play (ANI_CHANGE);
				animation.CrossFade (ANI_SHOT);
				depth = DEPTH_CHANGE;
			} else if (!isThrow && time_shot < 0 && isShot && cur_wp.BULLETS_CLIP_CNT > 0) // shot
			{
				if(animation[ANI_SHOT].normalizedSpeed == 0)
					animation[ANI_SHOT].normalizedSpeed = 1;

				// The cooldown shrinks as speed_shot rises: speed 80 gives (100 - 80) * 0.02 = 0.4
				// seconds between shots.
				time_shot = (100 - cur_wp.speed_shot) * 0.02f;

				OneShat();
				// Rewinding to 0 restarts the clip even if the previous shot is still playing.
				animation[ANI_SHOT].time = 0;
				animation.Play(ANI_SHOT);			
			} else {
				animation.CrossFade(ANI_SHOT);

				if(player.state.btn_Run == true)
				{
					depth = DEPTH_RUN;
				}
			}

			break;
		case DEPTH_RELOAD:
			ai.isReload = true;

			if(player.isPlayer == true) UI_Control.instance.is_Zoom = 0;
			// The reload ends when its clip stops; player.reload receives -1 while a grenade throw
			// is playing and 0 otherwise.
			if(isReloadAnim == false)
			{
				player.reload(isThrow ? -1 : 0);
				depth = DEPTH_NORMAL;
			}
			break;
		case DEPTH_CHANGE: // weapon change
			if(animation.IsPlaying(ANI_CHANGE) == true)
				break;

			depth = DEPTH_NORMAL;
			break;
		case DEPTH_RUN:
			// Running also freezes the shot clip, which the next shot unfreezes.
			animation[ANI_SHOT].normalizedSpeed = 0;
			animation.CrossFade(ANI_RUN);
			if(player.state.btn_Run == false)
				depth = DEPTH_NORMAL;
			break;
		}
	}

	void OneShat()
	{
		int index = player.get_WeaponSelect();
		ST_WEAPON cur_wp = player.get_Weapon(index);
		
		player.Sound (snd_fire);
		Transform cameraTransform = player.get_Camera ();
		
		cur_wp.set_Bullets (cur_wp.BULLETS_CLIP_CNT - 1);
		player.set_Effect_Flame ();
		player.set_Effect_Shell ();
		
		Vector3 dir = cameraTransform.forward;

		player.set_Hitting(true, player.get_Damage(cur_wp), dir, 400);

		if (player.isPlayer == true && UI_Control.instance.is_Zoom > 0) {
			player.script_sight.set_ShakeSniper(3.0f);
		}
	}

	public void set_Shot(bool isPress)
	{
		isShot = isPress;
	}
}
