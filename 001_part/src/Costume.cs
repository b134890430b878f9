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
	/// Arguments are positional, and _mesh_id is kept as the same array, not copied.
	/// </summary>
	public Costume(int sort, int _id, int _type, string _name, string _name_han, float _speed, int _head_decrease, int _defense, int[] _mesh_id, int _special, int limit){
		sorting = sort;
		id = _id;
		type = _type;
		name = _name;
		name_han = _name_han;
		speed = _speed;
		head_decrease = _head_decrease;
		defense = _defense;
		mesh_id  = _mesh_id;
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
