/*
 * Orders two Hashtable entries by their "friend_nickname" string, ignoring case. When that value
 * is an empty string, the entry's "nickname" is used instead. A missing key gives null, which is
 * compared as it is.
 */
using System;
using System.Collections;

public class HangulComparer : IComparer
{
    int IComparer.Compare(System.Object a, System.Object b)
    {
        Hashtable ta = (Hashtable)a;
        Hashtable tb = (Hashtable)b;
        string a_str = (string)ta["friend_nickname"];
		if (a_str == string.Empty) a_str = (string)ta["nickname"];
		
		string b_str = (string)tb["friend_nickname"];
		if (b_str == string.Empty) b_str = (string)tb["nickname"];
		
       CaseInsensitiveComparer caseInsensitiveComparer = new CaseInsensitiveComparer();
	   return caseInsensitiveComparer.Compare(a_str, b_str);
     }
}
