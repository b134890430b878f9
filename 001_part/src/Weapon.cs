using UnityEngine;

/// <summary>
/// Weapon stats record; sorting is kept apart from id so entries that share a weapon id can still
/// be told apart.
/// </summary>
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
	/// Argument order differs from field order: z is the clip max and e the current clip count, so
	/// swapping them silently mixes up the values.
	/// </summary>
	public Weapon(int sort, int aa, string a, int c, int d, int z, int e, int f, float g, float h, float j, float k, float l, float m, float n, float o, int limit)
	{
		sorting = sort;
		id = aa;
		name = a;
		type_slot = c;
		type_weapon = d;
		bullets_clip_max = z;
		// Clip count goes through set_Bullets in every copy path, so any rule added there applies
		// to construction, copying and init alike.
		set_Bullets(e);
		bullets_clip_total = f;
		speed_shot = g;
		speed_reload = h;
		damage_min = j;
		damage_max = k;
		speed_aim = l;
		aim_init = m;
		speed_add = n;
		durablity = o;
		limit_rank = limit;
	}


	/// <summary>
	/// Field-by-field copy; name is a string, so edits to the copy never alter the source weapon's
	/// stats.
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
	/// Overwrites this instance in place with w's values, keeping existing references to it valid.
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

	public void set_Bullets(int cnt)
	{
		bullets_clip_cnt = cnt;
	}
}
