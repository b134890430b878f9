/*
 * Drives a Facebook login-and-profile flow on Android and records each step as a bit in the static
 * mask HANDL_SET, where each HANDL_ constant is a bit index. fbook_init or fbook_login clears the
 * mask and registers fbook_cbLogin. On success, fbook_cbLogin calls fbook_postMe, which sends one
 * graph request for the user and their friends. completionHandler then hands the reply to
 * ResultFaceBook.userInfo, and fbook_cbMe marks the step done. The parsed data lands in the static
 * lists me and friends, so callers poll IS_LOGIN2MYINFO or IS_MYINFO instead of waiting on a
 * callback, and fbook_cbLogout fires the one-shot cbNext delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookController : MonoBehaviour {

	/// <summary>
	/// Modes of facebook
	/// </summary>
	public const int HANDL_NONE = 0;
	public const int HANDL_REQ_ME = 1;
	public const int HANDL_REQ_FRIENDS = 2;
	public const int HANDL_REQ_MYINFO = 3;
	public const int HANDL_REQ_LOGIN2INFO = 4;
	public const int HANDL_REQ_LOGIN = 5;
	public const int HANDL_REQ_LOGOUT = 6;
	public const int HANDL_REQ_DIALOGCOMPLETED= 7;
	public const int HANDL_REQ_DIALOGCOMPLETEDWIDTHURL = 8;
	
	public const int HANDL_RES_ME = 10;
	public const int HANDL_RES_FRIENDS = 11;
	public const int HANDL_RES_LOGIN = 12;
	public const int HANDL_RES_MYINFO = 13;
	public const int HANDL_RES_LOGOUT = 14;
	public const int HANDL_RES_DIALOGCOMPLETED= 15;
	public const int HANDL_RES_DIALOGCOMPLETEDWIDTHURL = 16;
	public const int HANDL_RES_ERROR = 17;
	
	public const int HANDL_REQ_INIT = 18;
	public const int HANDL_RES_INIT = 19;

	/// <summary>
	/// Mask of request/response states: bit n is set once SET_BIT(n) has run for a HANDL_ constant
	/// with value n. Every constant is below 32, so each fits in this int.
	/// </summary>
	public static int HANDL_SET = 0;
	
	public static int count = 0;
	
	public static bool debug = false;
	
	/// <summary>
	/// Filled by ResultFaceBook while it parses the graph reply. friends gets one Hashtable per
	/// friend with id, name and picture url, and me gets the user's id, name, locale and url.
	/// fbook_postMe replaces both with empty lists before each request.
	/// </summary>
	public static ArrayList friends;
	public static ArrayList me;
	public static ArrayList random_friends;
	
	/// <summary>
	/// One-shot callback set by fbooK_postEvent. fbook_cbLogout passes it the logout message and
	/// then clears it, so it must be set again before every logout.
	/// </summary>
	public static fbookListenerDelegate cbNext;
	
	private static bool _isSession;
	
	/// <summary>
	/// Asks the plugin for the current session state, caches it in IsSession and returns the cached
	/// copy.
	/// </summary>
	public static bool isSessionValid() {
		IsSession = FacebookAndroid.isSessionValid();
		return _isSession;
	}
	
	public static void fbooK_postEvent(fbookListenerDelegate _cb) {
		cbNext = _cb;
	}
	
	/// <summary>
	/// Static fields keep their values across component instances, so the shared state is cleared
	/// here when the component starts.
	/// </summary>
	void Start() {
    	HANDL_SET = 0;
		count = 0;
		debug = false;
	}
	
	private static FacebookController _instance = null;
	
	/// <summary>
	/// Finds a FacebookController already in the scene, or creates a GameObject carrying one. The
	/// listener callbacks below are bound through this instance.
	/// </summary>
	public static FacebookController instance {
	    get {
        	if (_instance == null) {
	            _instance = FindObjectOfType(typeof(FacebookController)) as FacebookController;
 	            if (_instance == null)  {
                	_instance = new GameObject("FacebookController", typeof(FacebookController)).GetComponent<FacebookController>();
 	            }
        	}
        return _instance;
	    }
	}
	
	/// <summary>
	/// SET_BIT with 0 zeroes the whole mask before the init request is marked, so earlier login or
	/// profile results are forgotten. Exceptions from the plugin are only logged.
	/// </summary>
	public void fbook_init(string APP_ID) {
		count = 0;
		SET_BIT(HANDL_NONE);
		try 
		{
			SET_BIT(HANDL_REQ_INIT);
			FacebookListener.setCBFbook(instance.fbook_cbLogin);
			FacebookAndroid.init(true);
		}
		catch(System.Exception e)
		{
			Debug.Log("------- e" + e.Message);
		}
	}
	
	/// <summary>
	/// Resets the mask and marks a login request. Without a valid session it registers
	/// fbook_cbLogin and asks for read permissions. With one it calls fbook_cbLogin(null) directly,
	/// so both paths go on to the profile request.
	/// </summary>
	public void fbook_login() {
		count = 0;
		SET_BIT(HANDL_NONE);
		SET_BIT(HANDL_REQ_LOGIN);
		if(!isSessionValid()) 
		{
			FacebookListener.setCBFbook(instance.fbook_cbLogin);
			string[] permissions = new string[] {"user_games_activity"};
			FacebookAndroid.loginWithReadPermissions(permissions);
		}
		else
		{
			instance.fbook_cbLogin(null);
		}
	}
	
	public void fbook_postMe() 
	{
		count = 0;
		// Runs only after fbook_cbLogin has set RES_LOGIN; otherwise it just sets the error bit.
		if(TEST_BIT(HANDL_RES_LOGIN)) 
		{
			SET_BIT(HANDL_REQ_MYINFO);
			
			FacebookController.friends = null;
			FacebookController.friends = new ArrayList();
			
			FacebookController.me = null;
			FacebookController.me = new ArrayList();
			
			// Friends limit is 300 unless the server config gives a non-zero FACEBOOK_MAX; for
			// example, FACEBOOK_MAX = 50 yields friends.limit(50) in the query.
			long lMax = 300;
			if (Constant.SERVERCONFIG != null) {
				if (Constant.SERVERCONFIG.FACEBOOK_MAX != 0) {
					lMax = Constant.SERVERCONFIG.FACEBOOK_MAX;
				}
			}
			string strMe = string.Format ("me?fields=id,name,picture,locale,friends.limit({0}).fields(id,picture,name)", lMax);
			if (FacebookController.debug) Debug.Log ("facebook_postMe()" + strMe);
			Facebook.instance.graphRequest (strMe, completionHandler);
		}
		else
		{
			SET_BIT(HANDL_RES_ERROR);
		}
	}
	
	/// <summary>
	/// Graph reply handler. An error sets the error bit and is passed to fbook_cbMe. Otherwise
	/// userInfo parses result, which must be a Hashtable, into me and friends; the debug block
	/// dumps them, and fbook_cbMe(null) records success.
	/// </summary>
	private void completionHandler(string error, object result) 
	{
		if (debug) Debug.Log("handeler : result ="+result);
		
		if (error != null) 
		{
			SET_BIT(FacebookController.HANDL_RES_ERROR);
			Debug.LogError(error);
			// Hides the loading bar shown at login.
			fbook_cbMe(error);
		} 
		else
		{
			ResultFaceBook.userInfo(result);
			if (debug)
			{
				if (friends != null && friends.Count > 0) 
				{
					foreach(object item in friends) 
					{
						if (item is Hashtable) 
						{
							UnityEngine.Debug.Log("f------------------------------------------ s");
							foreach (DictionaryEntry entry in (Hashtable)item) 
							{
								UnityEngine.Debug.Log("++++:" + entry.Key + "," + entry.Value);
							}
							UnityEngine.Debug.Log("f------------------------------------------ e");
						}
					}
				}

				if (me != null && me.Count > 0) 
				{
					foreach(object item in me) 
					{
						if (item is Hashtable) 
						{
							UnityEngine.Debug.Log("m------------------------------------------ s");
							foreach (DictionaryEntry entry in (Hashtable)item) 
							{
								UnityEngine.Debug.Log("++++:" + entry.Key + "," + entry.Value);
							}
							UnityEngine.Debug.Log("m------------------------------------------ e");
						}
					}
				}
			}
			
			// With null this marks the profile as received and hides the loading bar.
			fbook_cbMe(null);
		}
	}
	
	/// <summary>
	/// Acts only with a valid session. postFunction runs right after the logout request is sent,
	/// not when fbook_cbLogout runs; code that must wait for the listener uses cbNext.
	/// </summary>
	public void fbook_logout(fbookListenerDelegate postFunction) {
		count = 0;
		if(FacebookAndroid.isSessionValid()) 
		{
			SET_BIT(HANDL_REQ_LOGOUT);
			FacebookListener.setCBFbook(fbook_cbLogout);
			FacebookAndroid.logout();
			postFunction(null);
		}
	}
		
	// You can ask the user to become friends (monkey millions).
	public void fbook_toFriends(string message) 
	{
		count = 0;
		
		// Only a message is passed, so the dialog lets the user choose recipients; fbook_toSend
		// adds a "to" uid instead.
		Dictionary<string, string> dialogParams = new Dictionary<string, string>();
		dialogParams.Add("message", message);
		FacebookAndroid.showDialog  ("apprequests", dialogParams);
	}
	
	// You can ask the user to use the game (monkey millions).
	public void fbook_toSend(string message ,string uid)
	{
		count = 0;
		Dictionary<string, string> dialogParams = new Dictionary<string, string>();
		dialogParams.Add("message", message);
		dialogParams.Add("to", uid);
		 
		FacebookAndroid.showDialog  ("apprequests", dialogParams);
	}
	
	private void fbook_cbLogin(string message) {
		
		// Sets RES_INIT on every call, so init and login share this handler.
		isSessionValid();
		SET_BIT(HANDL_RES_INIT);

		if(message != null) {
			SET_BIT(HANDL_RES_ERROR);
			if (debug) Debug.Log("facebook_cbLogin -  fail"+message);
			MessageError.view(true, message);
		} 
		else 
		{
			// The loading bar shown here is hidden by fbook_cbMe. RES_LOGIN must be set before
			// fbook_postMe runs, because fbook_postMe checks it. The listener callback is cleared
			// first so a later listener event does not repeat the flow.
			LoadingBar.view(true);
			SET_BIT(HANDL_RES_LOGIN);
			UNSET_BIT(HANDL_REQ_LOGIN);
			
			FacebookListener.setCBFbook(null);
			fbook_postMe();
			if (debug) Debug.Log("facebook_cbLogin - postMe");

		}
	}
	
	/// <summary>
	/// Ends the profile request. Null sets RES_MYINFO and clears REQ_MYINFO, while a message sets
	/// the error bit. The loading bar is hidden in both cases.
	/// </summary>
	private void fbook_cbMe(string message) {
		if (debug) UnityEngine.Debug.Log("facebook_cbMe - entry" + message);
		if(message != null) 
		{
			SET_BIT(HANDL_RES_ERROR);
		} 
		else 
		{
			SET_BIT(HANDL_RES_MYINFO);
			UNSET_BIT(HANDL_REQ_MYINFO);
		}

		LoadingBar.view(false);
	}

	///
	/// fbook_cbLogout
	///
	private void fbook_cbLogout(string message) 
	{
		// Clearing both login bits makes fbook_postMe refuse to run until the next successful
		// login.
		UNSET_BIT(HANDL_REQ_LOGIN);
		UNSET_BIT(HANDL_RES_LOGIN);
		SET_BIT(HANDL_RES_LOGOUT);
		UNSET_BIT(HANDL_REQ_LOGOUT);
		if (FacebookController.cbNext != null)
		{
			FacebookController.cbNext(message);
			FacebookController.cbNext = null;
		}
		
		if (debug) Debug.Log("facebook_cbLogout - ");
	}
	
	///
	/// HANDLE
	///
	
	public static bool TEST_BIT(int mode)               { return  (((HANDL_SET >> mode) & 0x01) == 1); }
	/// <summary>
	/// Mode 0 (HANDL_NONE) clears the whole mask instead of setting bit 0. Example: after a good
	/// login the mask holds bits 19 and 12, which is 0x81000, and fbook_postMe adds bit 3 to make
	/// 0x81008.
	/// </summary>
	public static void SET_BIT(int mode)                { if (mode == 0) {HANDL_SET = mode;}
		else { HANDL_SET |= (0x01 << (mode & 0x1f)); }
	}
	public static void UNSET_BIT(int mode)              { HANDL_SET &= ~(0x01 << (mode & 0x1f)); }
	
	/// <summary>
	/// The error bit is one shared flag, so IS_ERROR only tells that an error happened while the
	/// given step's bit was also set.
	/// </summary>
	public static bool IS_ERROR(int mode) 				{ if (TEST_BIT(mode) && TEST_BIT(HANDL_RES_ERROR)) { return true;}else{return false;} }
	public static bool IS_LOGIN2MYINFO() 				{ if (TEST_BIT(HANDL_RES_MYINFO) && TEST_BIT(HANDL_RES_LOGIN)) { return true;}else{return false;} }

	/// <summary>
	/// Also requires that parsing put at least one entry into me.
	/// </summary>
	public static bool IS_MYINFO() 						{ if (me != null  && me.Count > 0 && TEST_BIT(HANDL_RES_MYINFO)) { return true;} else{return false;} }
	
	public static bool IsSession {
		get {
			return _isSession;
		}
		set {
			_isSession = value;
		}
	}

	
	///
	/// LOG
	///
	
	public static void fbook_onDebug(bool isDebug) {
		// Turns on plugin request logging, ResultFaceBook's dumps and this class's logs together.
		Facebook.instance.debugRequests = isDebug;
		ResultFaceBook.USE_RESULT_DEBUG = isDebug;
		debug = isDebug;
	}
	
	public void fbook_log() {

		if(FacebookController.debug) {
		}
	}

	public void fbook_next(int mode) 
	{
	}
	
	public void fbook_AutoTest(int mode, int to) 
	{
	}

}
