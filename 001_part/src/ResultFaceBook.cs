/*
 * Parses the Hashtable reply of the me-and-friends graph request into FacebookController's static
 * lists me and friends, and logs what it walks when USE_RESULT_DEBUG is on. userInfo runs getMe
 * and then getFriends. Each sets a REQ bit in the controller's mask before walking nested data
 * with addHashtableToString, and that bit decides which list receives the id, name and url keys.
 * The order matters: REQ_FRIENDS must be off while the user's own picture is walked, or its url
 * would be filed under the last friend. The StringBuilder text is used only for logging.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;

public class ResultFaceBook : MonoBehaviour {
	public static bool USE_RESULT_DEBUG=false;
	
	public static void resultObject(System.Object result) 
	{
		if (USE_RESULT_DEBUG)
		{
			// Debug-only dump; result must be non-null when USE_RESULT_DEBUG is on, because
			// GetType is called on it.
			if(result.GetType() == typeof(ArrayList))
			{
				arrayList((ArrayList)result);
			}
			else if(result.GetType() == typeof(Hashtable))
			{
				hashTable((Hashtable)result);
			}
			else
			{
				Debug.Log("result is not a hashtable or arraylist");
			}
		}
	}
	
	public static void userInfo(System.Object result) 
	{
		// result must be a Hashtable, or the casts below throw; both helpers share this builder.
		StringBuilder builder = new StringBuilder();
		
		Debug.Log ("-- logHashtable me-- " );
		getMe(builder,(Hashtable)result);
		Debug.Log ("-- logHashtable friends-- " );
		getFriends(builder,(Hashtable)result);
	}
	
	public static void arrayList(ArrayList result) {

		StringBuilder builder = new StringBuilder();
		
		// The foreach casts each element, so every element must be a Hashtable. Because this goes
		// through addHashtableToString, it also appends to me or friends while REQ_ME or
		// REQ_FRIENDS is set.
		foreach (Hashtable item in result) 
		{
			addHashtableToString(builder, item);
			log_add(builder,"\n--------------------\n");
		}
		
		logP(builder.ToString());
	}
	
	public static void hashTable(Hashtable result) 
	{
		StringBuilder builder = new StringBuilder();
		addHashtableToString(builder, result);
		logP(builder.ToString());
	}

	public static void addHashtableToString(StringBuilder builder, Hashtable item) 
	{
		// A friend record (the table holding an id) opens its entry before any of its keys, so its
		// name and nested url attach to it whatever order the table enumerates in.
		if( FacebookController.TEST_BIT(FacebookController.HANDL_REQ_FRIENDS) && item.ContainsKey("id") )
		{
			FacebookController.friends.Add(new Hashtable());
		}
		// Recurses into nested tables and lists after writing their key, and writes leaf values as
		// "key: value" lines. Only the leaf keys id, name and url are copied into the lists, and
		// only while a REQ bit is set.
		foreach (DictionaryEntry entry in item) 
		{
			logP("ALL Key = "+entry.Key+",Value = "+entry.Value);

			if (entry.Value is Hashtable) 
			{
				builder.AppendFormat("{0}: ", entry.Key);
				addHashtableToString(builder, (Hashtable)entry.Value);
			}
			else if (entry.Value is ArrayList) 
			{
				builder.AppendFormat("{0}: ", entry.Key);
				addArraylistToString(builder, (ArrayList)entry.Value);
			}
			else 
			{
				builder.AppendFormat("{0}: {1}\n", entry.Key, entry.Value);

				// Friends mode wins when both bits are set. Id, name and url go into the entry that
				// the friend's record opened above.
				if( FacebookController.TEST_BIT(FacebookController.HANDL_REQ_FRIENDS) )
				{
					if(entry.Key.Equals("id")) 
					{
						Hashtable hashTemp = (Hashtable)FacebookController.friends[(FacebookController.friends.Count)-1];
						hashTemp.Add(entry.Key, entry.Value);
						logP("id = " + entry.Value);
					}
					else if(entry.Key.Equals("name")) 
					{
						Hashtable hashTemp = (Hashtable)FacebookController.friends[(FacebookController.friends.Count)-1];
						hashTemp.Add(entry.Key, entry.Value);
						logP("name = " + entry.Value);
					}
					else if(entry.Key.Equals("url"))
					{
						Hashtable hashTemp = (Hashtable)FacebookController.friends[(FacebookController.friends.Count)-1];
						hashTemp.Add(entry.Key, entry.Value);
						logP("url = " + entry.Value);
					}
				}
				else if ( FacebookController.TEST_BIT(FacebookController.HANDL_REQ_ME) )
				{
					// In me mode an id starts a new entry instead of reusing the one getMe added.
					// name is added only if it is missing, and url goes into the last entry; for
					// the user's picture data, that entry is the meInfo table getMe just added.
					if(entry.Key.Equals("id")) 
					{
						Hashtable hashTemp = new Hashtable();
						hashTemp.Add(entry.Key, entry.Value);
						FacebookController.me.Add(hashTemp);
						logP("id = " + entry.Value);
					}
					else if(entry.Key.Equals("name")) 
					{
						Hashtable hashTemp = (Hashtable)FacebookController.me[(FacebookController.me.Count)-1];
						if(!hashTemp.ContainsKey("name"))
						{
							hashTemp.Add(entry.Key, entry.Value);
						}
						logP("name = " + entry.Value);
					}
					else if(entry.Key.Equals("url"))
					{
						Hashtable hashTemp = (Hashtable)FacebookController.me[(FacebookController.me.Count)-1];
						hashTemp.Add(entry.Key, entry.Value);
						logP("url = " + entry.Value);
					}
				}
			}
		}
	}
	
	public static void addArraylistToString(StringBuilder builder, ArrayList result) 
	{
		// Plain values inside a list are skipped. With debugging on, a separator follows each
		// item, and the whole builder text so far is logged at the end, so nested lists log
		// overlapping text.
		foreach (object item in result) 
		{
			if (item is Hashtable) 
			{
				addHashtableToString(builder, (Hashtable)item);
			}
			else if (item is ArrayList) 
			{
				addArraylistToString(builder, (ArrayList)item);
			}
			log_add(builder,"\n--------------------\n");
		}
		logP(builder.ToString());
	}
	
	
	public static void getMe(StringBuilder builder, Hashtable result) 
	{
		Hashtable meInfo = new Hashtable();
		// Needs an id at the top of the reply; without one it only sets the error bit. Otherwise
		// one new me entry gets id, name and locale, and then picture.data is walked so its url
		// joins that entry before RES_ME is set.
		object obj = getValue(result, "id");
		
		if (obj != null) 
		{
			FacebookController.SET_BIT(FacebookController.HANDL_REQ_ME);
			
			meInfo.Add("id", obj);
			obj = getValue(result, "name");
			if (obj != null)
			{
				meInfo.Add("name", obj);
			}
			
			obj = getValue(result, "locale");
			if (obj != null)
			{
				meInfo.Add("locale", obj);
			}
			

			if (meInfo.Count > 0) {
				FacebookController.me.Add(meInfo);
			}

			obj = getValue(result, "picture");

			if(obj!=null && obj is Hashtable)
			{
				object objTest = getValue((Hashtable)obj, "data");
				if (objTest != null) 
				{
					if (objTest is Hashtable) 
					{
						addHashtableToString(builder, (Hashtable)objTest);
					}
					else if (objTest is ArrayList) 
					{
						addArraylistToString(builder, (ArrayList)objTest);
					}
				}
			}

			FacebookController.SET_BIT(FacebookController.HANDL_RES_ME);
			
		}
		else 
		{
			FacebookController.SET_BIT(FacebookController.HANDL_RES_ERROR);
		}
	}
	
	public static void getFriends(StringBuilder builder, Hashtable result) 
	{
		// REQ_FRIENDS is set before friends.data is walked, so each friend table holding an id
		// opens a new friends entry. A reply with no friends key leaves both friend bits
		// unchanged.
		object obj = getValue(result, "friends");
		
		if (obj != null)
		{
			FacebookController.SET_BIT(FacebookController.HANDL_REQ_FRIENDS);
			
			object objData = getValue((Hashtable)obj, "data");
			
			if (objData != null) 
			{
				if (objData is Hashtable) 
				{
					addHashtableToString(builder, (Hashtable)objData);
				}
				else if (objData is ArrayList) 
				{
					addArraylistToString(builder, (ArrayList)objData);
				}
			}
			
			FacebookController.SET_BIT(FacebookController.HANDL_RES_FRIENDS);
		}
	}
	
	///////////////
	
	public static object getValue(Hashtable hash, object key) 
	{
		// Linear scan comparing keys with Equals. It returns the first match's value, or null when
		// the key is absent, which callers cannot tell apart from a stored null.
		foreach (DictionaryEntry entry in hash) 
		{
			if (entry.Key.Equals(key)) 
			{
				logP("Key = "+entry.Key+",Value = "+entry.Value);
				
				return entry.Value;
			}
		}
		return null;
	}
	
	public static void log_add(StringBuilder _builder, string _add) {
		// Only appending through log_add and logging through logP are gated here; the AppendFormat
		// calls in the walkers always add to the builder.
		if (USE_RESULT_DEBUG)
		{
			_builder.Append(_add);
		}
	}

	public static void logP(string log) {
		if (USE_RESULT_DEBUG)
		{
			Debug.Log(log);
		}
	}
}
