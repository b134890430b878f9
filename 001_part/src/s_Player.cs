/*
 * Controls one character in a networked shooter, for both the local user and others in the room,
 * and the field isPlayer tells the two apart. Start gathers sibling components and effect prefabs,
 * then calls setRespawn. From then on, Update runs a small state machine in depth: 1 is playing, 3
 * is dead and 4 is respawning. Hit rays, reloads, damage and fall damage all change HP through the
 * HP property. That property keeps hp and a second copy in _hp, so both must be written together
 * through set_GameData. The weapon slots in weapon_inven are filled by set_WeaponInit.
 */
using UnityEngine;
using System.Collections.Generic;


public class s_Player : MonoBehaviour 
{
	/// <summary>
	/// Replaced in Start by the PlayerBuffer component found on the same object, so the instance
	/// created here is only used until then.
	/// </summary>
	public PlayerBuffer state = new PlayerBuffer();
	const float SET_HP = 100f;

	public s_Player_Ai  ai;
	public s_Player_Info info;
	/// <summary>
	/// depth holds the Update state: 1 play, 3 dead, 4 respawn setup.
	/// </summary>
	public int depth, motion;
	public s_Player_Sight script_sight;
	public Transform weapon_folder;
	public Main main;
	public ST_PLAYER player_data;
	public bool isPlayer = true;
	public Flash script_flash;
	public float hp;
	/// <summary>
	/// Second copy of hp. If the two differ, the HP getter quits the application and returns 0.
	/// </summary>
	private float _hp;
	
	private int sel_weapon;
	/// <summary>
	/// Second copy of sel_weapon, checked and written through UserData by SEL_WEAPON.
	/// </summary>
	private float _sel_weapon;
	
	public ST_WEAPON[] weapon_inven;

	private bool is_set;

	private AudioSource audio_source;
	public float bullet_accuracy;
	private float bullet_accuracy_init;
	/// <summary>
	/// Upper bound for bullet_accuracy and the scale used by the accuracy methods.
	/// </summary>
	private float MAX_ACCURACY = 30.0f;

	/// <summary>
	/// Seconds left in which set_Add_Hp ignores damage. It is set to Constant.TIME_RESPAWN on
	/// respawn and counts down in Update.
	/// </summary>
	private float time_donthit;



	private string DEAD = "DIE";

	public void Sound(AudioClip clip) 
	{
		if(clip != null && audio_source != null)
		{
			audio_source.PlayOneShot(clip);
		}
	}

	public void StopSound()
	{
		audio_source.Stop();
	}

	private int[] w_list;


	private CharacterController cc;
	
	private float hit_time;
	private Vector3 hit_target;
	private int hit_type;
	
	private Transform cam;
	
	private float time_dead;
	private float time_fall;
	private int respawn_count;

	private s_Player_Rifle script_rifle;
	private s_Player_Machine script_machine;
	private s_Player_Sniper script_sniper;
	private s_Player_Shotgun script_shotgun;
	private s_Player_Pistol script_pistol;
	private s_Player_Knife script_knife;
	private s_Player_Grenade script_grenade;

	/// <summary>
	/// Index 0 is blood, 1 smoke and 2 metal, matching spark_index in set_Hitting.
	/// </summary>
	public ParticleEmitter[] spark = new ParticleEmitter[3];
	/// <summary>
	/// Index 0 is metal, 1 stone and 2 wood. set_Hitting maps its own mark_index values onto these.
	/// </summary>
	public Transform[] bmark = new Transform[3];
	public Transform[] bshell = new Transform[3];
	
	public Effect_Camera effect_cam;

	public AudioClip snd_fall;
	/// <summary>
	/// Most negative vertical speed seen since the character last touched the ground. It is reset
	/// to 0 on landing.
	/// </summary>
	private float fall_max_speed;

