/*
 * Wraps calls into a native library: each request stores a callback and then fires its native
 * call, and MessageFromKakaoClass later passes the string answer to that stored callback. All
 * requests share a single callback slot.
 */
using UnityEngine;
using System.Runtime.InteropServices;



public class AndroidKakao : MonoBehaviour
{
	//
	// 델리게이트 인스턴스
	//
	public static delegateAND  AndroidKakaoDelegate;

	[DllImport ("mobibridge")]
	public static extern void KakaoLogin();

	
	[DllImport ("mobibridge")]
	public static extern void KakaoFriends();

	[DllImport ("mobibridge")]
	public static extern void KakaoMyInfo();

	[DllImport ("mobibridge")]
	public static extern bool IsKakaoValid();
	
	[DllImport ("mobibridge")]
	public static extern void KakaoUnregist();
	
	[DllImport ("mobibridge")]
	public static extern void KakaoSendMsg(string userId, string msg, string executeURL );
	[DllImport ("mobibridge")]
	public static extern void KakaoLogout();
	
	
	public static void KakaoLogin( delegateAND  delegateFunction )
	{
		AndroidKakaoDelegate	= delegateFunction;
		KakaoLogin();

	}
	

	public static void KakaoMyInfo( delegateAND  delegateFunction )
	{
		AndroidKakaoDelegate	= delegateFunction;
		KakaoMyInfo();
	}
	
	public static void KakaoFriends( delegateAND  delegateFunction )
	{
		AndroidKakaoDelegate	= delegateFunction;
		KakaoFriends();
	}
	

	public static void KakaoUnregist( delegateAND  delegateFunction )
	{
		AndroidKakaoDelegate	= delegateFunction;
		KakaoUnregist();
	}
	public static void KakaoLogout( delegateAND  delegateFunction )
	{
		AndroidKakaoDelegate	= delegateFunction;
		KakaoLogout();
	}
	
	public static void KakaoSendMsg( string userId, string msg, string executeURL, delegateAND  delegateFunction )
	{
		AndroidKakaoDelegate	= delegateFunction;
		KakaoSendMsg(userId, msg, executeURL );
	}
	
	
		
	/// <summary>
	/// Calls whatever callback the last wrapper stored. The field starts null, so this must only
	/// run after one of the wrappers has been called.
	/// </summary>
	public void MessageFromKakaoClass (string message)
	{
		AndroidKakaoDelegate( message );
	}
}
