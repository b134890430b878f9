/*
 * Drives the in-game touch HUD: a lazily created singleton panel that, once init has pulled the
 * network, room and own-player data from UserData, refreshes the clock, hit marker, crosshair,
 * sniper zoom, name labels, joystick input and button availability every frame. Each step reads
 * the current player through Main.instance.get_Player. The player side polls back through is_Fire,
 * is_Auto_Fire, is_Run and is_Stand, while button callbacks write flags into player.state. The
 * zoom level is_Zoom and the ray_text label are shared state: zoom hides the crosshair and
 * disables running, and a red ray_text name turns the crosshair red and drives auto-fire timing.
 * Leaving by popup or losing room sync sends a room exit and returns to the lobby.
 */
using UnityEngine;

public class UI_Control : MonoBehaviour
{	
	public UIPanel panel;

	public UIButton btn_hp;
	public UIStateToggleBtn btn_stand;
	public UIButton btn_jump;
	public UIButton btn_grenade;
	public UIButton btn_gameinfo;
	public UIButton btn_fire;
	public UIButton btn_shot;
	public UIButton btn_zoom;
	public UIButton btn_run;
	public UIButton btn_turn;

	public Joystick_cs joystick_l;
	public Joystick_cs joystick_r;

	public UIButton[] btn_weapon;

	public PackedSprite[] btn_img;
	public PackedSprite[] btn_info;
	public SpriteText[] txt_info_left;
	public SpriteText[] txt_info_right;

	public GameObject obj_view;

	public PackedSprite[] UI_Aim = new PackedSprite[4];
	public PackedSprite UI_Hit;
	public SpriteText txt_time;
	public float time = 0;
	public SpriteText ray_text;
	public s_Player ray_enemy;
	public SpriteText[] ray_team;
	Camera camera_ui;
	Camera camera_game;

	public int		is_Zoom;
	public PackedSprite sniper_back;
	public PackedSprite sniper_aim;

	public PackedSprite flash_back;

	public AudioSource audio_source;

	public Net net;
	public ST_ROOM		st_room;
	public ST_PLAYER	st_my;

	public float play_time;

