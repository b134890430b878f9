/*
 * Runs the grenade throw as a two-state cycle driven by `state.btn_Throw`. In the normal state,
 * once `player.motion` is 0 and a throw is requested, it shows the grenade weapon, sets motion 4,
 * plays the throw animation and starts a coroutine. The shot state waits for that animation to
 * end, then re-equips the selected weapon and restores motion 0. After 0.6 s the coroutine spends
 * one grenade from weapon slot 3, spawns it in front of the camera and pushes it along the view.
 */
using UnityEngine;
using System.Collections;

public class s_Player_Grenade : MonoBehaviour {
	
	const int DEPTH_NORMAL = 0;
	const int DEPTH_SHOT = 1;
	const int DEPTH_END = 2;
	
	public const string ANI_SHOT = "SHOT_GRENADE";
	
	s_Player player;

	private Rigidbody prefab_grenade;
	private int depth_grenade;
	
	private float force = 1000.0f;
	
	private bool isShot = false;
	
	void Start () {
		player = GetComponent<s_Player>();
		
		// Layer 40 lets the throw play over the other animations; `Once` makes `IsPlaying` turn
		// false at the end, which ends the shot state.
		animation[ANI_SHOT].layer = 40;
		animation[ANI_SHOT].wrapMode = WrapMode.Once;
		animation[ANI_SHOT].normalizedSpeed = 1;
		
		ST_WEAPON _cur_weapon = player.get_Weapon(3);
		// Loaded by the slot-3 weapon's name under Resources/Prefabs; the `as` cast yields null if
		// no matching Rigidbody is found.
		prefab_grenade = Resources.Load( "Prefabs/" + _cur_weapon.name , typeof(Rigidbody)) as Rigidbody;
	}

	void Update () {
		
		if(player.get_Hp() == 0)
			return;
		
		ST_WEAPON _cur_weapon = player.get_Weapon(3);
		
		isShot = player.state.btn_Throw;
		bool _ani_playing = animation.IsPlaying(ANI_SHOT);
		
		switch(depth_grenade)
		{
			case DEPTH_NORMAL :
			
				// A throw starts only when no other motion is running.
				if(player.motion != 0)	return;
			
				if(isShot == true)
				{
					if(isShot == false)	return;
					
					player.set_Weapon_On(_cur_weapon.id);
					player.motion = 4;
					player.StopSound();
					animation.Play(ANI_SHOT);
					player.set_Weapon_Off();
					if(player.isPlayer == true)
						UI_Control.instance.is_Zoom = 0;
					depth_grenade = DEPTH_SHOT;
					
					OneShat();
				}
			break;
			
			case DEPTH_SHOT :
				
				if(_ani_playing == false)
				{
					int _curSelect = player.get_WeaponSelect();
					ST_WEAPON _select_weapon = player.get_Weapon(_curSelect);
					player.set_Weapon_On(_select_weapon.id);
					depth_grenade = DEPTH_NORMAL;
					player.motion = 0;
				}
				
				break;
		}
	}
	
	public bool is_Throwing()
	{
		// True throughout the shot state, from the start of the animation until the previous
		// weapon is back.
		if(depth_grenade == DEPTH_NORMAL)
			return false;
		return true;
	}
	
	void OneShat()
	{
		StartCoroutine(set_Throwing());
	}
	
	IEnumerator set_Throwing()
	{
		yield return new WaitForSeconds(0.6f);
		
		ST_ROOM st_room = UserData.instance.room_data;
		
		// If the player died during the 0.6 s delay, no grenade is spawned or spent.
		if(player.get_Hp() > 0)
		{
			player.state.btn_Throw = false;
			
			Transform _cam_trf = player.get_Camera();
			player.get_Weapon(3).set_Bullets( player.get_Weapon(3).BULLETS_CLIP_CNT - 1 );
			
			Vector3 throw_position;
			
			if(player.state.btn_Stand == true)
				throw_position = _cam_trf.position + _cam_trf.up * 0.3f + _cam_trf.right / 5;
			else
				throw_position = _cam_trf.position + _cam_trf.up * 0.3f + _cam_trf.right / 5;
			
			Rigidbody clone; 
			clone = Instantiate(prefab_grenade, throw_position , _cam_trf.rotation) as Rigidbody;
			clone.name = prefab_grenade.name;
			
			clone.transform.GetComponent<Grenade>().shooter = player;	

			// A force of 1000 along the view, tilted up by 0.3 and applied in Force mode, acts
			// over a single physics step.
			Vector3 power = (_cam_trf.forward + _cam_trf.up * 0.3f) * force;  
			clone.AddForce(power, ForceMode.Force);
			clone.AddTorque( new Vector3(0, 1, 0) );

			bool isTeamRoom = st_room.is_TeamRoom();
			int team = st_room.get_Team(player.player_data.id);
			int my_team = st_room.get_Team( player.main.st_my.id );
			
			// The throw voice plays for the local player, or for a teammate in a team room.
			if(player.isPlayer == true || (isTeamRoom == true && team == my_team))
				UI_Control.instance.play_SoundVoice("sound/game/grenadethrow");
		}
	}
}