	void Start()
	{
		// HP is set before anything else so the hp/_hp pair matches from the first frame.
		HP = SET_HP;

		main = Main.instance;
		
		string t_path = "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck";
		string r_path = "/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/Weapon";
		weapon_folder = transform.Find(t_path + r_path);
		script_flash = transform.Find("flash").GetComponent<Flash>();

		// weapon_folder must already be found here, because set_Weapon_On looks the weapon model
		// up under it.
		set_Weapon_On(get_Weapon().id);
		
		ai = transform.GetComponent<s_Player_Ai>();
		info = transform.GetComponent<s_Player_Info>();
		state = transform.GetComponent<PlayerBuffer>();
		script_machine = transform.GetComponent<s_Player_Machine>();
		script_rifle = transform.GetComponent<s_Player_Rifle>();
		script_sniper = transform.GetComponent<s_Player_Sniper>();
		script_shotgun = transform.GetComponent<s_Player_Shotgun>();
		script_pistol = transform.GetComponent<s_Player_Pistol>();
		script_sight = transform.GetComponent<s_Player_Sight>();
		script_knife = transform.GetComponent<s_Player_Knife>();
		script_grenade = transform.GetComponent<s_Player_Grenade>();
		
		motion = 0;
		
		cam = transform.Find("Camera");
		effect_cam = cam.GetComponent<Effect_Camera>();

		Transform t_effect = main.t_Effect;
		spark[0] = t_effect.Find("particle_blood").particleEmitter;
		spark[1] = t_effect.Find("particle_smoke").particleEmitter;
		spark[2] = t_effect.Find("particle_metal").particleEmitter;

		bmark[0] = t_effect.Find("bulletmark_metal");
		bmark[1] = t_effect.Find("bulletmark_stone");
		bmark[2] = t_effect.Find("bulletmark_wood");

		bshell[0] = t_effect.Find("Shell_rifle");
		bshell[1] = t_effect.Find("Shell_pistol");
		bshell[2] = t_effect.Find("Shell_shotgun");

		cc = transform.GetComponent<CharacterController>();
		audio_source = transform.Find("Camera").GetComponent<AudioSource>();

		depth = 1;
		// Copies the current selection into the buffer that is shared with other components.
		state.sel_weapon = SEL_WEAPON;
		is_set = true;
		snd_fall = get_AudioClip("sound/game/shock");

		// Runs last, because it needs script_sight, effect_cam, state and the weapon slots found
		// above.
		setRespawn();
	}

	private void Update()
	{
		// 타격 당하며. 연결 끊어질 경우
		if(player_data == null)
		{
			Destroy(transform.gameObject);
			return;
		}

		if(depth == 1) // play
		{
			fall_Dmg_Check();
			set_HackingCheck();

			// The controller is disabled in the dead state, so it is switched back on once hp is
			// positive again.
			if(hp > 0 && !cc.enabled)
			{
				cc.enabled = true;
			}

			if(cc.enabled)
			{
				time_fall = cc.isGrounded ? 0 : time_fall + Time.deltaTime;
			}

			// Five seconds in the air without landing counts as falling out of the map, and the
			// character dies.
			if(time_fall > 5)
			{
				HP = 0;
			}

			if(hp == 0)
			{
				set_Dead();
				depth = 3;
			}
		}

		else if(depth == 3) // Dead
		{
			cc.enabled = false;
			// The death animation is advanced by hand and held at 2 seconds.
			animation[DEAD].time = Mathf.Min(animation[DEAD].time + Time.deltaTime, 2);
			time_dead = Mathf.Max(time_dead - Time.deltaTime, 0);
			
			if(isPlayer)
			{
				if(time_dead == 0)
				{
					depth = 4;
				}
			}
			else if(get_Hp() > 0 && time_dead < 1) // Character
			{
				depth = 4;
			}
		}

		else if(depth == 4) // Setting
		{
			if(isPlayer)
			{
				UI_Result.view(false);
				setRespawn();
				depth = 1;
				My_Respawn_Script.view(true);
				
				// Voice
				UI_Control.instance.play_SoundVoice("sound/game/ready");
			}
			else if(get_Hp() > 0) // Character
			{
				setRespawn();
				set_Respawn_Img();
				depth = 1;
			}
		}

		hit_time = Mathf.Max(0, hit_time - Time.deltaTime);
		time_donthit = Mathf.Max(0, time_donthit - Time.deltaTime);

		if(main.DEPTH == Main.DEPTH_GAME)
		{
			set_DestroyCheck();
		}
	}

	public void set_HackingCheck()
	{
		// Clamps HP to 0..get_MaxHp() and clamps ammo so no value goes past its slot's limit. It
		// runs every frame while playing.
		HP = Mathf.Clamp(hp, 0, get_MaxHp());

		weapon_inven[0].BULLETS_CLIP_CNT = Mathf.Clamp(weapon_inven[0].BULLETS_CLIP_CNT, 0, weapon_inven[0].BULLETS_CLIP_MAX);
		weapon_inven[1].BULLETS_CLIP_CNT = Mathf.Clamp(weapon_inven[1].BULLETS_CLIP_CNT, 0, weapon_inven[1].BULLETS_CLIP_MAX);
		// 수류탄
		weapon_inven[3].BULLETS_CLIP_CNT = Mathf.Clamp(weapon_inven[3].BULLETS_CLIP_CNT, 0, get_MaxBullet(weapon_inven[3].id));
		weapon_inven[0].BULLETS_CLIP_TOTAL = Mathf.Clamp(weapon_inven[0].BULLETS_CLIP_TOTAL, 0, get_MaxBullet(weapon_inven[0].id));
		weapon_inven[1].BULLETS_CLIP_TOTAL = Mathf.Clamp(weapon_inven[1].BULLETS_CLIP_TOTAL, 0, get_MaxBullet(weapon_inven[1].id));
	}


