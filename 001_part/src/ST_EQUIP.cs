/*
 * Holds one equipment item's stats. The item is filled by copying a Costume, by copying another
 * ST_EQUIP, or by parsing eleven consecutive strings of an array. Name returns name_han when
 * Constant.LANGUAGE is 1 and name otherwise.
 */
using UnityEngine;

public class ST_EQUIP : MonoBehaviour
{
	public int 		sorting;
	public int      id;
    public int      type;

    public string   name;
	public string	name_han;
    public float    speed;
    public int      head_decrease;
	
	public int      defense;
    public int[]    mesh_id;
	
	public int 	special;
	public int 	sell_type;
	
	/// <summary>
	/// sell_type is taken from the Costume's limit_rank.
	/// </summary>
	public void init (Costume c) {
		this.sorting 	= c.sorting;
		this.id 		= c.id;
		this.type 		= c.type;
		
		this.name 		= c.name;
		this.name_han 	= c.name_han;
		
		this.speed 		= c.speed;
		this.head_decrease = c.head_decrease;
		
		this.defense	= c.defense;
		// The array reference is copied, so both objects share one mesh_id array.
		this.mesh_id	= c.mesh_id;
		
		this.special	= c.special;
		this.sell_type	= c.limit_rank;
	}
	
	public void init (ST_EQUIP c) {
		this.sorting 	= c.sorting;
		this.id 		= c.id;
		this.type 		= c.type;
		
		this.name 		= c.name;
		this.name_han 	= c.name_han;
		
		this.speed 		= c.speed;
		this.head_decrease = c.head_decrease;
		
		this.defense	= c.defense;
		this.mesh_id	= c.mesh_id;
		
		this.special	= c.special;
		this.sell_type	= c.sell_type;
	}
	/// <summary>
	/// Reads ary[start] to ary[start+10]; start 2, for example, uses indexes 2 to 12. special and
	/// sell_type are not set here, and a bad number makes Parse throw.
	/// </summary>
	public void init (string[] ary, int start) {
		this.sorting 	= int.Parse(ary[start +  0]);
		this.id 		= int.Parse(ary[start +  1]);
		this.type 		= int.Parse(ary[start +  2]);
		
		this.name 		= ary[start +  3];
		this.name_han 	= ary[start +  4];
		
		// Invariant culture makes "1.5" parse the same under every device locale.
		this.speed 		= float.Parse(ary[start +  5], System.Globalization.CultureInfo.InvariantCulture);
		this.head_decrease = int.Parse(ary[start +  6]);
		
		this.defense	= int.Parse(ary[start +  7]);
		// A new array is built here, unlike the copying overloads.
		this.mesh_id	= new int[3] {
		int.Parse(ary[start +  8]),
		int.Parse(ary[start +  9]),
		int.Parse(ary[start + 10])
		};
	}

	public string Name {
		get {
			switch (Constant.LANGUAGE) {
				case 1: return this.name_han;
				default: return this.name;
			}
		}
	}
}
