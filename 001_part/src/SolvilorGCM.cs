/*
 * Static front for solvilorAndroidPush that forwards init, registration and unregistration; the
 * instance callback stores the received registration string in Constant.GCM_CODE and passes it on.
 */
using UnityEngine;

public class SolvilorGCM : MonoBehaviour
{
	private static GcmDelegate mGcmDelegate;

	public static void Init(GcmDelegate _delegate, bool debug)
	{
		solvilorAndroidPush.Init(_delegate, debug);
	}

	public static void Regist(string projectNumber)
	{
		solvilorAndroidPush.Regist(projectNumber);
	}
	
	public static void UnRegist()
	{
		solvilorAndroidPush.UnRegist();
	}

	public void CBgcmRegist(string msg)
	{
		// A null message keeps the previous code, but it is still forwarded.
		if (msg != null)
		{
			Constant.GCM_CODE = msg;
		}

		solvilorAndroidPush.ReciveRegist(msg);
	}

	public static void CBgcmRegist(byte[] msg)
	{
	}

	public static string getRegistKey()
	{
		return solvilorAndroidPush.getRegistKey();
	}
}
