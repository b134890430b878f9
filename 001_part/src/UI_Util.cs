/*
 * Classifies a string as EMPTY (null or ""), OVER (Net.get_StringLen above len) or NORMAL.
 */
using UnityEngine;

public class UI_Util {
	public const int EMPTY  = 0;
	public const int OVER   = 1;
	public const int NORMAL = 2;
	
	public static int check_StringLen(string str, int len)
	{
		if (str == null || str.Equals(string.Empty)) {
			return EMPTY;
		}
		else if (Net.get_StringLen(str) > len) {
			return OVER;
		}
		else {
			return NORMAL;
		}
	}
}
