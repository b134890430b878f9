/*
 * Holds one weapon's stats as public mutable fields: type, clip ammo, speeds, damage range, aim,
 * durability and rank limit. Instances come from explicit values or a field-by-field copy of
 * another Weapon, and all three setup paths store the clip count through set_Bullets.
 */
using UnityEngine;

public class Weapon {
	public int sorting ;  //무기 ID가 맞지만 잡효과 기타등등 구분을 위해 따로 나눔
	public int id;
	public string name;
	public int type_slot ;
	public int type_weapon;
	public int bullets_clip_max ;
	public int bullets_clip_cnt ;
	public int bullets_clip_total ;
	public float speed_shot ;
	public float speed_reload ;
	public float damage_min ;
	public float damage_max ;
	public float speed_aim ;
	public float aim_init ;
	public float speed_add ;
	public float durablity ;
	public int limit_rank ;

	/// <summary>
	/// Arguments map onto fields in order, with sort going to sorting and limit to limit_rank;
	/// nothing is range-checked, so damage_min above damage_max is stored as given.
	/// </summary>
	public Weapon(int sort, int _id, string _name, int _type_slot, int _type_weapon, int _clip_max, int _clip_cnt, int _clip_total, float _speed_shot, float _speed_reload, float _damage_min, float _damage_max, float _speed_aim, float _aim_init, float _speed_add, float _durablity, int limit)
	{
		sorting = sort;
		id = _id;
		name = _name;
		type_slot = _type_slot;
		type_weapon = _type_weapon;
		bullets_clip_max = _clip_max;
		set_Bullets(_clip_cnt);
		bullets_clip_total = _clip_total;
		speed_shot = _speed_shot;
		speed_reload = _speed_reload;
		damage_min = _damage_min;
		damage_max = _damage_max;
		speed_aim = _speed_aim;
		aim_init = _aim_init;
		speed_add = _speed_add;
		durablity = _durablity;
		limit_rank = limit;
	}


	/// <summary>
	/// Copies every field of w; name shares w's string reference.
	/// </summary>
	public Weapon(Weapon w)
	{
		sorting = w.sorting;
		id = w.id;		
		name = w.name;
		type_slot = w.type_slot;
		type_weapon = w.type_weapon;
		bullets_clip_max = w.bullets_clip_max;
		set_Bullets(w.bullets_clip_cnt);
		bullets_clip_total = w.bullets_clip_total;
		speed_shot = w.speed_shot;
		speed_reload = w.speed_reload;
		damage_min = w.damage_min;
		damage_max = w.damage_max;
		speed_aim = w.speed_aim;
		aim_init = w.aim_init;
		speed_add = w.speed_add;
		durablity = w.durablity;
		limit_rank = w.limit_rank;
	}

	/// <summary>
	/// Same copy as the copy constructor, but it overwrites this existing instance; a null w throws
	/// NullReferenceException.
	/// </summary>
	public void init(Weapon w)
	{
		sorting = w.sorting;
		id = w.id;		
		name = w.name;
		type_slot = w.type_slot;
		type_weapon = w.type_weapon;
		bullets_clip_max = w.bullets_clip_max;
		set_Bullets(w.bullets_clip_cnt);
		bullets_clip_total = w.bullets_clip_total;
		speed_shot = w.speed_shot;
		speed_reload = w.speed_reload;
		damage_min = w.damage_min;
		damage_max = w.damage_max;
		speed_aim = w.speed_aim;
		aim_init = w.aim_init;
		speed_add = w.speed_add;
		durablity = w.durablity;
		limit_rank = w.limit_rank;
	}

	/// <summary>
	/// Stores the count unclamped; bullets_clip_max and bullets_clip_total stay unchanged.
	/// </summary>
	public void set_Bullets(int cnt)
	{
		bullets_clip_cnt = cnt;
	}
}
