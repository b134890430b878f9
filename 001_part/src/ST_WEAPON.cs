/*
 * Holds one weapon's stats, filled either by copying another ST_WEAPON or by parsing 16 text
 * fields. The three bullet counts are stored as int-and-float pairs behind properties that go
 * through UserData's game-data checks; the other stats are plain fields.
 */
using UnityEngine;
using System.Globalization;

public class ST_WEAPON : MonoBehaviour {
	public int sorting;
	public int id;
	public string name;
	public int type_slot;
	public int type_weapon;

    /// <summary>
    /// Each count has a float twin with a leading underscore; the properties below read and write
    /// the two together.
    /// </summary>
    int     bullets_clip_max, bullets_clip_cnt, bullets_clip_total;
    float _bullets_clip_max, _bullets_clip_cnt, _bullets_clip_total;

	public float speed_shot;
	public float speed_reload;

	public float damage_min;
	public float damage_max;

	public float speed_aim;  // aiming 속도
	public float aim_init;
	public float speed_add;  // 이속증가치

	public string ori_name;
	
	public int sell_type;

	public int BULLETS_CLIP_CNT {
		get {
		  // Reads as 0 whenever check_GameData rejects the pair.
		  if (!UserData.instance.check_GameData(bullets_clip_cnt, _bullets_clip_cnt)) return 0;	
		  return bullets_clip_cnt;
		}
		set {
		  UserData.instance.set_GameData(ref bullets_clip_cnt, ref _bullets_clip_cnt, value);
		}
	}

	public int BULLETS_CLIP_MAX {
		get {
			if (!UserData.instance.check_GameData(bullets_clip_max, _bullets_clip_max)) return 0;	
			return bullets_clip_max;
		}
		set {
			UserData.instance.set_GameData(ref bullets_clip_max, ref _bullets_clip_max, value);
		}
	}

	public int BULLETS_CLIP_TOTAL {
		get {
			if (!UserData.instance.check_GameData(bullets_clip_total, _bullets_clip_total)) return 0;	
			return bullets_clip_total;
		}
		set {
			UserData.instance.set_GameData(ref bullets_clip_total, ref _bullets_clip_total, value);
		}
	}

	/// <summary>
	/// Reads w's raw bullet ints, without w's checks, and writes them through this instance's
	/// setters so both twins are refreshed.
	/// </summary>
	public void init(ST_WEAPON w) {
		sorting = w.sorting;
		id = w.id;
		name = w.name;
		type_slot = w.type_slot;
		type_weapon = w.type_weapon;
		BULLETS_CLIP_MAX = w.bullets_clip_max;
		set_Bullets(w.bullets_clip_cnt);
		BULLETS_CLIP_TOTAL = w.bullets_clip_total;
		speed_shot = w.speed_shot;
		speed_reload = w.speed_reload;
		damage_min = w.damage_min;
		damage_max = w.damage_max;
		speed_aim = w.speed_aim;
		aim_init = w.aim_init;
		speed_add = w.speed_add;
		ori_name = w.ori_name;
		sell_type = w.sell_type;
	}

	/// <summary>
	/// Expects 16 consecutive fields beginning at start, ordered as the assignments below;
	/// int.Parse and float.Parse throw on malformed text. Decimals use a dot on every device.
	/// </summary>
	public void init(string[] ary, int start) {
		sorting = int.Parse(ary[start]);
		id = int.Parse(ary[start+1]);
		name = ary[start+2];
		type_slot = int.Parse(ary[start+3]);
		type_weapon = int.Parse(ary[start+4]);
		BULLETS_CLIP_MAX = int.Parse(ary[start+5]);
		set_Bullets(int.Parse(ary[start+6]));
		BULLETS_CLIP_TOTAL = int.Parse(ary[start+7]);
		speed_shot = float.Parse(ary[start+8], CultureInfo.InvariantCulture);
		speed_reload = float.Parse(ary[start+9], CultureInfo.InvariantCulture);
		damage_min = float.Parse(ary[start+10], CultureInfo.InvariantCulture);
		damage_max = float.Parse(ary[start+11], CultureInfo.InvariantCulture);
		speed_aim = float.Parse(ary[start+12], CultureInfo.InvariantCulture);
		aim_init = float.Parse(ary[start+13], CultureInfo.InvariantCulture);
		speed_add = float.Parse(ary[start+14], CultureInfo.InvariantCulture);
		// sell_type is not among the parsed fields and keeps its previous value.
		ori_name = ary[start+15];
	}

	/// <summary>
	/// Both init overloads set the clip count through this method.
	/// </summary>
	public void set_Bullets(int cnt) {
		BULLETS_CLIP_CNT = cnt;
	}
}
