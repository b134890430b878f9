/*
 * Logs to the Unity console only in builds that define MYDEBUG; otherwise the calls are dropped.
 */
using UnityEngine;

public class MyDebug {
	public MyDebug() {}
	[System.Diagnostics.Conditional("MYDEBUG")]
	public static void Log(string debug){
		Debug.Log(debug);
	}
}
