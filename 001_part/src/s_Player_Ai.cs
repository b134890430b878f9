/*
 * Runs one character's per-frame movement and aim, with the shared PlayerBuffer `player.state` as
 * the hub. For the local player, the `_command` delegate fills the buffer from the touch UI, then
 * `moveFoot` drives the CharacterController and `sight` consumes the look delta. For every other
 * player, the buffer is read back: position, sight, HP and weapon choice are replayed, and the
 * body is steered toward the received position, snapping when it falls too far behind. Both paths
 * end in `set_Aim`, which resets and decays weapon spread. `Start` must run first because it
 * caches components and the base speeds.
 */
using UnityEngine;

public class s_Player_Ai : MonoBehaviour {
	private s_Player player;

	private CharacterController 	cc;
	/// <summary>
	/// Persists across frames: while airborne the last horizontal velocity and the accumulated fall
	/// speed carry over.
	/// </summary>
	private Vector3 				moveDirection = Vector3.zero;

	public s_Player_Move			move;
	public s_Player_Sight			sight;

	private bool					isHit = false;
	private float					target_angle;

	private Main 					script_main;

	private float					_SPEED_MOVE;
	private float					_SPEED_JUMP;
	private const float				SPEED = 7.0f;
	private const float				SPEED_JUMP = 9.0f;
	private const float				GRAVITY = 20.0f;
	
	/// <summary>
	/// Number of frames over which `moveFoot_Ai` closes the gap to a received position; values
	/// below 1 are treated as 1.
	/// </summary>
	public int						frame_net;
	public Quaternion				gyro_default;
	
	public bool						isWeaponChange = false;
	public bool						isReload = false;
	
	private command _command;
	
	void Start () {
		player = GetComponent<s_Player>();
		move = GetComponent<s_Player_Move>();
		sight = GetComponent<s_Player_Sight>();
		cc = GetComponent<CharacterController>();
		
		script_main = Main.instance;
		
		// Base speed is 7 plus half the player's speed bonus, e.g. a bonus of 4 gives 9;
		// `get_Speed` subtracts the weapon penalty from this.
		set_SpeedMove(SPEED + player.player_data.get_SpeedAdd() / 2f);
		set_SpeedJump(SPEED_JUMP);
		// Only the touch-UI reader is bound here, so `CommandKey` fills the buffer through
		// `command_Phone`.
		_command = new command(command_Phone);
	}

	public Vector3 get_MoveDirection()
	{
		return moveDirection;
	}
	
	void Update()
	{
		if(player.isPlayer == true)
			CommandKey();
		else
			CommandKey_Ai();
			
		// Runs for both local and remote players, so spread reacts to replayed movement as well.
		set_Aim();
		player.state.into_hp = player.get_Hp();
	}
	
	void CommandKey()
	{
		UI_Control.instance.set_Grenade(player.get_Weapon(3).BULLETS_CLIP_CNT);
		UI_Control.instance.set_HpAmount(player.get_Hp());
		
		// Position and sight are published before the HP check, so the buffer stays current even
		// while this player is dead.
		player.state.info_position = transform.position;
		player.state.info_sight = sight.get_Sight();
		if(player.get_Hp() == 0)
			return;
		
		PlayerBuffer control = player.state;
		// Input, movement and look are processed only when `player.depth` is 1; otherwise only HP
		// is copied.
		if(player.depth == 1)
		{  
			_command.Invoke(control);

			if(control.btn_Fire == true)
			{
				int _curSelect = player.get_WeaponSelect();
				if(_curSelect == 0 || _curSelect == 1)
				{
					ST_WEAPON _curWeapon = player.get_Weapon(_curSelect);
					if(_curWeapon.BULLETS_CLIP_CNT == 0)
					{
						// Auto-reload on an empty clip is skipped only while a tutorial instance
						// exists with `IS_TUTO` set.
						if((Tutorial.instance != null && Tutorial.instance.IS_TUTO == false) || (Tutorial.instance == null))
							player.set_ReloadSetting();
					}
				}
			}
			
			moveFoot(control.btn_Move, control.btn_Jump, control.btn_Stand, control.btn_Run);

			int _Select = player.get_WeaponSelect();
			ST_WEAPON _Weapon = player.get_Weapon(_Select);
			if(player.isPlayer == true && _Weapon.type_weapon == Constant.TYPE_SNIPER )
			{
				// Zoom slows aiming: a look delta of 10 becomes 2 at zoom 1 and 1 at zoom 2.
				if(UI_Control.instance.is_Zoom == 1)
					control.btn_Sight = control.btn_Sight / 5;
				if(UI_Control.instance.is_Zoom == 2)
					control.btn_Sight = control.btn_Sight / 10;
			}
			sight.set_Sight(control.btn_Sight);
			
			if(Constant.is_Gyro() == true)
				sight.set_Gyro();
		}
		control.into_hp = player.get_Hp();
	}
	