	public static UI_Control instance = null;
	/// <summary>
	/// Creates the play panel from Resources on the first show and keeps it in instance, so later
	/// calls reuse it. Hiding only dismisses the panel, so the object and its fields survive until
	/// the next BringIn.
	/// </summary>
	public static void view(bool isflag)
	{
		if(isflag == true)
		{
			if(instance == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load("panel/play"));
				instance = obj.transform.Find("script").GetComponent<UI_Control>();
			}
			instance.panel.BringIn();
			// Registers this panel as the one currently on display in UserData.
			UserData.instance.panel_display = instance.panel;
		}
		else
		{
			if(instance != null)
			{
				instance.panel.Dismiss();
			}
		}
	}

	void OnEnable()
	{
		//load ui position
		set_Load();
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Restores HUD button positions saved in PlayerPrefs as KEY_X and KEY_Y floats. GRENADE_X
	/// alone is checked, and all seven buttons are then loaded, so any other key that is missing
	/// reads as 0.
	/// </summary>
	void set_Load()
	{
		if(PlayerPrefs.HasKey("GRENADE_X") == true)
		{
			btn_grenade.transform.position	= _load("GRENADE");
			btn_shot.transform.position		= _load("SHOT");
			btn_zoom.transform.position		= _load("ZOOM");
			btn_run.transform.position		= _load("RUN");
			btn_jump.transform.position		= _load("JUMP");
			btn_stand.transform.position	= _load("STAND");
			btn_turn.transform.position		= _load("TURN");
		}
	}

	/// <summary>
	/// Z is always 0, so a restored button is also placed at world z 0.
	/// </summary>
	public Vector3 _load(string key)
	{
		return new Vector3(PlayerPrefs.GetFloat(key + "_X"), PlayerPrefs.GetFloat(key + "_Y"), 0);
	}

	public bool isActive()
	{
		return gameObject.active;
	}

	/// <summary>
	/// Must run before the HUD does anything, because Update returns early while net is null. It
	/// binds the three weapon slot buttons to btn_Weapon, sets the scope animation from the slot 0
	/// weapon and the grenade icon from slot 3, and resets the clock. It then calls Update once so
	/// the labels are current on the first shown frame.
	/// </summary>
	public void init()
	{
		net = UserData.instance.net;
		st_room = UserData.instance.room_data;
		st_my = UserData.instance.my_data;

		is_Zoom = 0;

		//init weapon btn
		joystick_l.position = Vector2.zero;
		joystick_r.position = Vector2.zero;

		for(int i = 0; i < 3; i++)
		{
			btn_weapon[i].SetValueChangedDelegate(btn_Weapon);
		}
		ST_WEAPON data0 = UserData.get_WeaponId(st_my.get_Wlist(0));
		if(data0.type_weapon == Constant.TYPE_SNIPER) 
		{
			sniper_aim.PlayAnim(data0.ori_name);
		}

		ST_WEAPON data3 = UserData.get_WeaponId(st_my.get_Wlist(3));
		if(data3 != null)
		{
			PackedSprite img = btn_grenade.transform.Find("img").GetComponent<PackedSprite>();
			img.PlayAnim(data3.name);
		}

		camera_ui = Camera.main;
		// display_time is assigned first and PLAY_TIME is taken from it, so the two start equal
		// and label_Set_Time leaves the text alone until the whole second changes.
		PLAY_TIME = display_time = Constant.TIME_PLAY;

		instance.play_time = 0;

		Update();
	}

	/// <summary>
	/// Order matters here: label_Set_Aim reads ray_text as display_Name left it on the previous
	/// frame, because display_Name runs later and clears and refills it. display_TeamName also
	/// depends on camera_game, which display_Name caches.
	/// </summary>
	void Update ()
	{
		if(net == null)
		{
			return;
		}

		label_Set_Time();
		label_Set_Hit();
		label_Set_Aim();
		label_Set_AimSniper();

		list_Set_Touch();

		setJoystick();
		
		display_Name();
		display_TeamName();

		set_CheckDisconnect();
		set_Button();
		set_ButtonCollider();
		set_FlashBack();

		check_Ghost();
	}

	/// <summary>
	/// During a game, leaves the match when the room no longer reports status 5 for the own player,
	/// after showing a sync error popup. set_GameExit switches DEPTH to the lobby, which stops this
	/// check on later frames.
	/// </summary>
	void check_Ghost()
	{
		if(Main.instance.DEPTH != Main.DEPTH_GAME)
			return;

		if(UserData.instance.room_data.get_PlayerStatus(st_my.id) != 5)
		{
			UI_Popup.view(0, "--INFO--", Constant.TXT("MSG_SYNC_ERROR", "네트워크 동기화가 되지 않았습니다"));
			set_GameExit();
		}
	}

	/// <summary>
	/// Casts a 200-unit ray along the own player's camera forward axis and shows the codename of
	/// the Player-tagged object that was hit, also storing it in ray_enemy. Teammates in team or
	/// clan rooms and the own codename are skipped. camera_game is cached the first time the
	/// player's camera exists.
	/// </summary>
	void display_Name()
	{
		bool isValid = true;
		s_Player player = get_Player();

		if(isValid == true && player == null) isValid = false;
		if(isValid == true && camera_game == null) 
		{
			if(player.get_Camera() == null)
				return;

			camera_game = get_Player().get_Camera().GetComponent<Camera>();
		}
		if(isValid == true && camera_game == null) isValid = false;

		if(isValid == false) return;

		RaycastHit hit;
		Vector3 dir = camera_game.transform.forward;
		Vector3 pos = camera_game.transform.position;

		Physics.Raycast(pos, dir, out hit, 200);

		// The label is cleared each frame before the ray test, so it stays empty whenever nothing
		// qualifies.
		if(ray_text.Text != string.Empty) ray_text.Text = string.Empty;

		if(hit.transform == null) return;
		// The tag is checked on the root, so a hit on any child collider of a player still counts.
		if(hit.transform.root.tag != "Player") return;

		s_Player p2 = hit.transform.root.GetComponent<s_Player>();

		bool is_Team = (st_room.TYPE == ST_ROOM.TYPE_TEAM || st_room.TYPE == ST_ROOM.TYPE_CLAN) ? true : false;
		if(is_Team == true && player.get_Team() == p2.get_Team()) return;
		if(p2.player_data.codename == st_my.codename) return;

		ray_text.Text = p2.player_data.codename;
		// ray_enemy keeps the last named target after the label is cleared. is_Auto_Fire only
		// looks at it once ray_text already shows a name.
		ray_enemy = p2;
	}

	/// <summary>
	/// Puts one label per room slot over each other player's camera position, projecting through
	/// the game camera's viewport into the UI camera. Every label is hidden first, so skipped slots
	/// stay hidden. Outside developer mode this runs only in team rooms and only for own-team
	/// players. In developer mode every other player gets a label, red unless they share the own
	/// team in a team room.
	/// </summary>
	public void display_TeamName()
	{
		bool isDevMode = (Constant.DEV_MODE == Constant.DEV_MODE_DEVELOPE) ? true : false;

		int my_id = UserData.instance.my_data.id;
		int my_team = UserData.instance.room_data.get_Team(my_id);

		ST_ROOM room = UserData.instance.room_data;
		for(int i = 0; i < room.player.Length; i++)
		{
			ray_team[i].renderer.enabled = false;
		}

		if(isDevMode == false)
			if(room.is_TeamRoom() == false) return;
		// display_Name sets camera_game once the own player's camera exists.
		if(camera_game == null) return;


		for(int i = 0; i < room.player.Length; i++)
		{
			ST_PLAYER p_data = room.player[i];
			SpriteText p_name = ray_team[i];

			if(p_data.id == 0) continue;
			if(p_data.t_player == null) continue;
			if(p_data.id == my_id) continue;

			int p_team = room.get_Team(p_data.id);
			if(isDevMode == false)
				if(p_team != my_team) continue;

			Transform t_camera = p_data.t_player.GetComponent<s_Player>().get_Camera();

			if(t_camera == null) continue;

			Vector3 pos = camera_game.WorldToViewportPoint(t_camera.position);
			// A negative viewport z means the point is behind the camera, so no label is shown for
			// it.
			if(pos.z < 0) continue;

			p_name.renderer.enabled = true;

			Vector3 ui_pos = camera_ui.ViewportToWorldPoint(pos);

			// These colour tags are embedded in the SpriteText string ahead of the name.
			string color = (room.is_TeamRoom() == false || p_team != my_team) ? "[#ff0000]" : "[#0000ff]";
			string str   = color + p_data.codename;

			// Only x and y follow the player, so the label keeps its own depth in the UI.
			p_name.transform.position = new Vector3(ui_pos.x, ui_pos.y, p_name.transform.position.z);
			if(p_name.Text != str) p_name.Text = str;
		}
	}

	/// <summary>
	/// Copies the joystick positions into the player's move and sight input. Both are zeroed while
	/// UI_Option is open, and the later depth check also zeroes them outside DEPTH_GAME, overriding
	/// the first branch.
	/// </summary>
	public void setJoystick()
	{	
		s_Player player = get_Player();
		if(UI_Option.instance == null)
		{
			// left_joystick
			player.state.btn_Move = joystick_l.position;
			// right_joystick
			player.state.btn_Sight = joystick_r.position;
		}
		else
		{
			player.state.btn_Move = Vector2.zero;
			player.state.btn_Sight = Vector2.zero;
		}

		if(Main.instance.DEPTH != Main.DEPTH_GAME)
		{
			player.state.btn_Move = Vector2.zero;
			player.state.btn_Sight = Vector2.zero;
		}
	}

	/// <summary>
	/// Eases the field of view each frame with a 0.2 lerp factor: toward 5 at zoom level 2 and 30
	/// at level 1, but only while slot 0 is selected and holds a sniper weapon, and toward 60
	/// otherwise. The scope overlay shows while the rounded FOV is under 60 and fades in over the
	/// first 30 degrees. For example, FOV 45 gives alpha (60-45)/30 = 0.5, and 30 or less is capped
	/// at 1.
	/// </summary>
	public void label_Set_AimSniper()
	{
		s_Player player = get_Player();
		if(player == null || player.get_Camera() == null)  
			return;

		ST_WEAPON weapon = player.get_Weapon(0);
		Camera camera = player.get_Camera().camera;

		float fov = Mathf.RoundToInt(camera.fieldOfView);

		int weapon_select = get_Player().get_WeaponSelect();
		// Dropping to 0 HP resets the zoom, so the view eases back to 60.
		if(player.get_Hp() == 0)
			is_Zoom = 0;

		btn_zoom.controlIsEnabled = (weapon_select == 0 && weapon.type_weapon == Constant.TYPE_SNIPER) ? true : false;
		if(weapon_select == 0 && weapon.type_weapon == Constant.TYPE_SNIPER && is_Zoom == 2)
		{
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 5, 0.2f);
		}
		else if(weapon_select == 0 && weapon.type_weapon == Constant.TYPE_SNIPER && is_Zoom == 1)
		{
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 30, 0.2f);
		}
		else
		{
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 60, 0.2f);
		}

		fov = Mathf.RoundToInt(camera.fieldOfView);

		// The lerp only approaches 60, so rounding is what switches the overlay off: 59.6 rounds
		// to 60.
		sniper_back.renderer.enabled = (fov < 60) ? true : false;
		sniper_aim.renderer.enabled = (fov < 60) ? true : false;

		if(sniper_back.renderer.enabled == true)
		{
			float f = Mathf.Min(1, (60 - fov) / 30); //alpha
			sniper_back.SetColor(new Color(sniper_back.color.r, sniper_back.color.g, sniper_back.color.b, f));
			sniper_aim.SetColor(new Color(sniper_back.color.r, sniper_back.color.g, sniper_back.color.b, f));
		}
	}

	/// <summary>
	/// Seconds the crosshair has stayed red without a break. is_Auto_Fire compares it with a
	/// rank-based delay.
	/// </summary>
	float aim_cnt;
	/// <summary>
	/// Hides the four crosshair arms for knives and for a zoomed sniper, and spreads them up, down,
	/// left and right by the player's accuracy rate in local units. They turn red while ray_text
	/// shows a name in red.
	/// </summary>
	public void label_Set_Aim()
	{
		s_Player player = get_Player();
		int index = player.get_WeaponSelect();
		
		ST_WEAPON weapon = player.get_Weapon(index);
		bool isVisible = true;
		if(weapon.type_weapon == Constant.TYPE_KNIFE)
		{
			isVisible = false;
		}
		if(weapon.type_weapon == Constant.TYPE_SNIPER && is_Zoom > 0)
		{
			isVisible = false;
		}
		for(int i = 0; i < 4; i++)
		{
			if(isVisible != UI_Aim[i].renderer.enabled)
			{
				UI_Aim[i].renderer.enabled = isVisible;
			}
		}

		float rate = player.get_AccuracyRate();
		UI_Aim[0].transform.localPosition = new Vector3(0, rate, 0);
		UI_Aim[1].transform.localPosition = new Vector3(0,-rate, 0);
		UI_Aim[2].transform.localPosition = new Vector3(-rate, 0, 0);
		UI_Aim[3].transform.localPosition = new Vector3( rate, 0, 0);

		Color color = (ray_text.Text != string.Empty && ray_text.color == Color.red) ? Color.red : Color.white;
		UI_Aim[0].SetColor(color);
		UI_Aim[1].SetColor(color);
		UI_Aim[2].SetColor(color);
		UI_Aim[3].SetColor(color);

		if(color == Color.red)
		{
			aim_cnt += Time.deltaTime;
		}
		else
		{
			aim_cnt = 0;
		}
	}

	/// <summary>
	/// Shows the hit indicator while the player's hit time is positive, using that time as its
	/// alpha and rotating it around the screen normal by the negated hit angle.
	/// </summary>
	public void label_Set_Hit()
	{
		s_Player player = get_Player();
		if(player == null) return;

		float hit_time = player.get_HitTime();
		if(hit_time > 0)
		{
			UI_Hit.renderer.enabled = true;

			float angle = -player.get_Hit_Angle();
			UI_Hit.SetColor(new Color(UI_Hit.color.r, UI_Hit.color.g, UI_Hit.color.b, hit_time));
			UI_Hit.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
		else
		{
			if(UI_Hit.renderer.enabled != false)
			{
				UI_Hit.renderer.enabled = false;
			}
		}
	}

	int display_hp;
	/// <summary>
	/// Updates the HP text only when the integer part changes. A value between 0 and 1 shows as 1,
	/// so a living player never reads 0: 0.4 truncates to 0 and is shown as 1.
	/// </summary>
	public void set_HpAmount(float hp)
	{
		if(display_hp != (int)hp)
		{
			display_hp = (int)hp;
			if(display_hp == 0 && hp > 0)
				display_hp = 1;
			string str = string.Empty + display_hp;
			if(str != btn_hp.Text)
			{
				btn_hp.Text = str;
			}
		}
	}

	public void btn_Option()
	{
		UI_PlayOption.view(true);

		if(Tutorial.instance != null)
			Tutorial.instance.check_Menu();
	}

	public void btn_Score()
	{
		if(UI_Result.instance == null)
			UI_Result.view(true);
	}

	/// <summary>
	/// An isConnect result of 0 counts as disconnected. The popup opens only when no popup already
	/// exists, so it is not stacked every frame.
	/// </summary>
	void set_CheckDisconnect()
	{
		if(net.isConnect() == 0 
		   && UI_Popup.instance == null)
		{
			UI_Popup.view(UI_Popup.POPUP_DISCONNECT, "--INFO--", Language.getStr("network error"));	
		}
	}

	/// <summary>
	/// Run and jump are enabled only while the player stands, and any zoom level also disables run.
	/// </summary>
	void set_Button()
	{
		s_Player player = get_Player();

		if(player.state.btn_Stand == false)
		{
			if(btn_run.controlIsEnabled == true)
			{
				btn_run.controlIsEnabled = false;
			}

			if(btn_jump.controlIsEnabled == true)
			{
				btn_jump.controlIsEnabled = false;
			}

			if(is_Zoom > 0)
			{
				btn_run.controlIsEnabled = false;
			}
		}
		else
		{
			if(btn_run.controlIsEnabled == false)
			{
				btn_run.controlIsEnabled = true;
			}

			if(btn_jump.controlIsEnabled == false)
			{
				btn_jump.controlIsEnabled = true;
			}

			if(is_Zoom > 0)
			{
				btn_run.controlIsEnabled = false;
			}
		}
	}

	public void set_ButtonCollider()
	{
		_set_ButtonCollider(btn_shot);
		_set_ButtonCollider(btn_grenade);
		_set_ButtonCollider(btn_zoom);
		_set_ButtonCollider(btn_run);
		_set_ButtonCollider(btn_jump);
	}

	/// <summary>
	/// Mirrors controlIsEnabled onto the button's BoxCollider. A button with no BoxCollider is left
	/// untouched.
	/// </summary>
	public void _set_ButtonCollider(UIButton btn)
	{
		bool isEnabled = btn.controlIsEnabled;
		BoxCollider bv = btn.GetComponent<BoxCollider>();
		if(bv == null) return;

		if(isEnabled == true)
		{
			if(bv.enabled == false)
			{
				bv.enabled = true;
			}
		}
		else
		{
			if(bv.enabled == true)
			{
				bv.enabled = false;
			}
		}
	}

	public void set_FlashBack()
	{
	}

	/// <summary>
	/// Opens a yes/no popup whose answer goes to popup_Select.
	/// </summary>
	public void btn_Exit()
	{
		UI_Popup.view(instance.popup_Select, "EXIT", Language.getStr("EXIT_GAME"));
	}

	/// <summary>
	/// The pressed button's name decides the result. "yes" closes every in-game overlay and then
	/// leaves the room, and any other button plays the no sound. The popup is closed in both cases.
	/// </summary>
	public void popup_Select(IUIObject obj)
	{
		UIBtnChangePanel change = (UIBtnChangePanel)obj;
		if(change.name == "yes")
		{
			if(Tutorial.instance != null)
				Tutorial.instance.check_Quit();

			set_ClosePopup();
			set_GameExit();
		}
		else
		{
			UI_Main.instance.snd_no.Play();
		}

		UI_Popup.view(false);
	}

	/// <summary>
	/// Tells the server the own player is leaving, switches Main to the lobby depth, resets the
	/// room data and ends the game through Main.set_End(false).
	/// </summary>
	void set_GameExit()
	{
		net.send_RoomExit(st_my.id);

		Main.instance.DEPTH = Main.DEPTH_LOBBY;
		st_room.init();

		UI_Main.instance.snd_yes.Play();
		Main.instance.set_End(false);

	}

	void set_ClosePopup()
	{
		UI_PlayOption.view(false);
		UI_Option.view(false);
		UI_Result.view(false);
		Counter.view(false, 0);
	}

	int display_time;
	/// <summary>
	/// Works only while isConnect returns 1. The mm:ss text is rebuilt only when the whole second
	/// changes: PLAY_TIME 125.7 gives display_time 125, shown as 02:05. A value of exactly 1000 is
	/// shown as dashes instead. During the game PLAY_TIME counts down and stops at 0, while
	/// play_time counts up by the same frame delta.
	/// </summary>
	public void label_Set_Time()
	{
		if(net == null || net.isConnect() != 1)
			return;

		if(display_time != (int)PLAY_TIME)
		{
			display_time = (int)PLAY_TIME;
			int minute = display_time / 60;
			int sec = display_time % 60;

			string str = minute.ToString("00") + ":" + sec.ToString("00");
			if(txt_time.Text != str)
				txt_time.Text = str;

			if(display_time == 1000)
			{
				txt_time.Text = "------";
			}
		}

		if(Main.instance.DEPTH == Main.DEPTH_GAME)
		{
			PLAY_TIME = Mathf.Max(0, PLAY_TIME - Time.deltaTime);
			play_time += Time.deltaTime;
		}
	}

	/// <summary>
	/// Returns the last whole second that was displayed, not the live float.
	/// </summary>
	public int get_Time()
	{
		return display_time;
	}

	/// <summary>
	/// Toggle state 0 means standing, and the state is also reported to the tutorial when one
	/// exists.
	/// </summary>
	public bool is_Stand()
	{
		if(Tutorial.instance != null)
			Tutorial.instance.check_Stand(btn_stand.StateNum);

		return (btn_stand.StateNum == 0) ? true : false;
	}

	public void set_Standing(bool isFlag)
	{
		// Uses the inverse mapping of is_Stand: true selects state 0.
		btn_stand.SetToggleState((isFlag == true) ? 0 : 1);
	}

	/// <summary>
	/// The jump flag is set only while standing.
	/// </summary>
	public void btn_Jump()
	{
		s_Player p1 = get_Player();
		if(p1.state.btn_Stand == false)
		{
			return;
		}

		p1.state.btn_Jump = true;

		if(Tutorial.instance != null)
			Tutorial.instance.check_Jump();
	}

	public void btn_Turn()
	{
		s_Player p1 = get_Player();
		// Adds half a turn to the sight's turn amount for a quick about-face.
		p1.script_sight.f_turn += 180;

		if(Tutorial.instance != null)
			Tutorial.instance.check_QTurn();
	}

	
	int display_grenade;
	/// <summary>
	/// Requests a throw, then withdraws the request when slot 3, the grenade slot, has an empty
	/// clip.
	/// </summary>
	public void set_GrenadeFire()
	{
		s_Player p1 = get_Player();
		p1.state.btn_Throw = true;
		if(p1.weapon_inven[3].BULLETS_CLIP_CNT == 0)
		{
			p1.state.btn_Throw = false;
		}
	}

	/// <summary>
	/// The text and the tutorial notice both change only when the count differs from the one shown.
	/// </summary>
	public void set_Grenade(int count)
	{
		if(display_grenade != count)
		{
			display_grenade = count;
			string s = string.Empty + display_grenade;
			if(btn_grenade.Text != s)
			{
				btn_grenade.Text = s;
			}

			if(Tutorial.instance != null)
				Tutorial.instance.check_Grenade();
		}
	}

	public bool is_Run()
	{
		if(btn_run.controlState == UIButton.CONTROL_STATE.ACTIVE)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads the trigger that matches the shooting mode: btn_fire for MODE_TOP_CLICK and btn_shot
	/// for MODE_BUTTON. Any other mode gives false. Outside DEPTH_GAME both buttons and the right
	/// joystick's tap count are reset, so no press carries over. Grenade mode never fires.
	/// </summary>
	public bool is_Fire()
	{
		ST_ROOM room = UserData.instance.room_data;
		bool isFire = false;
		switch(UserData.instance.option.shooting_mode)
		{
			case Option.MODE_TOP_CLICK:
				isFire = (btn_fire.controlState == UIButton.CONTROL_STATE.ACTIVE) ? true : false;
			break;

			case Option.MODE_BUTTON:
				isFire = (btn_shot.controlState == UIButton.CONTROL_STATE.ACTIVE) ? true : false;
			break;
		}

		if(Main.instance.DEPTH != Main.DEPTH_GAME)
		{
			joystick_r.tapCount = 0;
			btn_fire.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			btn_shot.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			isFire = false;
		}


		if(room.MODE == ST_ROOM.MODE_GRENADE)
		{
			isFire = false;
		}

		if(Tutorial.instance != null)
			Tutorial.instance.check_Shot(isFire);

		return isFire;
	}

	/// <summary>
	/// Fires automatically when auto shooting is on, no flash effect is active, and the crosshair
	/// has stayed red longer than 0.05 + rank * 0.015 seconds, capped at 0.3. For example, rank 10
	/// gives 0.2 s and rank 17 gives 0.305, capped to 0.3. Sniper weapons, weapon types above 3,
	/// grenade mode and a remembered target with HP of 0 or less never auto-fire.
	/// </summary>
	public bool is_Auto_Fire()
	{
		if(UserData.instance.option.is_auto_shooting == false) return false;
		if(get_Player().effect_cam.cnt_flash > 0) return false;

		ST_ROOM room = UserData.instance.room_data;

		int m_rank = UserData.instance.my_data.get_Rank();
		float delay = 0.05f + m_rank * 0.015f;
		
		if(delay > 0.3f) delay = 0.3f;

		bool isAutoFire = (ray_text.Text != string.Empty && ray_text.color == Color.red && aim_cnt > delay) ? true : false;

		if(Main.instance.DEPTH != Main.DEPTH_GAME)
		{
			joystick_r.tapCount = 0;
			btn_fire.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			btn_shot.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			isAutoFire = false;
		}

		if(isAutoFire == true && ray_enemy != null)
		{
			if(ray_enemy.HP <= 0)
				isAutoFire = false;
		}

		ST_WEAPON w_data = get_Player().get_Weapon();
		if(w_data.type_weapon == Constant.TYPE_SNIPER || w_data.type_weapon > 3)
		{
			isAutoFire = false;
		}

		if(room.MODE == ST_ROOM.MODE_GRENADE)
		{
			isAutoFire = false;
		}

		return isAutoFire;
	}

	public void set_ClearFire()
	{
		joystick_r.tapCount = 0;
		btn_fire.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		btn_shot.SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}

	/// <summary>
	/// Cycles 0, 1, 2 and back to 0. label_Set_AimSniper turns these into FOV targets of 60, 30 and
	/// 5.
	/// </summary>
	public void btn_Zoom()
	{
		switch(is_Zoom)
		{
		case 0: is_Zoom = 1; break;
		case 1: is_Zoom = 2; break;
		case 2: is_Zoom = 0; break;
		}
		Debug.Log("Zoom = " + is_Zoom);
	}

	/// <summary>
	/// Maps the button name to slot 0 to 2, and any other name falls back to slot 0. Pressing the
	/// slot that is already selected reloads instead of switching. Zoom is reset in both cases.
	/// </summary>
	public void btn_Weapon(IUIObject obj)
	{
		UIButton btn = (UIButton)obj;
		int slot = 0;
		if(btn.name == "btn_weapon1")
		{
			slot = 0;
		}
		else if(btn.name == "btn_weapon2")
		{
			slot = 1;
		}
		else if(btn.name == "btn_weapon3")
		{
			slot = 2;
		}

		int sel = get_Player().get_WeaponSelect();
		if(slot != sel)
		{
			get_Player().set_ChangeWeapon(slot, true);
		}
		else
		{
			get_Player().set_ReloadSetting();
		}
		is_Zoom = 0;
	}

	float time_grenade_reload;
	/// <summary>
	/// Runs the per-frame layout: enables btn_fire or btn_shot to match the shooting mode and shows
	/// obj_view only while in game and alive. During play it also applies the room mode's button
	/// set, highlights the selected weapon slot with its ammo counts and, in grenade mode, adds one
	/// grenade every 5 seconds.
	/// </summary>
	public void list_Set_Touch()
	{
		int shooting_mode = UserData.instance.option.shooting_mode;
		if(shooting_mode == Option.MODE_TOP_CLICK)
		{
			if(btn_fire.controlIsEnabled == false)
			{
				btn_fire.controlIsEnabled = true;
			}
			if(btn_shot.controlIsEnabled == true)
			{
				btn_shot.controlIsEnabled = false;
			}
		}
		else if(shooting_mode == Option.MODE_BUTTON)
		{
			if(btn_fire.controlIsEnabled == true)
			{
				btn_fire.controlIsEnabled = false;
			}
			if(btn_shot.controlIsEnabled == false)
			{
				btn_shot.controlIsEnabled = true;
			}
		}



		Main main = Main.instance;
		bool isActive = obj_view.active;
		bool isPlaying = (main.DEPTH == Main.DEPTH_GAME && main.get_Player().get_Hp() > 0) ? true : false;
		if(isPlaying == true)
		{
			if(isActive == false)
			{
				obj_view.SetActiveRecursively(true);
			}

		}
		else
		{
			if(isActive == true)
			{
				obj_view.SetActiveRecursively(false);
			}
		}

		// Everything below needs a living player in game.
		if(isPlaying == false)
			return;

		switch(st_room.MODE)
		{
			case ST_ROOM.MODE_NORMAL:	set_Mode(true, true, true, true, true); break;
			case ST_ROOM.MODE_SNIPER:	set_Mode(true, false, true, false, true); break;
			case ST_ROOM.MODE_SHOTGUN:	set_Mode(false, true, true, false, true); break;
			case ST_ROOM.MODE_PISTOL:	set_Mode(false, true, true, false, true); break;
			case ST_ROOM.MODE_KNIFE:	set_Mode(false, false, false, false, true); break;
			case ST_ROOM.MODE_GRENADE:	set_Mode(false, false, false, true, false); break;
		}


		int weapon_select = get_Player().get_WeaponSelect();
		for(int i = 0; i < 3; i++)
		{
			// Slots hidden by set_Mode are skipped.
			if(btn_weapon[i].gameObject.active == false) continue;

			PackedSprite img = btn_img[i];
			PackedSprite info = btn_info[i];

			if(i == weapon_select)
			{
				// Animation 0 is the unselected look and 1 the selected look, and each is switched
				// only when it differs.
				if(img.CurAnimIndex == 0)
				{
					img.PlayAnim(1);
				}
				if(info != null && info.gameObject.active == false)
				{
					info.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				if(img.CurAnimIndex == 1)
				{
					img.PlayAnim(0);
				}
				if(info != null && info.gameObject.active == true)
				{
					info.gameObject.SetActiveRecursively(false);
				}
			}

			if(info != null && info.gameObject.active == true)
			{
				// After the branch above only the selected slot's info is active, so the counters
				// show the weapon returned by get_Weapon().
				ST_WEAPON data = get_Player().get_Weapon();
				string str1 = string.Empty + data.BULLETS_CLIP_CNT;
				string str2 = string.Empty + data.BULLETS_CLIP_TOTAL;

				if(str1 != txt_info_left[i].Text)
				{
					txt_info_left[i].Text = str1;
				}
				if(str2 != txt_info_right[i].Text)
				{
					txt_info_right[i].Text = str2;
				}
			}
		}

		if(st_room.MODE == ST_ROOM.MODE_GRENADE)
		{
			time_grenade_reload += Time.deltaTime;
			// Once more than 5 seconds have passed, slot 3 gains one grenade and the timer
			// restarts.
			if(time_grenade_reload > 5.0f)
			{
				get_Player().weapon_inven[3].BULLETS_CLIP_CNT ++;
				time_grenade_reload = 0;
			}
		}
	}

	/// <summary>
	/// Shows or hides the three weapon slots, the grenade button and the shot button to match the
	/// flags. SetActiveRecursively is called only when the state differs.
	/// </summary>
	public void set_Mode(bool is_Primary, bool is_Secondary, bool is_Thrid, bool is_Grenade, bool is_Shot)
	{
		if(is_Primary == true && btn_weapon[0].gameObject.active == false)
		{
			btn_weapon[0].gameObject.SetActiveRecursively(true);
		}
		else if(is_Primary == false && btn_weapon[0].gameObject.active == true)
		{
			btn_weapon[0].gameObject.SetActiveRecursively(false);
		}

		if(is_Secondary == true && btn_weapon[1].gameObject.active == false)
		{
			btn_weapon[1].gameObject.SetActiveRecursively(true);
		}
		else if(is_Secondary == false && btn_weapon[1].gameObject.active == true)
		{
			btn_weapon[1].gameObject.SetActiveRecursively(false);
		}

		if(is_Thrid == true && btn_weapon[2].gameObject.active == false)
		{
			btn_weapon[2].gameObject.SetActiveRecursively(true);
		}
		else if(is_Thrid == false && btn_weapon[2].gameObject.active == true)
		{
			btn_weapon[2].gameObject.SetActiveRecursively(false);
		}


		//grenade
		if(is_Grenade == true && btn_grenade.gameObject.active == false)
		{
			btn_grenade.gameObject.SetActiveRecursively(true);
		}
		else if(is_Grenade == false && btn_grenade.gameObject.active == true)
		{
			btn_grenade.gameObject.SetActiveRecursively(false);
		}

		if(is_Shot == true && btn_shot.gameObject.active == false)
		{
			btn_shot.gameObject.SetActiveRecursively(true);
		}
		else if(is_Shot == false && btn_shot.gameObject.active == true)
		{
			btn_shot.gameObject.SetActiveRecursively(false);
		}
	}


	/// <summary>
	/// Loads the clip from Resources by path on every call. PlayOneShot lets overlapping clips play
	/// together on one source.
	/// </summary>
	public void play_SoundVoice(string str)
	{
		AudioClip ac = (AudioClip)Resources.Load(str);
		audio_source.PlayOneShot(ac);
	}

	public s_Player get_Player()
	{
		return Main.instance.get_Player();
	}


	/// <summary>
	/// Remaining round time in seconds, stored in the public field time.
	/// </summary>
	public float PLAY_TIME
	{
		set{time = value;}
		get{return time;}
	}
}
