/*
 * Static wrapper around a Java bridge class for push registration. Init stores the delegate and
 * creates the bridge, which Regist and UnRegist then call with the Android activity. ReciveRegist
 * keeps the last non-empty key for getRegistKey and passes every message, null or empty included,
 * to the delegate.
 */
using UnityEngine;
using System;

public class solvilorAndroidPush
{
	private static AndroidJavaClass gcmClass;
	private static GcmDelegate mGcmDelegate;
	private static string RegistKey = string.Empty;

	public static void Init(GcmDelegate _delegate, bool debug)
	{
		try
		{
			// The delegate is stored before the Java calls, so it is kept even when they throw;
			// the exception is only logged, leaving gcmClass unset for Regist and UnRegist.
			mGcmDelegate = _delegate;
			gcmClass = new AndroidJavaClass("kr.co.solvilor.gcm.GCMBridge");
			gcmClass.CallStatic("InitGCMBridge", AndroidLib.ACTIVITY, debug);
		}
		catch (Exception e)
		{
			Debug.Log ("set_PushInit e=" + e.Message);
		}
	}

	public static void Regist(string projectNumber)
	{
		Debug.Log("Regist : CallStatic" + AndroidLib.ACTIVITY);
		gcmClass.CallStatic("Regist", AndroidLib.ACTIVITY, projectNumber);
	}
	
	public static void UnRegist()
	{
		gcmClass.CallStatic("Unregist", AndroidLib.ACTIVITY);
	}
	
	public static void ReciveRegist(string msg)
	{	
		Debug.Log("ReciveRegist : " + msg);
		if (msg != null && msg.Length > 0)
		{
			RegistKey = msg;
		}

		if (mGcmDelegate != null) {
			mGcmDelegate (msg);
		}
	}

	public static void ReciveRegist(byte[] msg)
	{
	}
	
	public static string getRegistKey()
	{
		return RegistKey;
	}
}
