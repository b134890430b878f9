/*
 * Handles knife hits between players. It runs when this object's trigger meets a collider whose
 * root is tagged Player and whose own name resolves to a knife weapon, after ruling out self hits,
 * a dead owner and teammates. A hit effect and sound play for every such hit. Damage is only
 * computed and reported to the server when user is not the local player and the local player is
 * the target, with a cooldown shared by every knife.
 */
using UnityEngine;

public class TriggerKnife : MonoBehaviour {

	private s_Player user;
	private Main main;
	
	/// <summary>
	/// Static, so the 0.5 second damage cooldown is shared by every TriggerKnife in the scene
	/// rather than tracked per knife.
	/// </summary>
	private static float time_damage;
	
	private void OnTriggerEnter(Collider col)
	{
		Net net = UserData.instance.net;
		ST_ROOM room = UserData.instance.room_data;
		if(user == null) user = transform.root.GetComponent<s_Player>();
		if(main == null) main = Main.instance;
		
		string name = col.gameObject.name;
		if(col.transform.root.tag != "Player") return;
		// Player roots are named by their numeric id; int.Parse throws if a Player-tagged root has
		// any other name.
		int target_id = int.Parse(col.transform.root.name);
		int owner_id = user.player_data.id;
		ST_WEAPON weapon = UserData.get_WeaponName(name);
		
		if(weapon == null) return;
		if(weapon.type_weapon != Constant.TYPE_KNIFE) return;
		
		if(target_id == owner_id) return;
		if(user.get_Hp() <= 0.0f) return;
		if(room.is_TeamRoom() && room.get_Team(target_id) == room.get_Team(owner_id)) return;
		
		Transform target = room.get_Player(target_id);
		if(target == null) return;
		
		main.effect_melee.transform.position = col.transform.position;
		main.effect_melee.Emit();
		user.Sound(main.snd_melee);
		
		if(user.isPlayer || target_id != main.st_my.id) return;
		
		if(Time.time < time_damage + 0.5f) return;
		
		ST_WEAPON wp = UserData.get_WeaponName(col.gameObject.name);
		float damage = user.get_Damage(wp);
		// For example, a base damage of 40 with a knife power-up ability of 0.25 becomes 40 + 10 =
		// 50.
		if(user.player_data.is_Special(Constant.SS_KNIFE_POWER_UP))
			damage += damage * user.player_data.get_SpecialAbility(Constant.SS_KNIFE_POWER_UP);
		user.set_Add_Hp(-damage);
		
		// Slot 2 of the target's weapon list gives the weapon id sent with the hit report.
		int weapon_id = room.get_Data(target_id).get_Wlist(2);
		net.send_GameHIt(weapon_id, owner_id, target_id, false, user.get_Hp(), target.position);
		time_damage = Time.time;
	}
}