	void command_Phone(PlayerBuffer control)
	{	
		// Auto-fire forces firing on regardless of the fire button.
		control.btn_Fire = UI_Control.instance.is_Auto_Fire() ? true : UI_Control.instance.is_Fire();
		control.btn_Run = UI_Control.instance.is_Run();
		control.btn_Stand = UI_Control.instance.is_Stand();

		control.sel_weapon = player.get_WeaponSelect();
		// Clip counts go into the buffer so remote copies can tell whether this player is still
		// spending rounds.
		control.BULLETS_W1 = player.get_Weapon(0).BULLETS_CLIP_CNT;
		control.BULLETS_W2 = player.get_Weapon(1).BULLETS_CLIP_CNT;
		control.time_remain = UI_Control.instance.PLAY_TIME;
	}
	
	void command_Pc(PlayerBuffer control)
	{
		control.btn_Move.x = Input.GetAxis("Horizontal");
		control.btn_Move.y = Input.GetAxis("Vertical");
		control.btn_Sight.x = Input.GetAxis("Mouse X") * 3;
		control.btn_Sight.y = Input.GetAxis("Mouse Y") * 3;
		
		control.btn_Fire = Input.GetButton("Fire1");
		
		if(UI_Control.instance.is_Auto_Fire() == true)
		{
			control.btn_Fire = true;	
		}
		
		if(Input.GetButton("Jump")) {
			control.btn_Jump = true;
		}

		if(Input.GetButtonDown("Sitdown")) {
			// Flips the stand toggle between states 0 and 1; `btn_Stand` is then read back from
			// the UI further down.
			UI_Control.instance.btn_stand.SetToggleState( UI_Control.instance.btn_stand.StateNum == 0? 1:0 );
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			int _curWeaponSelect = player.get_WeaponSelect();
			// Pressing the key of the weapon already held reloads it instead; every selection key
			// also resets zoom.
			if(_curWeaponSelect != 0)
				player.set_ChangeWeapon(0, true);
			else
				player.set_ReloadSetting();
			UI_Control.instance.is_Zoom = 0;
		}
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			int _curWeaponSelect = player.get_WeaponSelect();
			if(_curWeaponSelect != 1)
				player.set_ChangeWeapon(1, true);
			else
				player.set_ReloadSetting();
			UI_Control.instance.is_Zoom = 0;
		}
		if(Input.GetKeyDown(KeyCode.Alpha3))
		{
			int _curWeaponSelect = player.get_WeaponSelect();
			if(_curWeaponSelect != 2)
				player.set_ChangeWeapon(2, true);
			else
				player.set_ReloadSetting();
			UI_Control.instance.is_Zoom = 0;
		}
		
		if( Input.GetMouseButtonDown(1) )
		{
			UI_Control.instance.set_GrenadeFire();
		}
			
		if(Input.GetKeyDown(KeyCode.LeftShift))
			control.btn_Run = true;
		if(Input.GetKeyUp(KeyCode.LeftShift))
			control.btn_Run = false;

		control.btn_Stand = UI_Control.instance.is_Stand();

		control.BULLETS_W1 = player.get_Weapon(0).BULLETS_CLIP_CNT;
		control.BULLETS_W2 = player.get_Weapon(1).BULLETS_CLIP_CNT;
		control.time_remain = UI_Control.instance.PLAY_TIME;
		
