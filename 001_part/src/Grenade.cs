/*
 * A thrown grenade removes itself after 10 seconds, or on collision waits 0.7 seconds, spawns its
 * explosion and picks an effect by object name. Both effects apply only to Main's player and need
 * a raycast from the grenade toward a point 2 units above the player to hit that player first. A
 * flashbang always flickers the view and fully blinds when within 100 degrees of facing. A frag
 * deals distance-scaled damage adjusted by shooter specials, shakes the view and reports kills
 * over the network.
 */
using UnityEngine;
using System.Collections;

public class Grenade : MonoBehaviour {
	public Transform explosion ;
	public s_Player shooter ;
	Main script_main ;
	float timer = 10.0f ;
	public float GRENADE_DAMAGE = 100.0f;

	void Update(){
		if( script_main == null ){
			script_main = Main.instance ;
		}

		timer -= Time.deltaTime ;
		if( timer < 0 ){
			Destroy( transform.gameObject );
		}
	}

	void OnCollisionEnter( Collision collision ){
		StartCoroutine( set_Explosion() );
	}
	IEnumerator set_Explosion(){
		yield return new WaitForSeconds( 0.7f );

		Destroy( transform.gameObject );
		// Destroy takes effect at frame end, so transform is still readable here.
		if( transform.name == "M67_Grenade" ){
			Instantiate( explosion, transform.position, new Quaternion(0, 0, 0, 0));
			set_Grenade_Damage();
		}
		else if( transform.name == "FLASH BANG" ){
			Instantiate( explosion, transform.position, new Quaternion(0, 0, 0, 0));
			set_Flash_Damage();
		}
	}
	void set_Flash_Damage(){
		s_Player player = script_main.get_Player() ;
		if( player == null ) return ;
		if( player.isPlayer && player.get_DontHitTime() > 0) return ;

		RaycastHit hit ;
		Vector3 dir = player.transform.position + Vector3.up*2 - transform.position ; ;
		Physics.Raycast( transform.position, dir, out hit, 20.0f );

		// Anything else hit first, such as a wall, blocks the effect entirely.
		if( hit.transform == null || hit.transform.root.name != player.name ){
			return ;
		}
		Vector3 target = player.transform.InverseTransformPoint( transform.position );
		// Angle of the grenade from the player's forward axis: 0 is straight ahead, ±180 directly
		// behind.
		float angle = Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg;

		player.effect_cam.set_Grenade();
		if( angle < -100 || angle > 100 ) return ;

		player.effect_cam.set_FlashBag();
	}
	void set_Grenade_Damage(){
		Net net = UserData.instance.net ;
		ST_ROOM r_data = UserData.instance.room_data ;

		s_Player player = script_main.get_Player();
		if( player == null ) return ;

		float hp = player.get_Hp() ;
		if( hp == 0) return ; 

		RaycastHit hit ;
		Vector3 dir = player.transform.position + Vector3.up*2 - transform.position ; ;
		Physics.Raycast( transform.position, dir, out hit, 10.0f );
		
		if( hit.transform == null || hit.transform.root.name != player.name ){
			return ;
		}

		// Damage drops with squared distance but is floored at 10. For example, at 5 units 100 -
		// 25 = 75, and at 9.5 units 100 - 90 leaves 10.
		float dmg = Mathf.Max(10, GRENADE_DAMAGE - (int)( hit.distance*hit.distance ));
		int id = shooter.player_data.id;
		bool IsTeam = r_data.is_TeamRoom() ;
		int shooter_team = r_data.get_Team( id ) ;
		int target_team = player.get_Team();

		ST_PLAYER s_data = r_data.get_Data( id );
		if( s_data != null && s_data.is_Special(Constant.SS_GRENADE_POWER_UP)) {
			// The ability value scales damage up proportionally. For example, 0.2 turns 75 into
			// 90.
			dmg += dmg* s_data.get_SpecialAbility( Constant.SS_GRENADE_POWER_UP );
		}

		if( s_data != null && s_data.is_Special(Constant.SS_AVOID_TEAMKILL) ){
			if( IsTeam ){
				if( shooter_team == target_team ){
					dmg = s_data.get_SpecialAbility(Constant.SS_AVOID_TEAMKILL) ;
				}				
			}
			else{
				if( s_data.id == player.player_data.id ){
					dmg = s_data.get_SpecialAbility(Constant.SS_AVOID_TEAMKILL) ;
				}
			}
		}
		if( s_data != null && IsTeam && shooter_team == target_team && s_data.is_Special(Constant.SS_AVOID_TEAMKILL) ){
			dmg = s_data.get_SpecialAbility(Constant.SS_AVOID_TEAMKILL) ;
		}

		// Shake weakens with distance: 3 units gives 7 - 1 = 6.
		player.ai.sight.set_Shake( 7 - hit.distance / 3);

		player.effect_cam.set_Grenade();
		if( dmg > 0 ){
			player.set_Add_Hp( -dmg );
			player.set_Hit_Angle( transform.position );
		}

		// The last argument distinguishes a suicide, a team kill and an ordinary kill.
		if( player.get_Hp() <= 0 ){
			if( shooter == player ){
				Debug.Log("=====KILL_SUICIDE_01");
				net.send_GameKillType( 10029, id, 3 ); 
			}
			else if( IsTeam && target_team == shooter_team ){
				net.send_GameKillType( 10029, id, 4 ); 
			}
			else{
				net.send_GameKillType( 10029, id, 2 ); 
			}
		}
		//======== 위험 사운드
		float hp_after = player.get_Hp() ;

		// The danger voice plays only when a full-health local player in a team room is first hurt
		// by an enemy's grenade.
		if( IsTeam && player.isPlayer && hp == player.get_MaxHp() && hp_after < hp && target_team != shooter_team ){
			UI_Control.instance.play_SoundVoice("sound/game/danger");
		}
	}
}