	public void set_Dead()
	{
		Debug.Log("============== set Dead");
		animation.Stop();
		animation.Play(DEAD);
		animation[DEAD].time = 0;
		// For example, with no fast-respawn skill the timer starts at 10 seconds, and Counter
		// shows the same value.
		time_dead = get_RespawnTime();

		if(isPlayer)
		{
			UI_Result.view(true);
			Counter.view(true, time_dead);
		}
	}

	public float get_RespawnTime()
	{
		float RESPAWN = 10f;
		if(player_data.is_Special(Constant.SS_FAST_RESPAWN))
		{
			// The skill value acts as a multiplier, so 0.5 would give a 5 second respawn.
			RESPAWN *= player_data.get_SpecialAbility(Constant.SS_FAST_RESPAWN);
		}

		return RESPAWN;
	}

	public float get_MaxHp()
	{
		// The bonus is a fraction of the base. For example, an ability value of 0.2 gives 100 + 20
		// = 120.
		float addSkillHp = player_data.is_Special(Constant.SS_HP_UP) ? SET_HP * player_data.get_SpecialAbility(Constant.SS_HP_UP) : 0;

		return SET_HP + addSkillHp;
	}

	public void set_ChangeWeapon(int sel, bool isSound)
	{
		
		ST_WEAPON w = get_Weapon(sel);
		set_Weapon_On(w.id);
		set_WeaponSelect(sel);
		// Turns the weapon model on, stores the slot, flags the change for the AI script, cancels
		// any pending reload and resets the animation state of every weapon script.
		ai.isWeaponChange = true;
		state.btn_Reload = false;
		
		set_AniStopWeapon();
		StopSound();
		
		if(isSound)
		{
			Sound(main.snd_weapon_change);
		}

		if(Tutorial.instance != null)
		{
			Tutorial.instance.check_ChangeWeapon();
		}
	}

	public void set_AniStopWeapon()
	{
		script_machine.set_WeaponInit();
		script_sniper.set_WeaponInit();
		script_rifle.set_WeaponInit();
		script_pistol.set_WeaponInit();
		script_shotgun.set_WeaponInit();
		script_knife.set_WeaponInit();
	}
	
	private void set_DestroyCheck()
	{
		// Skipped for the local user's own character.
		if(player_data.id == main.st_my.id)
		{
			return;
		}
		
		// Once state.isReceive goes above 1, the character is taken as gone. The room info is
		// requested again, a leave message is shown, the room slot's link is cleared and the
		// object is destroyed.
		if(state.isReceive <= 1)
		{
			return;
		}
		
		Net net = UserData.instance.net;
		ST_ROOM room = UserData.instance.room_data;
		net.send_RoomInfo_Ex(room.ID);
		
		Message.set_Message(player_data.codename + " LEAVE", "[#ffffff]");
		
		ST_PLAYER sRemove = room.get_Data(player_data.id);
		if(sRemove != null)
		{
			sRemove.set_UserInfo(null);
		}

		Destroy(transform.gameObject);
	}

	public void set_PlayerType(bool isUser)
	{
		isPlayer = isUser;
	}
	
	public bool get_PlayerType()
	{
		return isPlayer;
	}
	
	// 리스폰 포인트
	private Transform get_RespawnTransform(Transform t_respawn)
	{	
		ST_ROOM room = UserData.instance.room_data;
		int room_type = room.TYPE;
		// The room index gives the first spawn point, so players spread out on their first spawn.
		int myIndex = room.get_Index(player_data.id);
		
		//boss, save
		if(room_type == ST_ROOM.TYPE_SINGLE || room_type == ST_ROOM.TYPE_PRACTICE)
		{
			// after the first respawn == random index
			int i_respawn = 0;
			if(respawn_count == 0)
			{
				i_respawn = myIndex;
			}
			else
			{
				// Any later respawn picks from children s0 to s9 of the respawn root.
				i_respawn = Random.Range(0, 10);
			}
			
			Transform r_point = t_respawn.Find("s" + i_respawn);
			respawn_count++;
			
			return r_point;
		}
		
		// domination
		else
		{
			int nRespawn = 0;
			if(respawn_count == 0)
			{
				// Two players share each team point on the first spawn. For example, index 5 gives
				// point 2, which is "b2" or "r2".
				nRespawn = myIndex / 2;
			}
			else
			{
				nRespawn = Random.Range(0, 5);
			}
			
			string team= get_Team() == Constant.TEAM_BLUE ? "b" : "r";
			Transform r_point = t_respawn.Find(team + nRespawn);
			respawn_count++;
			return r_point;
		}
	}
	
