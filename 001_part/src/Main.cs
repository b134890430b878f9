/*
 * Runs one match as a singleton MonoBehaviour. init loads the room's map, respawn points and
 * skybox, and spawns the local player. Update steps DEPTH through the ready, game, result and
 * result-page stages, and LateUpdate returns to the room UI once DEPTH reaches DEPTH_LOBBY. Each
 * frame, receive_Packet handles one network message by protocol number; batched game data is split
 * into 46-byte records and copied into each remote player's PlayerBuffer. FixedUpdate sends the
 * local player's state every GAME_DELTA seconds. Awake deactivates the object, so it stays idle
 * until set_On reactivates it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

// <summary>
// Main depth define
// </summary>
public class Main : MonoBehaviour {
	// general
	public const int DEPTH_READY= 100;
	/// <summary>
	/// Stage codes for the DEPTH switch in Update. 0 is the entry stage that init sets; it opens
	/// the ready UI and moves on to DEPTH_READY.
	/// </summary>
	public const int DEPTH_GAME= 200;
	public const int DEPTH_RESULT= 300;
	public const int DEPTH_RESULT_PAGE= 350;
	public const int DEPTH_LOBBY= 400;
	public const int DEPTH_END= 500;
	
	/// <summary>
	/// Bone path from the player root to the right-hand "Weapon" node, whose children are the
	/// weapon meshes. get_KnifeTransform and _set_WeaponOptimize both walk these children, so a
	/// prefab without this exact hierarchy gives a null Find result.
	/// </summary>
	private string str_weapon_folder = "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/Weapon";
	
	/// <summary>
	/// Spawn instantiates this prefab for the local first-person player, and enemy_prefab for every
	/// remote player.
	/// </summary>
	public Transform 		player_prefab;
	public Transform 		enemy_prefab;
	
	/// <summary>
	/// set_Player attaches entries 0, 1 and 2 to the head, Spine1 and Bip01 bones of each spawned
	/// player, so the array needs at least three entries.
	/// </summary>
	public Transform[] player_body;
	public Transform 	player_foot;

	/// <summary>
	/// setAnimation adds these clips to each spawned player, and each group gets its own layer,
	/// wrap mode and mixing bone.
	/// </summary>
	public AnimationClip[]  shot;
	public AnimationClip[]  sight;
	public AnimationClip[]  move;
	public AnimationClip[]  reload;
	public AnimationClip[]  run;
	public AnimationClip[]  etc;

	public ParticleEmitter	effect_melee;
	/// <summary>
	/// Instantiated once per spawned player as a child named "flash".
	/// </summary>
	public Transform 		t_flash;
	
	public AudioClip 		snd_hit;
	public AudioClip 		snd_melee;
	public AudioClip 		snd_weapon_change;

	public Transform[] 		user_list;
	/// <summary>
	/// The local player's s_Player, set through set_GuiPlayer when Spawn runs with isFirstPerson
	/// true. receive_Packet and set_Receive_GameData dereference it, so init must spawn the local
	/// player before packets arrive.
	/// </summary>
	s_Player 				player=null;
	
	public Transform 		t_userdata;
	public Transform 		t_Effect;
	
	// 게임 구동중 화면 분류 
	//  1-준비 2-게임 3-결과화면 4-결과페이지 5-대기실 6-
	public static Main 		instance=null;
	/// <summary>
	/// Current stage of Update's switch. init resets it to 0, and LateUpdate moves it from
	/// DEPTH_LOBBY to DEPTH_END.
	/// </summary>
	public int 				DEPTH=0;
	/// <summary>
	/// Seconds between outgoing game-state sends in FixedUpdate. 0.15 holds only until StartGame
	/// replaces it with UserData.instance.refresh_game.
	/// </summary>
	private float 			GAME_DELTA=0.15f;
	public Material[] 		sky;
	
	/// <summary>
	/// Seconds accumulated while set_PlayerCheck finds the room short of players. init resets it,
	/// and so does the return of the missing players. Above 10 seconds it ends the match.
	/// </summary>
	public float 			join_flag_time=0;
	
	/// <summary>
	/// The local player's record, taken from user_data.my_data in Awake. Its id decides whether
	/// kill and damage packets concern this client.
	/// </summary>
	public ST_PLAYER 		st_my;
	public UserData 		user_data;
	
	/// <summary>
	/// Time.time after which FixedUpdate may send again.
	/// </summary>
	float 				delta= 0;
	/// <summary>
	/// Frames spent in DEPTH_GAME since the last protocol-64 batch. Each remote player's sight
	/// check receives this value.
	/// </summary>
	int 				frame_counter=0;
	
	// send result data 
	public int 			result_point=0;
	/// <summary>
	/// Result values copied from UI_Result. Update sets result_point to -1 as a marker that they
	/// have not been read yet.
	/// </summary>
	public int 			result_isWin=0;
	public int 			result_num_player=0;//
	public int 			result_num_enemy=0;//
	public int 			result_rank=0;//
	
	/// <summary>
	/// Caches the singleton and the user data, then deactivates the whole hierarchy so Update,
	/// LateUpdate and FixedUpdate stay idle until set_On.
	/// </summary>
	void Awake () {
		instance= FindObjectOfType(typeof(Main)) as Main;
		user_data	= UserData.instance;
		st_my= user_data.my_data;
		
		gameObject.transform.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Runs on every activation, so assets left unused by the previous screen are unloaded before a
	/// match starts.
	/// </summary>
	void OnEnable () {
		Resources.UnloadUnusedAssets ();
	}
	
	/// <summary>
	/// init runs first and resets DEPTH to 0. After that the send interval comes from the user
	/// data, and the exit callback is cleared through UI_Main.setExit(null).
	/// </summary>
	public void StartGame () {
		init () ;
		GAME_DELTA= UserData.instance.refresh_game;
		
		UI_Main.setExit (null);
	}
	
	/// <summary>
	/// Determines whether this instance is active.
	/// </summary>
	/// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
	public static bool isActive () {
		// Returns false when no instance has been found, so callers can ask before Awake has run.
		if (instance) {
			return instance.gameObject.active;
		}
		return false;
	}
	
	/// <summary>
	/// Shows the game hierarchy and hides the main UI. set_End does the reverse through
	/// UI_Main.instance.set_On.
	/// </summary>
	public void set_On () {
		gameObject.transform.gameObject.SetActiveRecursively(true);
		UI_Main.instance.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Builds the match scene: it stops the menu music, loads the map and respawn prefabs, spawns
	/// the local player, resets DEPTH to 0 and asks the server for the room's details.
	/// </summary>
	public void init () {
		UserData.instance.bgm.Stop ();
		// ready room
		Net 	net= UserData.instance.net;
		ST_ROOM	room=  UserData.instance.room_data;
		
		join_flag_time= 0;
		
		// get map data
		string str_map="";
		// Only the last two digits pick the map; for example, MAP 112 gives intMap 12. Values from
		// 15 to 99 match no case and leave str_map empty.
		int intMap= room.MAP % 100;
		switch (intMap) {
			case 0 :		str_map= "0_Factory2";break;
			case 1 :		str_map= "1_Nervegas2";break;
			case 2 :		str_map= "2_Shanghai2";break;
			case 3 :		str_map= "3_Silo2";break;
			case 4 :		str_map= "4_Train";break;
			case 5 :		str_map= "5_Tunnel";break;
			case 6 :		str_map= "6_Fortress";break;
			case 7 :		str_map= "7_Dataroom";break;
			case 8 :		str_map= "8_Bunker";break;
			case 9 :		str_map= "9_Park";break;
			case 10 :		str_map= "10_Harbor";break;
			case 11 :		str_map= "11_Factory";break;
			case 12 :		str_map= "12_Nervegas";break;
			case 13 :		str_map= "13_Shanghai";break;
			case 14 :		str_map= "14_Silo";break;
		}
		
		string DEVICE = SystemInfo.deviceModel;
		// On device models containing either of these two strings, the skybox is left unchanged.
		if(!DEVICE.Contains("SHV-E120") && !DEVICE.Contains("F100")){
			// set Scene
			switch (intMap) {
			// Maps 0–3 share sky[0]–sky[3] with their counterparts 11–14, and every other map uses
			// sky[4]. For example, intMap 13 selects sky[2]. The sky array therefore needs five
			// entries.
			case 0: RenderSettings.skybox = sky[0] ;break;
			case 11: RenderSettings.skybox = sky[0] ;break;
			case 1: RenderSettings.skybox = sky[1] ;break;
			case 12: RenderSettings.skybox = sky[1] ;break;
			case 2:	RenderSettings.skybox = sky[2] ;break;
			case 13: RenderSettings.skybox = sky[2] ;break;
			case 3:	RenderSettings.skybox = sky[3] ;break;
			case 14: RenderSettings.skybox = sky[3] ;break;
			default:
				RenderSettings.skybox = sky[4] ;
				break;
			}	
		}
		
		// The fixed names "Map" and "MapRespawn" matter because set_ResourceRemove finds these
		// objects by name to destroy them.
		GameObject prefMap=(GameObject) Instantiate(Resources.Load ("map/"+ str_map));
		prefMap.name="Map";
			
		// set respawn
		GameObject prefRespawn=(GameObject) Instantiate(Resources.Load ("map/"+ str_map +"_Respawn"));
		prefRespawn.name="MapRespawn";
				
		// spaen player
		Spawn (room.get_Data (st_my.id),true);
		// ingame 시작함 
		DEPTH=0;
		
		UI_Control.instance.init();
		
		// Requests the full room info, so room data is fresh before player records arrive.
		net.send_RoomInfo_Ex (room.ID);
	}	
	
	/// <summary>
	/// Runs the stage machine, then polls one network message, then handles Escape, in that order
	/// every frame while active.
	/// </summary>
	void Update() {
		Net 	net= UserData.instance.net;
		ST_ROOM	room=  UserData.instance.room_data;
		// ready game time
		switch (DEPTH) {
			// Shows the ready UI once. The next stage waits for UI_Ready.instance to become null,
			// meaning the ready UI has closed, then plays the "go" voice.
			case 0 :
				UI_Ready.view(true);
				DEPTH= DEPTH_READY;
				break;
			case DEPTH_READY :
				// set game view
				if (UI_Ready.instance == null) {
					DEPTH= DEPTH_GAME;
					UI_Control.instance.play_SoundVoice("sound/game/go1");
				}
				break;
			// Each frame of play counts a frame and checks the team and player counts. The match
			// ends when PLAY_TIME reaches 0 or below, either by the clock or because
			// set_PlayerCheck forced it.
			case DEPTH_GAME:
				// run game
				frame_counter++;
				set_PlayerCheck();					
				// end game
				if (UI_Control.instance.PLAY_TIME <= 0) {
					// The closing sequence stops firing and hides the overlays, then shows the
					// result view. set_Close_Result hides that view two seconds later, and setting
					// result_point to -1 marks the results as unread.
					UI_Control.instance.set_ClearFire();
	
					UI_PlayOption.view (false);
					UI_Option.view (false);
					UI_Popup.view (false);
					
					UI_Result.view (true);
					Counter.view(false, 0);
					StartCoroutine (set_Close_Result());
	
					result_point = -1;
					
					DEPTH=DEPTH_RESULT;
				}
				break;
			// While UI_Result is still open, its values are read once, guarded by the -1 marker.
			// After set_Close_Result has closed it, the result page opens with result_point.
			case DEPTH_RESULT :
				if (UI_Result.instance != null) {
					if (result_point == -1) {
						UI_Result.instance.set_Init();
						result_point= UI_Result.instance.get_GamePoint();
						result_isWin= UI_Result.instance.get_Win();
						result_num_player= UI_Result.instance.get_TeamPlayer();
						result_num_enemy= UI_Result.instance.get_TeamEnemy();
						result_rank= UI_Result.instance.get_Rank();
					}
				} else {
					// result end page
					Counter.view(false,0);
					UI_Control.view(false);

					UI_ResultPage.view (true, result_point );
					DEPTH=DEPTH_RESULT_PAGE;
					Debug.Log("depth .DEPTH_RESULT_PAGE");
				}
				break;
			// When the result page closes, a connected client sends a room change with 0 as the
			// fifth value after the room ID and -1 everywhere else. Then LateUpdate takes over at
			// DEPTH_LOBBY.
			case DEPTH_RESULT_PAGE :
				if (UI_ResultPage.instance == null) {
					// through room
					if (net.isConnect() == 1) {
						// clear counter-attack closing state
						net.send_RoomInfoChange_Ex (room.ID,-1,-1,-1,-1,0,-1,-1,-1);
					}
					
					DEPTH= DEPTH_LOBBY;
				}

				break;
			// Nothing happens here; LateUpdate handles DEPTH_LOBBY later in the same frame.
			case DEPTH_LOBBY :
				break;
			case DEPTH_END :
				//end		
				break;
		}
		
		// 메시지 받기 
		receive_Packet ();

		
		// exit KeyCode
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape goes to the first of these that applies. An open popup or cash popup swallows
			// the key. Otherwise it closes the play options, or the active chat, or runs the
			// newest exit callback, or finally presses the in-game exit button.
			if (UI_Popup.instance != null || Popup_Cash.instance != null) {
					;
			} else if (UI_PlayOption.instance != null) {
				UI_PlayOption.view (false) ;
					
			} else if (Room_Chatting.instance != null && Room_Chatting.instance.is_active) {				
				Room_Chatting.instance.btn_Deactive();
					
			} else if (UI_Main.ExitPopupView.Count > 0) {
				// The last element is taken, so the most recently registered callback runs first
				// and is removed after it runs.
				var _sel_func = UI_Main.ExitPopupView[UI_Main.ExitPopupView.Count - 1] ;
				if (_sel_func != null) {
					_sel_func.Invoke();
					UI_Main.ExitPopupView.Remove (_sel_func);
				}
			} else if (UI_Control.instance != null) {
				// do ingame
				UI_Control.instance.btn_Exit();
			}
		}
	}
	//--------------------------------------
	// delay function
	//--------------------------------------
	void LateUpdate () {
		// Runs after Update in the same frame. Once DEPTH_LOBBY is reached, the room UI returns,
		// and switching to DEPTH_END keeps set_End from running again.
		switch (DEPTH) {
		case DEPTH_LOBBY :			
			set_End ( true );
			DEPTH=DEPTH_END;
			break;
		}
	}
	/// <summary>
	/// Closes the result view after two seconds. This is what lets the DEPTH_RESULT stage continue
	/// to the result page.
	/// </summary>
	IEnumerator set_Close_Result () {
		yield return new WaitForSeconds (2);

		UI_Result.view (false);
	}
	
	/// <summary>
	/// Sets DEPTH to dep after a two-second wait, unless it already has that value.
	/// </summary>
	IEnumerator set_Depth (int dep, float sec) {
		yield return new WaitForSeconds (2);
		if (DEPTH != dep) {
			DEPTH= dep;	
		}
	}
	
	/// <summary>
	/// Leaves the match. It restores the lobby camera's audio listener and the music, destroys the
	/// match objects, shows the main UI, and then opens the room view when isRoom is true or the
	/// lobby otherwise.
	/// </summary>
	public void set_End (bool isRoom) {
		UI_Main 	ui= UI_Main.instance;
		// start lobby time
		UI_KillEffect.view (false, 0);
			
		ui.camera_lobby.GetComponent<AudioListener>().enabled= true;
		UserData.instance.bgm.Play ();
		
		set_ResourceRemove();

		UI_Main.instance.set_On();
		if (isRoom) {
			UI_Room.view(true, true);
		} else {
			UI_Lobby.view(true);			
		}
		UI_Back.view(true);
	}
	
	/// <summary>
	/// Each removal step has its own try block, so a failure is logged and the later steps still
	/// run. The "Player" tag that set_Player gives every spawned character is what lets the third
	/// step find them all.
	/// </summary>
	public void set_ResourceRemove () {
		try {
			GameObject map = GameObject.Find("Map");
			if (map!=null) {
				Destroy (map);
			}
		} catch (Exception e ) {
			Debug.Log ("set_ResourceRemove1 e="+ e.Message);
		}
		
		try {
			GameObject map = GameObject.Find("MapRespawn");
			if (map!=null) {
				Destroy (map);
			}
		} catch (Exception e ) {
			Debug.Log ("set_ResourceRemove2 e="+ e.Message);
		}		
		
		try {
			GameObject[]  arr= GameObject.FindGameObjectsWithTag("Player");
			
			foreach (GameObject ob in arr) {
				if (ob!=null) {
					Destroy (ob);
				}
			}
			
		} catch (Exception e ) {
			Debug.Log ("set_ResourceRemove3 e="+ e.Message);
		}
		
		// Hides the in-game controls only when they exist.
		if (UI_Control.instance != null) {
			UI_Control.view (false);
		}
	}
	
	//--------------------------------------
	// game function
	//--------------------------------------
	void FixedUpdate () {
		// Sends the local player's state at most once per GAME_DELTA seconds. For example, at
		// Time.time 10.0 with delta 9.9 it sends and moves delta to 10.15. It runs in every stage
		// while the object is active, not only during play.
		Net 	net= UserData.instance.net;
		
		// Send GameData
		float t = Time.time;
		if (t > delta) {
			net.send_Game (get_Player());
			delta= t + GAME_DELTA;
		}
	}
	
	/// <summary>
	/// Opens or closes joining for the room and may end the match. In the room-change calls, the
	/// sixth value after the room ID is 0 when joining closes and 1 when it reopens, and
	/// room.join_flag is kept in step with that value.
	/// </summary>
	void set_PlayerCheck () {
		Net 	net= UserData.instance.net;
		ST_ROOM	room=  UserData.instance.room_data;
		
		// 게임에 참가 되었는지 확인
		bool  isCloseGame= false;
		// The match counts as short of players in two cases: a single-type room with exactly one
		// game player, or a team room where blue or red has nobody left.
		if ( ! room.is_TeamRoom( )) {
			if (room.TYPE==ST_ROOM.TYPE_SINGLE && room.get_CountGamePlayers ()==1) {
				isCloseGame= true;
			}
		} else {
			if (room.get_CountTeamPlayer(Constant.TEAM_BLUE) == 0 || room.get_CountTeamPlayer(Constant.TEAM_RED) == 0) {
				isCloseGame= true;
			}
		}
		
		// game start after 10 sec by no player
		if (isCloseGame)
			join_flag_time			+= Time.deltaTime;
			
		// While UI_Control.get_Time() is below 10, joining is closed once, guarded by join_flag.
		if (UI_Control.instance.get_Time() < 10) {
			if (room.join_flag == ST_ROOM.JOIN_POSIBLE) {
				net.send_RoomInfoChange_Ex (room.ID,-1,-1,-1,-1,-1,0,-1,-1);
				
				net.send_RoomInfo_Ex (room.ID);
				room.join_flag=ST_ROOM.JOIN_IMPOSIBLE;
			}
		} else {
			if (isCloseGame) {
				if (room.join_flag == ST_ROOM.JOIN_POSIBLE) {
					net.send_RoomInfoChange_Ex (room.ID,-1,-1,-1,-1,-1,0,-1,-1);
					net.send_RoomInfo_Ex (room.ID);
					room.join_flag = ST_ROOM.JOIN_IMPOSIBLE;
				}
				
				// After more than 10 accumulated seconds short of players, PLAY_TIME is forced to
				// 0. For example, join_flag_time at 10.02 ends the match on the next frame's
				// DEPTH_GAME check. The PLAY_TIME != 0 test keeps this to a single send.
				if (join_flag_time > 10 && UI_Control.instance.PLAY_TIME != 0) {
					UI_Control.instance.PLAY_TIME=0;
					net.send_RoomInfo_Ex (room.ID);
				}
			} else if (! isCloseGame && room.join_flag == ST_ROOM.JOIN_IMPOSIBLE) {
				net.send_RoomInfoChange_Ex (room.ID,-1,-1,-1,-1,-1,1,-1,-1);
				net.send_RoomInfo_Ex (room.ID);
				
				room.join_flag=ST_ROOM.JOIN_POSIBLE;
				join_flag_time= 0;
			}
		}
	}
	
	//--------------------------------------
	// receive packet
	//--------------------------------------
	public void receive_Packet () {
		Net 		net= UserData.instance.net;
		ST_ROOM		room=  UserData.instance.room_data;
		
		int recv_protocol= net.get_ReceiveFlag ();
		// 다른사람 접속정보
		if (recv_protocol ==  50) {
			byte[] data= net.get_ReceiveData ();
			
			// In protocol 50 the target id is at offset 0 and try_num at offset 4. Kill packets
			// (try_num 0) add the killer id at 8, a kill-type byte at 12 and the weapon at 13.
			// Damage packets (try_num 20) add the sender id at 8, a hit byte at 12, the new HP
			// float at 13, a hit vector at 17 and the weapon type at 29.
			int id_target= Net.readInt (data, 0);
			int try_num= Net.readInt (data, 4);
			
			// try playing
			if (try_num == 0) {
				int id_killer = Net.readInt (data, 8);
				int code 		= data[12];
				int weapon 	= Net.readInt (data, 13);
				
				// <!-- change hp
				// readonly : BYTE TYPE		 Value
				// KILL_NORMAL		0			0 : 일반사망
				// KILL_HEADSHOT	1			1 : 헤드샷사망
				// KILL_SUICIDE		2			2 : 자살
				// KILL_SUICIDE_B	3			3 : 수류탄 자살
				// KILL_TEAMKILL	4			4 : 팀킬
				// KILL_TEAMKILL_B	5		    5 : 팀킬-수류탄
				if (id_killer == st_my.id) {// 게임플래이 정보.
					// The local kill or death count is updated before the record lookups below. An
					// unknown player therefore still changes these counts, but gets no message or
					// sound.
					player.info.set_Kill(code);
				} else if (id_target == st_my.id) {
					player.info.set_Die();
				}

				ST_PLAYER pa= room.get_Data(id_target);
				ST_PLAYER pk= room.get_Data(id_killer);
				if (pa == null || pk == null) {
					UnityEngine.Debug.Log ("[EXCEPTION] receive_Packet SPK_PLAY ++++++++++++++");
					return;
				}
				
				string name_target= pa.codename;
				string name_killer= pk.codename;
				// The default is a white killer and a red target. In team rooms the killer turns
				// red when on another team than the local player, and the target turns white when
				// on the local team. For example, a teammate killed by an enemy shows a red killer
				// and a white target.
				string col_killer= "[#ffffff]";
				string col_target= "[#ff0000]";
				 
				if (room.is_TeamRoom( )) {
					if (room.get_Team (st_my.id) != room.get_Team (id_killer)) {
						col_killer= "[#ff0000]";
					}
					if (room.get_Team (st_my.id) == room.get_Team (id_target)) {
						col_target= "[#ffffff]";
					}
				}
				
				// Codes 0 and 2 show the weapon message, and code 1 shows it with the headshot
				// flag. Code 4 shows a team-kill line and code 3 a suicide line; code 5 and
				// unknown codes show nothing.
				switch (code) {
				case 0:
				case 2:
					Message.set_Message (weapon, name_killer, name_target, col_killer, col_target, false);
					break;
				case 1:
					Message.set_Message (weapon, name_killer, name_target, col_killer, col_target, true);
					break;
				case 4:
					Message.set_Message(name_killer + " TEAMKILL " + name_target, "[#ffcc33]");
					break;
				case 3:
					Message.set_Message(name_target + " SUICIDE", "[#ffcc33]");
					break;
				}
				
				// play sound
				// for killed deadman
				int team_of_killer= room.get_Team(id_killer);
				int team_of_target= room.get_Team(id_target);
					
				// Voice cues play only in team and clan rooms. "sorry" plays after the local
				// player's own team kill or grenade suicide. "mandown" plays when a teammate dies,
				// and "enemydown" when the local team kills someone from another team.
				if (room.TYPE == ST_ROOM.TYPE_TEAM || room.TYPE == ST_ROOM.TYPE_CLAN) {
					if (st_my.id == id_killer ) {
						if (code == 4 || code == 3) {
							UI_Control.instance.play_SoundVoice ("sound/game/sorry");
						}
					}
					if (id_target != st_my.id && team_of_target == room.get_Team(st_my.id)) {
						UI_Control.instance.play_SoundVoice ("sound/game/mandown");
					}
					
					// for killer player 
					if (team_of_killer== room.get_Team(st_my.id) && team_of_target!= team_of_killer) {
						UI_Control.instance.play_SoundVoice ("sound/game/enemydown");
					} 
				}
				
			// damage
			} else if ( try_num== 20) {
				int player_sendId;
				// readonly
				// HIT_NORMAL		0			0 : 일반타격
				// HIT_HEADSHOT		1			1 : 헤드샷
				int bHit			= Net.readByte (data, 12);

				player_sendId 		= Net.readInt (data, 8);
				// hp is read before the update, and the packet is ignored entirely once the local
				// player is dead. While alive, the hit angle and sight shake always apply; the new
				// HP applies only while get_DontHitTime() is 0.
				float hp 			= player.get_Hp();
				
				if (hp> 0) {
					player.set_Hit_Angle ( Net.readVector3 (data, 17) );
					player.ai.sight.set_Shake ( 1.0f );
					
					// readonly : BYTE TYPE		 Value
					float hp_now 			= Net.readFloat (data, 13);
					int weapon_type			= Net.readInt (data, 29);
				
					// set damage
					if (player.get_DontHitTime ()==0 ) {
						player.HP				= hp_now;
						
						// A kill is reported only when the new HP is exactly 0, with type 1 for a
						// headshot byte of 1 and 0 otherwise.
						if (player.get_Hp() == 0) {
							int type= (bHit==1) ?1 : 0 ;
							net.send_GameKillType (weapon_type, player_sendId, type);
						}
						// play danger for me
						if (player.isPlayer  && hp == player.get_MaxHp() ) {
							UI_Control.instance.play_SoundVoice ("sound/game/danger");
						}
					}
				}
			}
		// Screen Send		
		} else if (recv_protocol == 64) {	
			// 1 remove interactive false p2p data
			foreach (ST_PLAYER data_player in room.player) {
				if (data_player == null ) 				continue;
				
				if (data_player.id==0 || data_player.t_player==null) {
					continue;
				}
				s_Player s_player= data_player.t_player.GetComponent<s_Player>();
				s_player.state.isReceive ++;
			}
			
			// 2 receve game info
			while (net.get_ReceiveFlag ()== 64) {
				set_Receive_GameData();
			}
			frame_counter=0;

		// change waiting room
		} else if (recv_protocol == 146) {
			// After the room data is rebuilt, user info is requested for each occupied slot (id
			// not 0) that has no player record yet.
			byte[] data 			= net.get_ReceiveData();
			room.init_Data( data );
			
			// request player
			for (int i=0 ; i < ST_ROOM.MAX_PLAYER; i++) {
				int pid= room.user[i];
				if (pid != 0 && room.get_Data(pid) == null) {
					net.send_UserInfo (pid);
				}
			}
		// change user info
		} else if (recv_protocol == 224) {			
			// The data also goes to UI_Main. The player id is at offset 0. An unknown player is
			// stored in a blank slot, and the data is dropped when no slot is free.
			byte[] data= net.get_ReceiveData ();
			
			UI_Main.instance.set_Rcv_Myinfo(data);
			
			int id= Net.readInt(data, 0);
			ST_PLAYER p= room.get_Data(id);
			if (p == null) {
				p=room.get_BlankData();	
			}
			
			if (p != null) {
				p.set_UserInfo(data);
			}
		// set clan info
		} else if (recv_protocol == 177) {			
			byte[] data= net.get_ReceiveData ();
			
			UI_Main.instance.set_Rcv_MyInfoClan (data);
		} else if (recv_protocol == 147) {	
			// Result data reaches the result page only while that page is open.
			if (UI_ResultPage.instance != null) {
				UI_ResultPage.instance.set_ReceiveData ( net.get_ReceiveData () );
			}
		// 서버사정으로 종료됨을 알림.
		} else if (recv_protocol == 254) {
			UI_Popup.view(UI_Popup.POPUP_QUIT, "--INFO--", Constant.TXT ("MSG_EXIT_APP", "게임을 종료합니다"));
		// Level UP
		} else if (recv_protocol == 230) {
			// After the level-up notice, the local user's info is requested again so the reward
			// shows up.
			MessageError.view(true,Constant.TXT ("TXT_MSG_LVUP_REWARD", "레벨업 축하 보상이 지급 되었습니다."));
			// 유저 정보 재로딩.
			UserData.instance.net.send_UserInfo (UserData.instance.my_data.id );
		// 255 Error  정보 
		} else if (recv_protocol == 255) {
			byte[] data= net.get_ReceiveData ();
			// The message text starts at offset 2 and runs to the end of the data. get_ErrorMsg's
			// text replaces it whenever that lookup returns a value.
			string msg= Net.readString(data, 2, data.Length-2);
			
			if (Net.get_ErrorMsg (msg) != null) {
				msg = Net.get_ErrorMsg (msg);
			}
			
			UI_Popup.view(0, "--INFO--", msg);
			
		} else if (recv_protocol != 0) {
			Debug.Log("[PACKET] Not Used = " + recv_protocol);
			net.get_ReceiveData();
		}
	}
	
	/// <summary>
	/// Reads each record in order and applies it to the matching remote player. A record holds the
	/// id (4 bytes), HP (4), position (12), sight (8), six button bytes, four weapon bytes, four
	/// count bytes and the play time (4), which makes 46 bytes.
	/// </summary>
	void set_Receive_GameData () {
		Net 		net= UserData.instance.net;
		ST_ROOM		room=  UserData.instance.room_data;
		
		byte[] data_set= net.get_ReceiveData();
		// Partial records are ignored: 95 bytes give 2 records and the last 3 bytes are skipped.
		// Null data gives 0 records.
		int data_count= (data_set != null) ? data_set.Length/46 : 0;
		
		int iter= 0;
		int byte_size= 46;
		
		bool isSendRoomInfo= false;
		
		for (int i=0 ; i < data_count; i ++) {
			// iter moves to the next record before this one is parsed. A continue therefore never
			// breaks the alignment of the records that follow.
			int iter_tempory= iter;
			iter += byte_size;
				
			int player_send_id= Net.readInt (data_set, iter_tempory);
			iter_tempory += sizeof (Int32);
			ST_PLAYER st_data= room.get_Data (player_send_id);
			
			// An unknown sender triggers one room-info request per batch, and its record is
			// skipped.
			if (st_data == null) {
				if (! isSendRoomInfo) {
					net.send_RoomInfo_Ex(room.ID);
					isSendRoomInfo= true;
					Debug.Log("!!!!!!!!!!!!! None Player Info id = " + player_send_id);
				}
				continue;
			// reload if game is playing state	
			} else if (room.get_PlayerStatus (player_send_id) != 5) {
				net.send_RoomInfo_Ex(room.ID);
				isSendRoomInfo= true;
				Debug.Log("!!!!!!!!!!!!! None Player Status id = " + player_send_id);
				continue;
			}
					
				// A known sender without a character is spawned as a remote player, and its entry
				// is announced.
				Transform tramsPlayer= room.get_Player (player_send_id);
				if (tramsPlayer == null ) {
					tramsPlayer= Spawn (st_data, false);
					Message.set_Message(st_data.codename + " ENTER", "[#ffffff]");
				}
				
				s_Player scriptPlayer= tramsPlayer.GetComponent<s_Player> ();
				if (! scriptPlayer.isSet ()) {
					// Only this player's record waits; the records after it are still read.
					continue;
				}
				
				PlayerBuffer buffer= scriptPlayer.state;
				// isReceive is cleared to show the player arrived in this batch. receive_cnt
				// counts records, and its first value of 1 forces an ammo sync further down.
				buffer.isReceive =0; 
				buffer.receive_cnt ++;
				
				buffer.into_hp 			= Net.readFloat (data_set, iter_tempory) ;
				iter_tempory			+= sizeof (float);
				
				// if  us pooled death, not data
				if (buffer.into_hp == 0) {
					continue;
				}
				
				buffer.set_Position ( Net.readVector3 (data_set, iter_tempory));
				iter_tempory			+= sizeof (float) *3;
				buffer.info_sight 		= Net.readVector2 (data_set, iter_tempory);
				iter_tempory			+= sizeof (float) *2;
				// Only a byte value of exactly 1 counts as pressed.
				if (data_set[iter_tempory] == 1)	buffer.btn_Stand= true;
				else						buffer.btn_Stand= false;
				iter_tempory++;
				if (data_set[iter_tempory] == 1)	buffer.btn_Jump= true;
				else						buffer.btn_Jump= false;
				iter_tempory++;
				if (data_set[iter_tempory] == 1)	buffer.btn_Fire= true;
				else						buffer.btn_Fire= false;
				iter_tempory++;
				if (data_set[iter_tempory] == 1)	buffer.btn_Throw= true;
				else						buffer.btn_Throw= false;
				iter_tempory++;
				if (data_set[iter_tempory] == 1)	buffer.btn_Reload= true;
				iter_tempory++;
				if (data_set[iter_tempory] == 1)	buffer.btn_Run= true;
				else						buffer.btn_Run= false;
				iter_tempory++;
				
				// weapon data
				buffer.sel_weapon 	= Net.readByte (data_set, iter_tempory);
				iter_tempory		+= sizeof (byte);	
				buffer.BULLETS_W1 	= Net.readByte (data_set, iter_tempory);
				iter_tempory		+= sizeof (byte);	
				buffer.BULLETS_W2 	= Net.readByte (data_set, iter_tempory);
				iter_tempory		+= sizeof (byte);	
				buffer.isKnife 		= Net.readByte (data_set, iter_tempory);
				iter_tempory		+= sizeof (byte);	
				
				// count
				s_Player_Info pinfo  	= scriptPlayer.info;
				pinfo.CNT_KILL		= Net.readByte (data_set, iter_tempory);
				iter_tempory		+= sizeof (byte);	
				pinfo.CNT_DEATH		= Net.readByte (data_set, iter_tempory);
				iter_tempory		+= sizeof (byte);	
				
				// Team scores go onto the local player's info and take the larger of the current
				// and received values, so an old record cannot lower them. For example, a local 7
				// and a received 5 stay at 7.
				player.info.CNT_TEAM_RED		= Math.Max(player.info.CNT_TEAM_RED, Net.readByte(data_set, iter_tempory));
				iter_tempory		+= sizeof (byte);	
				player.info.CNT_TEAM_BLUE		= Math.Max(player.info.CNT_TEAM_BLUE, Net.readByte (data_set, iter_tempory));
				iter_tempory		+= sizeof (byte);	
			
				// get play time
				float other_time		= Net.readFloat (data_set, iter_tempory);
				iter_tempory		+= sizeof (float);	
				
				bool isReload= false;
				// The smallest positive remaining time wins, so clocks converge downward. For
				// example, a local 120.5 and a remote 119.8 give 119.8.
				if (other_time > 0 && other_time < UI_Control.instance.PLAY_TIME) {
					UI_Control.instance.PLAY_TIME= other_time;
				}
				
				// weapon reload
				if (buffer.receive_cnt == 1) {
					isReload= true;
				}
				
				if (buffer.BULLETS_W1 > scriptPlayer.get_Weapon(0).BULLETS_CLIP_CNT) {
					isReload= true;
				}
				if (buffer.BULLETS_W2 > scriptPlayer.get_Weapon(1).BULLETS_CLIP_CNT) {
					isReload= true;
				}
				
				// Synchronize ammo
				if (isReload) {
					scriptPlayer.get_Weapon (0).set_Bullets(buffer.BULLETS_W1 );
				}
				
				// LOGIC :) weapon fire recv type1 (fire state receive data)
				int bullet_num= (buffer.sel_weapon == 0) ? buffer.BULLETS_W1 : buffer.BULLETS_W2;
				if (buffer.sel_weapon == 0) {
					buffer.btn_Fire= (bullet_num < scriptPlayer.get_Weapon(0).BULLETS_CLIP_CNT) ? true: false;
				} else if (buffer.sel_weapon == 1) {
					if (bullet_num > scriptPlayer.get_Weapon(1).BULLETS_CLIP_CNT) {
						scriptPlayer.get_Weapon(1).set_Bullets(bullet_num);						
					}
					buffer.btn_Fire= (bullet_num < scriptPlayer.get_Weapon(1).BULLETS_CLIP_CNT) ? true: false;
				} else if (buffer.sel_weapon == 2) {
					buffer.btn_Fire=  (buffer.isKnife ==1) ? true: false;
				}		

				// LOGIC :) check sight
				if (scriptPlayer.ai != null) {
					// Passes the frames since the last batch to the sight check.
					scriptPlayer.ai.sight.set_ReceiveCheck (frame_counter);
				}
		}
	}
	
	//--------------------------------------
	// game function
	//--------------------------------------
	// set p2p user
	public Transform Spawn (ST_PLAYER st_data, bool isFirstPerson) {
		Transform t_player= null;
			
		if (isFirstPerson) {
			t_player= (Transform)Instantiate (player_prefab);
		} else {
			t_player= (Transform)Instantiate (enemy_prefab);
		}
		
		st_data.t_player= t_player;
		
		set_Player (st_data, t_player, isFirstPerson);
		
		s_Player script = t_player.GetComponent< s_Player > ();
		t_player.name		= "" + st_data.id;
		script.player_data	= st_data;
		if (isFirstPerson) {
			set_GuiPlayer (script);
		} else {
			t_player.Find("Camera").GetComponent< Camera > ().enabled= false;
			t_player.Find("Camera").GetComponent< AudioListener > ().enabled= false;
		}
		
		// set animation and mixing skeleton
		setAnimation (t_player);
		
		return t_player;
	}
	
	public void set_GuiPlayer (s_Player src_player) {
		// Stores the local player that receive_Packet, set_Receive_GameData and FixedUpdate's send
		// all use.
		player= src_player;
	}
	
	//
	public s_Player get_Player () {
		return player;
	}

	/// <summary>
	/// Attaches bones, camera, body parts, components, weapons and feet to a fresh player. The
	/// order matters: weapons and costumes are pruned before the knife lookup, and the inventory
	/// exists before set_WeaponInit. Layer 2 is Unity's built-in Ignore Raycast layer.
	/// </summary>
	void set_Player (ST_PLAYER st_data, Transform t_player, bool isFirstPerson) {
		// tag, layer
		t_player.tag= "Player";
		t_player.gameObject.layer= 2;
		
		// find spine of pelvis for spine1 ( mixing spine1 )
		string path="Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 Neck1/Bip01 Head";
		// Despite its name, t_spine1 is the head bone. Both the "hint_camera" anchor and the
		// camera sit at its position.
		Transform t_spine1= t_player.Find (path);
		GameObject audios_location= new GameObject("hint_camera");
		audios_location.transform.parent= t_spine1;
		audios_location.transform.position= t_spine1.position;		
		
		// set camera
		Transform t_camera= ((GameObject)Instantiate(Resources.Load ("Prefabs/Player_Camera"))).transform;
		// The "Camera" name is what Spawn's Find("Camera") depends on.
		t_camera.gameObject.name= "Camera" ;
		t_camera.parent= t_player ;
		t_camera.transform.position= t_spine1.position ;
		
		// set body
		Transform t_body1= t_spine1;
		Transform t_body2= t_player.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1") ;
		Transform t_body3= t_player.Find ("Bip01");
		
		Transform add0 = (Transform)Instantiate (player_body[0]);
		add0.parent= t_body1 ;
		add0.localPosition = new Vector3(-0.2f, 0.02f, 0);
		add0.localRotation = Quaternion.Euler(0,0,0);
		
		Transform add1 = (Transform)Instantiate (player_body[1]);
		add1.parent= t_body2 ;
		add1.localPosition = new Vector3(-0.3f, 0, 0);
		add1.localRotation = Quaternion.Euler(0,0,0);

		Transform add2 = (Transform)Instantiate (player_body[2]);
		add2.parent= t_body3 ;
		add2.localPosition = new Vector3 (0.1f, 0, -1);
		add2.localRotation = Quaternion.Euler(270,90,0);		
		
		// removee collider for one person
		if (! isFirstPerson) {
			// Remote players lose their "_hit" child. DestroyImmediate removes it at once, so
			// later lookups in this method no longer see it.
			DestroyImmediate (t_player.Find("_hit").gameObject);
		}
		
		s_Player script = t_player.gameObject.AddComponent< s_Player >();
		script.isPlayer= isFirstPerson ;
		script.player_data= st_data;
		// base
		t_player.gameObject.AddComponent< s_Player_Ai >();
		t_player.gameObject.AddComponent< s_Player_Costume >();
		// weapon
		t_player.gameObject.AddComponent< s_Player_Rifle >();
		t_player.gameObject.AddComponent< s_Player_Machine >();
		t_player.gameObject.AddComponent< s_Player_Sniper >();
		t_player.gameObject.AddComponent< s_Player_Pistol >();
		t_player.gameObject.AddComponent< s_Player_Shotgun >();
		t_player.gameObject.AddComponent< s_Player_Knife >();
		t_player.gameObject.AddComponent< s_Player_Grenade >();
		// movement
		t_player.gameObject.AddComponent< s_Player_Move >();
		t_player.gameObject.AddComponent< s_Player_Sight >();
		t_player.gameObject.AddComponent< s_Player_Info >();
		// receiver for peer to peer
		t_player.gameObject.AddComponent< PlayerBuffer >();
		
		_set_WeaponOptimize(t_player, st_data.wlist);
		_set_CostumeOptimize(t_player, st_data.ELIST);
		
		// add collider for other user
		Transform	t_weapon_knife= get_KnifeTransform( t_player );
		// The knife, when present, gets a trigger box of 1 × 1 × 2.5 on layer 2.
		if (t_weapon_knife != null) {
			// add..
			BoxCollider col_knife= (BoxCollider) t_weapon_knife.gameObject.AddComponent ("BoxCollider");	
			col_knife.center= new Vector3(0, 0, 0);
			col_knife.size= new Vector3(1, 1, 2.5f);
			col_knife.isTrigger= true;
			t_weapon_knife.gameObject.layer= 2;			
		}	
		
		// set weapon
		script.isPlayer= isFirstPerson;
		// Four weapon slots, 0 to 3, are created as ST_WEAPON components before set_WeaponInit
		// fills them.
		script.weapon_inven= new ST_WEAPON[4];
		for (int i = 0 ; i < 4 ; i ++) {
			ST_WEAPON weapon= t_player.gameObject.AddComponent< ST_WEAPON >();
			script.weapon_inven[i]= weapon ;
		}
		// set script
		script.set_WeaponInit ( st_data.wlist );

		// set flash
		Transform t_flash_mesh = (Transform)Instantiate (t_flash);
		t_flash_mesh.name= "flash" ;
		t_flash_mesh.parent= t_player;
		
		// set foot
		string path_left= "Bip01/Bip01 Pelvis/Bip01 L Thigh/Bip01 L Calf/Bip01 L Foot/Bip01 L Toe0";
		string path_right= "Bip01/Bip01 Pelvis/Bip01 R Thigh/Bip01 R Calf/Bip01 R Foot/Bip01 R Toe0";
		// A foot object is parented to each toe bone and placed at its position.
		Transform t_left= t_player.Find (path_left);
		Transform t_right= t_player.Find (path_right);
		
		Transform foot_left = (Transform)Instantiate (player_foot);
		Transform foot_right = (Transform)Instantiate (player_foot);		
		
		foot_left.parent= t_left;
		foot_right.parent= t_right;
		foot_left.position= t_left.position;
		foot_right.position= t_right.position;
	}
	
	/// <summary>
	/// Sets up legacy Animation layers, where a higher layer overrides a lower one. move is on 10
	/// (loop, blend) and sight on 20. shot, run and CHANGE are on 30, reload on 40 (once) and DIE
	/// on 50 (once). Mixing transforms limit shot, reload, run and CHANGE to the Neck chain, and
	/// sight to the chain from Spine down.
	/// </summary>
	private void setAnimation (Transform t_player) {
		Transform spinetop= t_player.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck");
		
		// add Shooting ani
		for (int i = 0; i < shot.Length; i++) {
			t_player.animation.AddClip (shot[i], shot[i].name);
			t_player.animation[ shot[i].name ].AddMixingTransform(spinetop);
			t_player.animation[ shot[i].name ].layer= 30;
			t_player.animation[ shot[i].name ].wrapMode= WrapMode.ClampForever;
		}
		
		for (int i = 0; i < move.Length; i ++) {
			t_player.animation.AddClip (move[i], move[i].name);
			t_player.animation[ move[i].name ].wrapMode= WrapMode.Loop;
			
			// change
			t_player.animation[ move[i].name ].blendMode= AnimationBlendMode.Blend;
			t_player.animation[ move[i].name ].layer= 10;
		}
		
		for (int i = 0; i < sight.Length; i ++) {
			Transform spineroot= t_player.Find("Bip01/Bip01 Pelvis/Bip01 Spine");
			
			t_player.animation.AddClip (sight[i], sight[i].name);
			t_player.animation[ sight[i].name ].layer= 20;
			// A normalizedSpeed of 0 keeps the clip at its current time until its time or speed is
			// changed.
			t_player.animation[ sight[i].name ].normalizedSpeed= 0;
			t_player.animation[ sight[i].name ].AddMixingTransform(spineroot);
			t_player.animation[ sight[i].name ].wrapMode= WrapMode.ClampForever;
		}
		for (int i = 0; i < reload.Length; i ++) {
			// reload and run skip null entries. shot, move, sight and etc do not, so every entry
			// in those arrays must be set.
			if (reload[i]==null) {
				continue;
			}
			t_player.animation.AddClip (reload[i], reload[i].name);
			t_player.animation[ reload[i].name ].AddMixingTransform(spinetop);
			t_player.animation[ reload[i].name ].layer= 40;
			t_player.animation[ reload[i].name ].wrapMode= WrapMode.Once ;
		}
		for (int i = 0; i < run.Length; i ++) {
			if (run[i]==null) {
				continue;
			}
			t_player.animation.AddClip (run[i], run[i].name);
			t_player.animation[ run[i].name ].AddMixingTransform(spinetop);
			t_player.animation[ run[i].name ].layer= 30;
			t_player.animation[ run[i].name ].wrapMode= WrapMode.Loop ;
		}
		for (int i = 0; i < etc.Length; i ++) {
			t_player.animation.AddClip (etc[i], etc[i].name);
			if (etc[i].name == "CHANGE") {
				Transform add = t_player.Find ("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck");
				t_player.animation[ etc[i].name ].AddMixingTransform(add);
				t_player.animation[ etc[i].name ].layer= 30;
			} else if (etc[i].name == "DIE") {
				t_player.animation[ etc[i].name ].wrapMode= WrapMode.Once;
				t_player.animation[ etc[i].name ].layer= 50;
				t_player.animation[ etc[i].name ].normalizedSpeed= 0;		// startanimation is here ...
			}
		}
	}
	
	/// <summary>
	/// Returns the first weapon child whose type is TYPE_KNIFE, or null when there is none.
	/// </summary>
	public Transform get_KnifeTransform (Transform t_player) {
		Transform t_weapon_folder= t_player.Find (str_weapon_folder);
		int childs= t_weapon_folder.GetChildCount ();
		for (int i = 0; i < childs; i ++) {
			Transform trans_child= t_weapon_folder.GetChild (i);
			ST_WEAPON weap= UserData.get_WeaponName( trans_child.name );
			if (weap.type_weapon== Constant.TYPE_KNIFE) {		// Knife..
				return trans_child;
			}
		}
		
		return null;
	}
	
	public void _set_WeaponOptimize (Transform t_player, int[] ary) {
		Transform	t_weapon_folder= t_player.Find (str_weapon_folder);
		int			childs= t_weapon_folder.GetChildCount ();
		// The children are copied into an array first, because DestroyImmediate inside the loop
		// would otherwise shift the child indices.
		Transform[] ary_child= new Transform[childs];
		for (int i = 0; i < childs; i ++) {
			ary_child[i]= t_weapon_folder.GetChild (i);
		}
		
		for (int k= 0; k < ary_child.Length; k ++) {
			Transform	trans_child = ary_child[k];
			bool		isOk= false;
			// A child is kept when its name matches a weapon id in ary. A kept child gets the
			// downloaded texture on material 0 when one exists, plus light probes, the Diffuse
			// shader and a white colour. Every other child is destroyed, and an empty ary destroys
			// them all.
			for (int j= 0; j< ary.Length; j ++) {
				ST_WEAPON	weap= UserData.get_WeaponId (ary[j]);
				if (weap.name == trans_child.name) {
					isOk= true;
					
					// material and texture setting
					MeshRenderer mr= trans_child.GetComponent<MeshRenderer>();
					Material[]	materials= mr.materials;
					Texture	mesh_texture= null;
					mesh_texture= DownLoad.get_Texture ("E_Weapon/"+ weap.name);
					
					if (mesh_texture != null) {
						materials[0].mainTexture = mesh_texture;							
					}

					mr.useLightProbes= true;		 			
					
					foreach( Material mt in materials) {
						mt.shader = Shader.Find("Diffuse");
						mt.color = Color.white;
					}	
					break;
				}
			}
			
			if (! isOk) {
				DestroyImmediate (trans_child.gameObject);
			}
		}
	}
	
	public void _set_CostumeOptimize (Transform t_player, int[] ary) {
		// A skinned mesh is kept only when its object name matches Data.mesh_list[id][0] for some
		// mesh id of some equipped item in ary. Null items and negative ids are skipped. For
		// example, an item with mesh_id {3, -1} keeps only the renderer named mesh_list[3][0].
		SkinnedMeshRenderer[] 		comps= t_player.GetComponentsInChildren <SkinnedMeshRenderer>();
		foreach ( SkinnedMeshRenderer ob in comps) {
			bool		isOk= false;
			for (int i= 0; i < ary.Length ; i ++ ) {
				ST_EQUIP	eq= UserData.get_CostumeId (ary[i]);
				
				if (eq == null) {
					continue;
				}
				
				for (int m= 0; m < eq.mesh_id.Length; m ++ ) {
					int id_x= eq.mesh_id[m];
					
					if (id_x < 0) {
						continue;
					}
					
					string xname= Data.mesh_list[id_x][0];
					if (ob.gameObject.name.Equals (xname)) {
						isOk= true;
					}
				}
			}
			
			if (! isOk) {
				DestroyImmediate (ob.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Delegates the exit view.
	/// </summary>
	public delegate void delegateExitView ();
	public static delegateExitView ExitView;
}