		if( Input.GetKeyDown (KeyCode.R) )
		{
			// R cycles zoom 0 → 1 → 2 → 0.
			switch(UI_Control.instance.is_Zoom)
			{
				case 0 :	UI_Control.instance.is_Zoom = 1;	break;
				case 1 :	UI_Control.instance.is_Zoom = 2;	break;
				case 2 :	UI_Control.instance.is_Zoom = 0;	break;
			}
		}
	}

	void CommandKey_Ai()
	{
		PlayerBuffer control = player.state;
			
		// A zero position means no state has arrived for this player yet, so nothing is replayed.
		if(control.info_position == Vector3.zero)
			return;

		sight.set_Sight_Ai(control.info_sight);
		moveFoot_Ai(control.info_position, control.btn_Stand);
		
		player.HP = control.into_hp;

		if(player.get_WeaponSelect() != control.sel_weapon)
			player.set_ChangeWeapon(control.sel_weapon, true);
		
		float _ldist = Vector3.Distance(control.info_position, transform.position);
		
		// Snaps to the received position once `comp_position_cnt` exceeds 20 with more than 1 unit
		// of error, or at once when the error exceeds 7 units.
		if(control.comp_position_cnt > 20 && _ldist > 1.0f)
		{
			transform.position = control.info_position;
		}
		
		if(_ldist > 7.0f)
		{
			transform.position = control.info_position;
		}
		
		// Remote fire is kept only while the local copy's clip is still larger than the count the
		// sender reported, e.g. local 12 vs reported 12 clears it.
		if(player.state.btn_Fire == true && player.state.btn_Throw == false)
		{
			int _curSelect = player.get_WeaponSelect();
			if(_curSelect == 0 && player.get_Weapon(_curSelect).BULLETS_CLIP_CNT <= player.state.BULLETS_W1)
				player.state.btn_Fire = false;
			if(_curSelect == 1 && player.get_Weapon(_curSelect).BULLETS_CLIP_CNT <= player.state.BULLETS_W2)
				player.state.btn_Fire = false;
		}
	}
	
	void set_Aim()
	{
		PlayerBuffer control = player.state;

		float _Accuracy = -1;
		
		float _FMove = Mathf.Abs(move.get_Move_Foward());
		float _SMove = Mathf.Abs(move.get_Move_Side());
		
		// Crouched (`btn_Stand` false) uses lower spread: 30 moving / 10 idle, against 50 / 20
		// standing; between 0.1 and 0.9 of input the spread is not reset.
		if(control.btn_Stand == true)
		{
			if(_FMove > 0.9f || _SMove > 0.9f)
				_Accuracy = 50;
			else if(_FMove < 0.1f && _SMove < 0.1f)
				_Accuracy = 20;
		}
		else
		{
			if(_FMove > 0.9f || _SMove > 0.9f)
				_Accuracy = 30;
			else if(_FMove < 0.1f && _SMove < 0.1f)
				_Accuracy = 10;
		}

		if(_Accuracy >= 0)
			player.set_Accuracy_Init(_Accuracy);
		
		// Spread decays by two thirds of a unit per second, about 0.011 per frame at 60 fps.
		player.add_AccuracyRate(- Time.deltaTime * 2f / 3f);
	}
	
	void moveFoot(Vector2 bmove, bool is_jump, bool is_stand, bool is_run)
	{
		if(cc.isGrounded)
		{
			// Input is taken in local space and turned into world space, so forward follows the
			// character's facing.
			moveDirection = new Vector3(bmove.x, 0, bmove.y);

			moveDirection = transform.TransformDirection(moveDirection);

			moveDirection *= get_Speed();
			if(is_jump == true)
				moveDirection.y = _SPEED_JUMP;
		}
		else if(moveDirection.y <= 1)
		{
			player.state.btn_Jump = false;
		}
		
		// Also applied on the ground, which keeps a small downward push so `isGrounded` stays true
		// after `Move`.
		moveDirection.y -= GRAVITY * Time.deltaTime;

		if(cc.enabled == true)
			cc.Move(moveDirection * Time.deltaTime);
		
		move.set_Move_Side(bmove.x);
		move.set_Move_Foward(bmove.y);
		move.set_Move_Jump(is_jump);
		move.set_Move_Standing(is_stand);
	}
	
	public float get_Speed()
	{
		PlayerBuffer control = player.state;
		bool _is_run = control.btn_Run;
		bool _is_stand = control.btn_Stand;

		ST_WEAPON _crt_weapon = player.get_Weapon( player.get_WeaponSelect() );
		
		// Example: base 9 with a weapon `speed_add` of 20 gives 9 − 0.7 = 8.3; running adds 3
		// (11.3); crouching then multiplies by 0.3 (3.39).
		float _Speed = _SPEED_MOVE - (SPEED * _crt_weapon.speed_add / 200);
		
		if(_is_run == true)
			_Speed += 3;
		
		if(_is_stand == false)
			_Speed *= 0.3f;
		
		return _Speed;
	}
	
	void moveFoot_Ai(Vector3 pos, bool isStand)
	{
		PlayerBuffer control = player.state;
		
		float _FrameNet = Mathf.Max(1, frame_net);
		
		
		// Covers 1/frame_net of the gap per frame: a gap of 2 with frame_net 4 gives 0.5 per
		// frame; dividing by deltaTime undoes the multiply in `cc.Move`.
		moveDirection.x = (pos.x - transform.position.x) / _FrameNet;
		moveDirection.z = (pos.z - transform.position.z) / _FrameNet;

		moveDirection.x /= Time.deltaTime;
		moveDirection.z /= Time.deltaTime;
		if(cc.isGrounded)
		{
			moveDirection.y = 0;
			if(control.btn_Jump == true)
				moveDirection.y = _SPEED_JUMP;
		}
		
		moveDirection.y -= GRAVITY * Time.deltaTime;

		if(cc.enabled == true)
			cc.Move(moveDirection * Time.deltaTime);
		
		// The gap in local space feeds the walk animation, clamped to length 1 so small gaps blend
		// proportionally.
		Vector3 dir = transform.InverseTransformDirection( pos - transform.position );

		// Crouched gaps are tripled before clamping, so slow crouched movement still reaches full
		// animation input.
		if(control.btn_Stand == false)
			dir *= 3f;
		
		dir = Vector3.ClampMagnitude(dir, 1f);
		
		move.set_Move_Side(dir.x);
		move.set_Move_Foward(dir.z);

		move.set_Move_Standing(isStand);
	}
	
	public void set_SpeedMove(float f)
	{
		_SPEED_MOVE = f;
	}
	public void set_SpeedJump(float f)
	{
		_SPEED_JUMP = f;
	}

	public void set_MoveDirectionY(float _value)
	{
		moveDirection.y = 0;	
	}

}