	private bool is_CompPosition(Vector3 pos)
	{
		ST_ROOM room = UserData.instance.room_data;		
		
		bool isOk = true;
		// Checks the six room slots and skips empty slots, slots with no transform and the local
		// user. Any other character within 3 units rejects the point.
		for(int i=0; i<6; i++)
		{
			ST_PLAYER user = room.player[i];
			
			if(user.id == 0 || user.t_player == null)
			{
				continue;
			}
			
			if(user.id == main.st_my.id)
			{
				continue;
			}
			
			if(Vector3.Distance(pos, user.t_player.position) < 3)
			{
				isOk = false;
			}
		}
		
		return isOk;
	}

	private void setRespawn()
	{
		ST_ROOM room = UserData.instance.room_data;
		
		GameObject respawn = GameObject.Find("MapRespawn");
		// With no object named MapRespawn in the scene, nothing about the respawn is reset.
		if(respawn == null)
		{
			return;
		}
		
		Transform resTr = null;
		// Tries up to 10 points. If none is clear, the last point tried is still used.
		for(int i=0; i<10; i++)
		{
			resTr = get_RespawnTransform(respawn.transform);
			
			if(is_CompPosition(resTr.position))
			{
				break;
			}
		}
		
		transform.position = resTr.position;
		// The spawn point's yaw becomes the sight's horizontal rotation, so the character faces
		// the way the point does.
		script_sight._rotation.x = resTr.rotation.eulerAngles.y;

		if(isPlayer)
		{
			UI_Control.instance.set_Standing(true);
		}

		HP = get_MaxHp();
		
		// Refills ammo from the weapon list stored by the last set_WeaponInit call.
		set_WeaponInit(w_list);

		animation.Stop(DEAD);
		animation[DEAD].time = 0;
		time_dead = 0;
		// Gives a short window after spawning in which damage is ignored.
		time_donthit = Constant.TIME_RESPAWN;
		time_fall = 0;

		state.btn_Fire = false;
		state.btn_Jump = false;
		state.btn_Reload = false;
		state.btn_Stand = true;
		state.btn_Throw = false;
		state.btn_Run = false;
		state.btn_Move = Vector2.zero;
		state.btn_Sight = Vector2.zero;
		state.info_sight = Vector2.zero;
		
		// Slot 0 is selected first. The room mode can then select a different starting slot.
		set_ChangeWeapon(0, false);
		
		effect_cam.set_Clear();
		
		switch(room.MODE)
		{
			case ST_ROOM.MODE_NORMAL:	set_ChangeWeapon(0, false);	break;
			case ST_ROOM.MODE_SNIPER:	set_ChangeWeapon(0, false);	break;
			case ST_ROOM.MODE_SHOTGUN: set_ChangeWeapon(1, false); break;
			case ST_ROOM.MODE_PISTOL: set_ChangeWeapon(1, false); break;
			case ST_ROOM.MODE_KNIFE: set_ChangeWeapon(2, false); break;
			case ST_ROOM.MODE_GRENADE: set_ChangeWeapon(2, false); break;
		}
	}
	
	public void set_WeaponInit2()
	{
		weapon_inven[0].BULLETS_CLIP_TOTAL = get_MaxBullet(w_list[0]);
		weapon_inven[1].BULLETS_CLIP_TOTAL = get_MaxBullet(w_list[1]);
		weapon_inven[3].BULLETS_CLIP_CNT = get_MaxBullet(w_list[3]);
	}

	public void set_Depth(int dep)
	{
		depth = dep;
	}
	
	public bool isSet()
	{
		return is_set;
	}
	
	public void set_ReloadSetting()
	{
		// No reload can start while a grenade throw is running.
		if(script_grenade.is_Throwing())
		{
			return;
		}
		
		int seli = get_WeaponSelect();
		ST_WEAPON w = get_Weapon(seli);
		
		// 0,1 : slot 1,2 ==>리로드 불가능,  2 : 수류탄
		if(seli == 2 || w.BULLETS_CLIP_TOTAL == 0)
		{
			return;
		}

		// 0,1 : slot 1,2 ==> 탄이 가득하면 리로드 불가능
		if(seli == 0 || seli == 1)
		{
			if(w.BULLETS_CLIP_CNT == w.BULLETS_CLIP_MAX)
			{
				return;
			}
		}

		// Only raises the reload request. The ammo itself is moved later by reload.
		state.btn_Reload = true;
	}

