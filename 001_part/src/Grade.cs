/*
 * Stores a rank's index, score and sub-class with its names in several languages, and picks the
 * display name by Constant.LANGUAGE.
 */
using UnityEngine;

public class Grade {
	public int				index;
	public int				score;
	
	private string[]			rank;
	private string				rank_hangul;
	
	public int				sub_class;
	
	public Grade(int _index, int _score, string name_eng, string name_han, int _sub_class)
	{
		index = _index;
		score = _score;
		rank = new string[] { name_eng, name_han};
		sub_class = _sub_class;
	}
	public Grade(int _index, int _score, string name_eng, string name_han, string name_lang1, string name_lang2, string name_lang3, string name_lang4, string name_lang5, int _sub_class)
	{
		index = _index;
		score = _score;
		rank = new string[] { name_eng, name_han, name_lang1, name_lang2, name_lang3, name_lang4, name_lang5};
		sub_class = _sub_class;
	}
	
	public string getName()
	{
		// The first constructor stores two names, so with it LANGUAGE must be 0 or 1; the second
		// stores seven (0 to 6).
		return rank[Constant.LANGUAGE];
	}
}
