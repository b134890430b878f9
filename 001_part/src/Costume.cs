using UnityEngine;

public class Costume {
	public int	sorting;
	public int	id;
	public int 	type;
	public string name;
	public string name_han;
	public float	speed;			// 이동속도
	public int	head_decrease;	// 머리 찍기
	public int	defense;		// 방어력
	public int[]	mesh_id;
	public int	special;		// 2013-08-16	캐릭터 특수능력부여
	public int	limit_rank;
	
	/// <summary>
	/// Arguments are positional, and vh is kept as the same array, not copied.
	/// </summary>
	public Costume(int sort, int vaa, int vb, string vc, string vcc, float vd, int ve, int vf, int[] vh, int _special, int limit){
		sorting = sort;
		id = vaa;
		type = vb;
		name = vc;
		name_han = vcc;
		speed = vd;
		head_decrease = ve;
		defense = vf;
		mesh_id  = vh;
		special = _special;
		limit_rank = limit;
	}
	
	/// <summary>
	/// Only LANGUAGE 1 picks name_han. Every other value, including 2 and up, falls back to name.
	/// </summary>
	public string Name
	{
		get
		{
			int lang = Constant.LANGUAGE;
			switch(lang)
			{
			case 1:
				return name_han;
			default:
				return name;
			}
	   }

	}
	
}