	public void reload(int sel)
	{
		state.btn_Reload = false;

		if(sel < 0)
		{
			return;
		}

		if(isPlayer)
		{
			ST_WEAPON w = get_Weapon(sel);
			
			if(w.BULLETS_CLIP_TOTAL > 0)
			{
				// The rounds left in the clip go back into the reserve before the clip is
				// refilled. For example, with a 30-round clip, 5 in the clip and 60 in reserve,
				// the reserve becomes 65, then 30 go into the clip and 35 stay in reserve.
				w.BULLETS_CLIP_TOTAL += w.BULLETS_CLIP_CNT;

				int amount = Mathf.Min(w.BULLETS_CLIP_MAX, w.BULLETS_CLIP_TOTAL);
				w.BULLETS_CLIP_TOTAL -= amount;
				
				w.set_Bullets(amount);
			}
		}
		else
		{
			// A non-local character takes its clip counts from the values in its buffer instead of
			// working them out here.
			get_Weapon(0).set_Bullets(state.BULLETS_W1);	
			get_Weapon(1).set_Bullets(state.BULLETS_W2);	
		}

		if(Tutorial.instance != null)
		{
			Tutorial.instance.check_Reload();
		}
	}

	public void set_WeaponInit(int[] ary)
	{
		w_list = ary;
		
		// Each of the four ids is placed by its weapon's type_slot, not by its position in the
		// array. The refills below read positions 0, 1 and 3 of the same array.
		for(int i=0; i<4; i++)
		{
			ST_WEAPON w = UserData.get_WeaponId(ary[i]);
			weapon_inven[w.type_slot].init(w);
		}

		weapon_inven[0].BULLETS_CLIP_TOTAL = get_MaxBullet(w_list[0]);
		weapon_inven[1].BULLETS_CLIP_TOTAL = get_MaxBullet(w_list[1]);
		weapon_inven[3].BULLETS_CLIP_CNT = get_MaxBullet(w_list[3]);
	}

	public int get_MaxBullet(int wid)
	{
		float addSkillBullet = 0;
		ST_WEAPON w = UserData.get_WeaponId(wid);

		// Slots 0 and 1 get one extra clip with their bullet skill. The grenade slot adds the
		// skill's value. Any other slot returns 0.
		if(w.type_slot == 0)	
		{
			addSkillBullet = w.BULLETS_CLIP_TOTAL;

			if(player_data.is_Special(Constant.SS_PRIMARY_BULLET_UP)) // rifle
			{
				addSkillBullet += w.BULLETS_CLIP_MAX;	
			}
		}
		else if(w.type_slot == 1)
		{
			addSkillBullet = w.BULLETS_CLIP_TOTAL;
			if(player_data.is_Special(Constant.SS_SECONDARY_BULLET_UP)) // machine
			{
				addSkillBullet += w.BULLETS_CLIP_MAX;
			}
		}
		
		
		// 수류탄
		else if(w.type_slot == 3)
		{
			addSkillBullet = w.BULLETS_CLIP_TOTAL;
			if(player_data.is_Special(Constant.SS_GRENADE_B_UP)) // grenade
			{
				addSkillBullet += player_data.get_SpecialAbility(Constant.SS_GRENADE_B_UP);
			}
		}

		return (int)addSkillBullet;
	}
	
	public void set_Weapon_On(int id)
	{
		ST_WEAPON w = UserData.get_WeaponId(id);
		
		// Every weapon under the folder is switched off before the matching one is switched on, so
		// only one model stays visible. If no model has the name, none is shown.
		set_Weapon_Off();
		
		Transform weapon = weapon_folder.Find(w.name);
		
		if(weapon != null)
		{
			weapon.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void set_Weapon_Off()
	{
		weapon_folder.gameObject.SetActiveRecursively(false);
	}
	
	public void set_Effect_Flame()
	{
		ST_WEAPON w = get_Weapon(get_WeaponSelect());
		// Screen shake grows with the weapon's speed_aim value.
		ai.sight.set_Shake(w.speed_aim / (200));
		script_flash.on(this);
	}
	
	public void set_Effect_Shell()
	{
		Transform shell = null;
		int seli = get_WeaponSelect();
		ST_WEAPON w = get_Weapon(seli);
		Transform ori = weapon_folder.Find(w.name);
		Transform bullet = ori.Find(w.name + "_bullet");

		// The weapon's own round model is hidden when it fires.
		if(bullet != null && bullet.renderer.enabled)
		{
			bullet.renderer.enabled = false;
		}
	
		switch(w.type_weapon)
		{
			case Constant.TYPE_PISTOL :
				// This revolver ejects no shell, so the method stops here after the round model is
				// hidden.
				if(w.name == "MR73")
				{
					return;
				}
				shell = bshell[1];
				shell.particleEmitter.localVelocity = new Vector3(0.5f, 5, 0);
				break;
			case Constant.TYPE_SHOTGUN : 
				shell = bshell[2]; 
				shell.particleEmitter.localVelocity = new Vector3(2, 6, -2);
				break;
				
			case Constant.TYPE_RIFLE:
			case Constant.TYPE_MACHINE:
				shell = bshell[0];
				shell.particleEmitter.localVelocity = new Vector3(2, 6, -1);
				break;
		}
	
		if(shell != null && bullet != null)
		{
			shell.rotation = transform.Find("Camera").rotation;
			shell.position = bullet.position;
			
			s_Player_Move script_move = transform.GetComponent<s_Player_Move>();
			float mf = script_move.get_Move_Foward();
			float ms = script_move.get_Move_Side();
			// Adds the character's forward and sideways movement to the shell's speed, so shells
			// follow the moving character.
			shell.particleEmitter.localVelocity += new Vector3(ms * 6, 0, mf * 5);
			shell.particleEmitter.Emit();
		}
	}

	public int get_WeaponSelect()
	{
		return SEL_WEAPON;
	}
	
	public void set_WeaponSelect(int ind)
	{
		SEL_WEAPON = ind;
	}

	public int SEL_WEAPON
	{
		get
		{
			// If the UserData check of the paired values fails, slot 0 is returned.
			if(!UserData.instance.check_GameData(sel_weapon, _sel_weapon))
			{
				return 0;
			}
			
			return sel_weapon;
		}
		
		set
		{
			UserData.instance.set_GameData(ref sel_weapon, ref _sel_weapon, value);
		}
	}

	public ST_WEAPON get_Weapon()
	{
		// Indexes weapon_inven with the checked selection.
		return weapon_inven[SEL_WEAPON];
	}

	public ST_WEAPON get_Weapon(int sel)
	{
		return weapon_inven[sel];
	}

	public int get_Bullet(int i_weapon)
	{
		// Reads the currently selected slot.
		int seli = get_WeaponSelect();
		ST_WEAPON w = get_Weapon(seli);
		return w.BULLETS_CLIP_CNT;
	}

	public int get_BulletTotal(int i_weapon)
	{
		int seli = get_WeaponSelect();
		ST_WEAPON w = get_Weapon(seli);
		
		return w.BULLETS_CLIP_TOTAL;
	}

	public float HP
	{		
		get 
		{ 
			// If hp and _hp differ, check_GameData quits the application, and 0 is returned.
			if(!check_GameData(hp, _hp))
			{
				return 0;
			}
			return hp;
		}
		
		set
		{
			set_GameData(ref hp, ref _hp, value);
		}
	}

	public bool check_GameData(float ori, float _temp)
	{
		// hp and _hp must always be equal. Writing either one directly, without set_GameData, sets
		// off this check.
		if(ori != _temp)
		{
			Application.Quit();
			Debug.Log("Game Quit");
			return false;
		}

		return true;
	}

	public void set_GameData(ref float ori, ref float _temp, float set_value)
	{
		if(check_GameData(ori, _temp))
		{
			// The new value is written only while the pair still matches, and is then copied to
			// the second field.
			ori = set_value;
			_temp = ori;
		}
	}

	public float get_Hp()
	{
		return HP;
	}
	
	public void set_Add_Hp(float addhp)
	{
		// Damage, meaning a negative amount, is ignored while the no-hit timer runs. Healing is
		// still applied.
		if(addhp < 0 && get_DontHitTime() > 0)
		{
			return;
		}

		// Defense reduces the amount by a percentage. For example, -20 with a defense of 10
		// becomes -20 + 2 = -18.
		addhp -= addhp * player_data.get_DefenseAdd() / SET_HP;

		HP = Mathf.Max(0, hp + addhp);
	}

	public float get_DontHitTime()
	{
		return time_donthit;
	}

	public Transform get_Camera()
	{
		return cam;
	}

	public void set_Accuracy_Init(float per)
	{
		int seli = get_WeaponSelect();
		ST_WEAPON w = get_Weapon(seli);
		
		float ENEMY_HIT = (SET_HP - w.aim_init) / 5.0f;
		
		float ADD_TIME = per;
		
		// For example, aim_init 50 and per 0 give ENEMY_HIT 10 and after_fire 30 * 10 / 100 = 3.
		// The floor then moves 20% of the way there each call.
		float after_fire = MAX_ACCURACY * (ENEMY_HIT + ADD_TIME) / SET_HP;
		bullet_accuracy_init = Mathf.Lerp(bullet_accuracy_init, after_fire, 0.2f);
	}
	
	public float get_Max_Accuracy()
	{
		return MAX_ACCURACY;
	}

	public void set_Start_Accuracy(float amount)
	{
		bullet_accuracy_init = amount;
	}
	
	public float get_AccuracyRate()
	{
		return bullet_accuracy;
	}
	
	public void add_AccuracyRate(float amount)
	{
		bullet_accuracy += MAX_ACCURACY * amount;
		
		// The spread grows by a fraction of MAX_ACCURACY and is kept between the current floor and
		// 30.
		bullet_accuracy = Mathf.Max(bullet_accuracy_init, bullet_accuracy); 
		bullet_accuracy = Mathf.Min(MAX_ACCURACY, bullet_accuracy);
	}
	
	public void set_Hit_Angle(Vector3 shooter)
	{
		// Keeps the shooter's position for 3 seconds, and Update counts hit_time down.
		hit_time = 3.0f;
		hit_target = shooter;
	}
	
	public float get_Hit_Angle()
	{
		Vector3 hit_relative = transform.InverseTransformPoint(hit_target);
		// The shooter's position in local space gives the angle: 0 is in front, 90 to the right
		// and ±180 behind.
		float hit_angle = Mathf.Atan2(hit_relative.x, hit_relative.z) * Mathf.Rad2Deg;

		return hit_angle;
	}

	public float get_HitTime()
	{
		return hit_time;
	}

	public void set_Hitting(bool isCheck, float dmg, Vector3 direction, int range)
	{
		Net net = UserData.instance.net;

		ST_ROOM room = UserData.instance.room_data;

		RaycastHit hit;
		// The ray starts half a unit in front of the camera.
		Vector3 hit_position = cam.position + (cam.forward / 2);
		
		if(Physics.Raycast(hit_position, direction, out hit, range))
		{
			if (hit.rigidbody)
			{
				hit.rigidbody.AddForceAtPosition(10.0f * direction, hit.point);
			}

			string tag = hit.transform.gameObject.tag;
			int mark_index = 0;
			int spark_index = 0;

			// Character tags get blood and no decal. Metal uses the metal decal and spark, wood
			// uses the wood decal with smoke, any other tag uses stone with smoke, and grenades
			// get neither.
			switch(tag)
			{
				case "Player" :
				case "HEAD" :
				case "BODY" :
					mark_index = 0;
					spark_index = 0;
					break;
					
				case "M_METAL" :
					mark_index = 2;
					spark_index = 2;
					break;
				
				case "M_WOOD" :
					mark_index = 3;
					spark_index = 1;
					break;
				
				case "GRENADE" :
					mark_index = -1;
					spark_index = -1;
					break;
					
				default :
					mark_index = 1;
					spark_index = 1;
					break;
			}
			
			bool isDamage = true;
			if(mark_index == 0)
			{
				s_Player enemy = hit.transform.root.GetComponent<s_Player>();
				enemy.Sound(main.snd_hit);

				// Team and clan rooms do not allow friendly damage.
				bool fcheck = (room.TYPE == ST_ROOM.TYPE_TEAM || room.TYPE == ST_ROOM.TYPE_CLAN) ? true : false;

				// few mode & enemy
				if(fcheck && get_Team() == enemy.get_Team())
				{
					isDamage = false;
				}

				// Damage is applied only from the local user's shot, and only to a living
				// character that is not the local one. The enemy's new HP is then sent on the
				// network.
				if(isCheck && isPlayer && isDamage && !enemy.isPlayer && enemy.get_Hp() > 0)
				{
					bool isHeadShot = is_HeadShot(enemy.player_data, tag);

					if(isHeadShot)
					{
						dmg = 1000; // is DIE
					}

					enemy.set_Add_Hp(-dmg);
					
					int idw = get_Weapon().id;
					int idm = player_data.id;
					int ide = enemy.player_data.id;

					net.send_GameHIt(idw, ide, idm, isHeadShot, enemy.hp
					                 , transform.position);
				}
			}
			
			if(mark_index > 0)
			{
				// Moves the decal just off the surface along the normal so it is drawn in front of
				// it.
				Vector3 hit_point = hit.point + (hit.normal / 1000);
				var rotation = Quaternion.FromToRotation(-Vector3.forward, hit.normal);
				
				Transform spr_mark = null;
				if(mark_index == 1)
				{
					spr_mark = (Transform)GameObject.Instantiate(bmark[1], hit_point, rotation);
				}
				else if(mark_index == 2)
				{
					spr_mark = (Transform)GameObject.Instantiate(bmark[0], hit_point, rotation);
				}
				else if(mark_index == 3)
				{
					spr_mark = (Transform)GameObject.Instantiate(bmark[2], hit_point, rotation);
				}
					
				if(spr_mark != null)
				{
					spr_mark.gameObject.AddComponent<Effect_BulletMark>();
				}
			}
			
			// sprk
			if(spark_index >= 0 && isDamage)
			{	
				spark[spark_index].transform.position = hit.point;
				spark[spark_index].transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
				spark[spark_index].Emit();
			}
		}
	}
	
	public void kill_Effect(int kill_type)
	{
		if(!isPlayer)
		{
			return;
		}

		int killCnt = info.CNT_KILL_ALIVE;

		// normal
		if(kill_type == 0)
		{
			// The streak shown depends on kills this life: 2 kills gives effect 1, 3 gives 2, and
			// 4 or more gives 3.
			if(killCnt == 2)
			{
				UI_KillEffect.view(true, 1);
			}
			else if(killCnt == 3)
			{
				UI_KillEffect.view(true, 2);
			}
			else if(killCnt >= 4)
			{
				UI_KillEffect.view(true, 3);
			}
		}

		else if(kill_type == 1)	// reverse
		{
			UI_KillEffect.view(true, 5);
		}

		else if(kill_type == 2)	// melee			
		{
			UI_KillEffect.view(true, 4);
		}
	}

	// 머리 했을 경우 일격필살 가능 확률%
	private bool is_HeadShot(ST_PLAYER user, string tag)
	{
		bool isHeadShot = false;
		if(tag == "HEAD")
		{
			int rand = Random.Range(0, 100);

			// 적중
			if(rand > (int)user.get_HeadshotAdd())
			{
				isHeadShot = true;
			}
		}


		return isHeadShot;
	}

	public bool is_Master()
	{
		ST_ROOM room = UserData.instance.room_data;
		
		if(player_data.id == room.master)
		{
			return true;
		}
		
		return false;
	}

	public float get_Damage(ST_WEAPON w)
	{
		// For example, with min 20 and max 30, a sniper deals 24 to 36 and a shotgun 10 to 15.
		float dmg = Random.Range(w.damage_min, w.damage_max);

		switch(w.type_weapon)
		{
			case Constant.TYPE_SNIPER: dmg *= 1.2f;	break;
			case Constant.TYPE_SHOTGUN: dmg *= 0.5f;	break;
		}

		return dmg;
	}
	
	public AudioClip get_AudioClip(string str)
	{
		return (AudioClip)Resources.Load(str);
	}

	public int get_Team()
	{
		ST_ROOM room = UserData.instance.room_data;

		return room.get_Team(player_data.id);
	}

	public bool is_Play()
	{
		// Returns false when Main is inactive or its depth is past the game stage.
		if(!main.gameObject.active || main.DEPTH > Main.DEPTH_GAME)
		{
			return false;
		}

		return true;
	}


	#region fall

	public void set_Fall(float _value)
	{
		time_fall = _value;
	}

	public void fall_Dmg_Check()
	{
		// Fall damage is worked out only for the local user's own character.
		if(Main.instance.get_Player().player_data.id != player_data.id)
		{
			return;
		}

		if(cc.velocity.y < 0)
		{
			if(cc.velocity.y < fall_max_speed)
			{
				fall_max_speed = cc.velocity.y;
			}
		}

		// The damage is applied on the first grounded frame after a fall faster than 18. For
		// example, a fall at -20 gives -10 + (-2 × 5) = -20 before defense.
		if(cc.isGrounded && time_fall > 0 && fall_max_speed < -18)
		{
			float base_value = -10;

			//-19 ~ -18 = 10;
			float fall_value = base_value + (fall_max_speed + 18) * 5;
			set_Add_Hp(fall_value);

			Sound(snd_fall);
			ai.sight.set_Shake(3);
			
			if(get_Hp() <= 0)
			{
				// A fall death is sent with a fixed killer id and kill type 3.
				UserData.instance.net.send_GameKillType(10029, player_data.id, 3);
			}
		}
		
		// The peak speed is cleared on every grounded frame, so each fall is measured on its own.
		if(cc.isGrounded)
		{
			fall_max_speed = 0;
		}
	}
	#endregion fall

	#region respawn+
	public void set_Respawn_Img()
	{
		GameObject respawn = (GameObject)Instantiate(Resources.Load("Particle/respawn"));
		respawn.transform.parent = transform;
		respawn.transform.position = transform.position;
		// The respawn particle is a child of the character, placed 4.5 units above it.
		respawn.transform.position += Vector3.up * 4.5f;
	}
	#endregion respawn
}
