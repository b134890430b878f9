/*
 * Holds the game's global settings: build constants, gameplay code values, server addresses,
 * shared mutable static state, and helpers for text lookup, prices, ping buckets and banner ads.
 * Static field initializers run in textual order, so Servers is assigned before IP_SERVER and the
 * web addresses read from it. Ads go through loadAd, whose callback cbLoadAd hides the banner and
 * sets isLoadedAd, and then showAd, which filters by SERVERCONFIG.AD_VAL and the caller's location
 * and records visibility in bshowAd. Prices are found by taking a category digit from the price
 * code and searching that category's component list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Constant : Data
{
	public const string SERVICE_SK = "SK";
	public const string SERVICE_KT = "KT";
	public const string SERVICE_LG = "LG";
	public const string SERVICE_GOOGLE_KR = "KG";
	public const string SERVICE_GOOGLE_TH = "KA";
	public const string SERVICE_GOOGLE_US = "AN";
	public const string SERVICE_SAMSUNG = "SS";
	
	public const string SERVICE_APPLE = "AP";
	public const string SERVICE_APPLE_KR = "AK";
	public const string SERVICE_APPLE_US = "AT";

	public const int	PLAFORM_WINDOW = 1;
	public const int	PLAFORM_IPHONE = 2;

	public static int	FACEBOOK_INFO = 0;
	
	public static bool	USE_FACEBOOK = true;
	/// <summary>
	/// Static rather than const, so it can be changed at run time; is_Kakao reads it on every call.
	/// </summary>
	public static LoginType LOGIN_TYPE = LoginType.FACBOOK;
	
	public static int   FBOOK_FRIENDS_MAX = 10;
	/// <summary>
	/// Starts equal to FBOOK_FRIENDS_MAX (10) but, being static, can later be changed on its own.
	/// </summary>
	public static int   FBOOK_FRIENDS = FBOOK_FRIENDS_MAX;
    public const string FBOOK_APPID_REAL = "YOUR_FACEBOOK_APP_ID";
    public const string FBOOK_APPID_DEMO = "YOUR_FACEBOOK_DEMO_APP_ID";
	
	public const int 	PLAFORM = PLAFORM_IPHONE;

	public const bool		IS_NOCASHAPP = false;
	
	public const string		SERVICE = SERVICE_GOOGLE_US;

	public const bool		IS_DOWNLOAD = true;
	
	public const string		VER = "1.1.5";
	public const int		NET_VERSION = 105;
	public const int		APP_VERSION = 105;
	public const bool		TEST_INAPP = false;
	
	public static string 	GCM_CODE = string.Empty;
	public static string	ADKEY = "YOUR_AD_KEY";
	
	/// <summary>
	/// Picked at compile time from the two app ID constants above.
	/// </summary>
	public const string		FACEBOOK_APPID = FBOOK_APPID_REAL;
	
	public static int		PLAYCOUNT = 0;

	public static bool 		EXPAND_DOWNLOAD = false;

	public const bool		USE_MINCHECK = false;
	public const int 		COIN_VALUE = 1;
	
	public const string 	GCM_PN = "YOUR_GCM_SENDER_ID";
	
	public const int DEV_MODE_NORMAL = 0;
	public const int DEV_MODE_DEVELOPE = 1;
	public const bool GCM_DEBUG = false;
	public const int DEV_DEBUG = 0;
	/// <summary>
	/// Compared against DEV_MODE_NORMAL and DEV_MODE_DEVELOPE; starts in normal mode.
	/// </summary>
	public static int		DEV_MODE = DEV_MODE_NORMAL;

	/// <summary>
	/// Index used by Grade.getName into its name array and by Costume.Name, where 1 selects the
	/// second-language name.
	/// </summary>
	public static int	LANGUAGE = 0;
	public static string LOCALE = "us_US";
	public static string EMAIL = "support@game.example";

	public static string[]	Thi_Real = {"203.0.113.10"
									  ,"http://global.sforce2.example"
									  ,"TR"
										};
	
	public static string[]	Thi_Alpa = null;
	public static string[]	Thi_Dev = null;
	public static string[]	Kor_Real = null;

	/// <summary>
	/// Must be assigned before IP_SERVER and the WWW_ fields below, since their initializers index
	/// this array when the class is first initialized; pointing it at one of the null arrays above
	/// would make those initializers throw.
	/// </summary>
	public static string[] 	Servers = Thi_Real;
	
	public static string[]	iap_code = {"0"
									   ,"1"
									   ,"2"
									   ,"3"
									   ,"4"
									   ,"5"
									   };
	
	/// <summary>
	/// Takes the first entry of Servers; the WWW_ addresses below build on the second.
	/// </summary>
	public static string	IP_SERVER = Servers[0];
	public static string	WWW_UPDATE_APP = string.Empty;
	
	/// <summary>
	/// Ping thresholds read by getWIFIlatency: index 4 is the upper cutoff checked first, and
	/// indexes 3 down to 0 are then scanned.
	/// </summary>
	public static long[]	WIFI = { 350L, 250L, 140L, 70L, 500L };
	
	public const int WEAPON_GRENADE = 10029;
	
	public static int		DAILY_NOTI = 0;
	
	public const int 		KILL_BULLET 	= 0;
	public const int 		KILL_HEADSHOT 	= 1;
	public const int 		KILL_GRENADE 	= 2;
	public const int 		KILL_SUICIDE 	= 3;
	public const int 		KILL_TEAM	 	= 4;

	public const int 		HIT_NORMAL 	= 1;
	public const int 		HIT_GRENADE = 2;
	public const int 		HIT_HEADSHOT = 3;

	public const int 		DEPTH_READY	 	= 0;
	public const int 		DEPTH_PLAY	 	= 1;
	public const int 		DEPTH_RESULT	= 2;
	public const int 		DEPTH_DIE	 	= 3;
	public const int 		DEPTH_RESPAWN	= 4;

	public const int 		MOTION_NORMAL 		= 0;
	public const int 		MOTION_SHOT_GRENADE = 4;

	public const int 		TEAM_FREE = 0;
	public const int 		TEAM_RED  = 1;
	public const int 		TEAM_BLUE = 2;

	public const int 		POPUP_OK 		= 1;
	public const int 		POPUP_OK_CANCLE = 2;
	
	public const int 		POPUP_SELECT_NONE 		= 0;
	public const int 		POPUP_SELECT_OK 		= 1;
	public const int 		POPUP_SELECT_CANCEL 	= 2;

	public const int 		ITEM_NORMAL 	= 0;
	public const int 		ITEM_NEW 		= 1;
	public const int 		ITEM_HOT 		= 2;
	public const int 		ITEM_SALE 		= 3;
		
	public const int 		TYPE_RIFLE 		= 0;
	public const int 		TYPE_MACHINE 	= 1;
	public const int 		TYPE_SNIPER 	= 2;
	public const int 		TYPE_PISTOL 	= 3;
	public const int 		TYPE_SHOTGUN 	= 4;
	public const int 		TYPE_KNIFE 		= 5;
	public const int 		TYPE_GRENADE 	= 6;
	
	public const int 		SLOT_PRIMARY 	= 0;
	public const int 		SLOT_SECONDARY 	= 1;
	public const int 		SLOT_THIRD 		= 2;
	public const int 		SLOT_FOURTH 	= 3;
	public const int 		SLOT_CASH 		= 11;
	
	public const int 		C_TYPE_0 		= 0;
	public const int 		C_TYPE_1 		= 1;
	public const int 		C_TYPE_2 		= 2;
	public const int 		C_TYPE_3 		= 3;
	public const int 		C_TYPE_4 		= 4;
	public const int 		C_TYPE_5 		= 5;
	public const int 		C_TYPE_6 		= 6;
	public const int 		C_TYPE_7 		= 7;
	public const int 		C_TYPE_8 		= 8;
	public const int 		C_TYPE_9 		= 9;
	public const int 		C_TYPE_10		= 10;
	public const int 		C_TYPE_CASH 	= 11;
	
	public const int 		CASH 			= 99;
	
	public const int 		SS_PRIMARY_BULLET_UP 	= 0;
	public const int 		SS_SECONDARY_BULLET_UP 	= 1;
	public const int 		SS_POINT_UP 			= 2;
	public const int 		SS_GRENADE_B_UP 		= 3;
	public const int 		SS_GRENADE_POWER_UP 	= 4;
	public const int 		SS_HP_UP				= 5;
	public const int 		SS_KNIFE_POWER_UP 		= 6;
	public const int 		SS_FAST_RESPAWN 		= 7;
	public const int 		SS_AVOID_TEAMKILL 		= 8;

	// 방 만들기 (ST_ROOM.TYPE_*, MODE_*, MAP_*)
	public const int ROOM_TP_SINGLE = ST_ROOM.TYPE_SINGLE;
	public const int ROOM_TP_TEAM = ST_ROOM.TYPE_TEAM;
	public const int ROOM_TP_CLAN = ST_ROOM.TYPE_CLAN;
	public const int ROOM_TP_PRACTICE = ST_ROOM.TYPE_PRACTICE;
	public const int ROOM_MOD_NORMAL = ST_ROOM.MODE_NORMAL;
	public const int ROOM_MOD_SNIPER = ST_ROOM.MODE_SNIPER;
	public const int ROOM_MOD_SHOTGUN = ST_ROOM.MODE_SHOTGUN;
	public const int ROOM_MOD_PISTOL = ST_ROOM.MODE_PISTOL;
	public const int ROOM_MOD_KNIFE = ST_ROOM.MODE_KNIFE;
	public const int ROOM_MOD_GRENADE = ST_ROOM.MODE_GRENADE;
	public const int ROOM_MAP_F2 = ST_ROOM.MAP_FACTORY2;
	public const int ROOM_MAP_N2 = ST_ROOM.MAP_NERVEGAS2;
	public const int ROOM_MAP_S2 = ST_ROOM.MAP_SHANGHAI2;
	public const int ROOM_MAP_CS3 = ST_ROOM.MAP_SILO2;
	public const int ROOM_MAP_CS2 = ST_ROOM.MAP_TRAIN;
	public const int ROOM_MAP_TC1 = ST_ROOM.MAP_TUNNEL;
	public const int ROOM_MAP_TC2 = ST_ROOM.MAP_FORTRESS;
	public const int ROOM_MAP_IT = ST_ROOM.MAP_DATAROOM;
	public const int ROOM_MAP_BW = ST_ROOM.MAP_BUNKER;
	public const int ROOM_MAP_BA = ST_ROOM.MAP_PARK;
	public const int ROOM_MAP_H = ST_ROOM.MAP_HARBOR;
	public const int ROOM_MAP_F = ST_ROOM.MAP_FACTORY;
	public const int ROOM_MAP_N = ST_ROOM.MAP_NERVEGAS;
	public const int ROOM_MAP_S = ST_ROOM.MAP_SHANGHAI;
	public const int ROOM_MAP_CS = ST_ROOM.MAP_SILO;
	public const int SC_OPEN_MAP_LIST_RANDOM = ST_ROOM.MAP_RANDOM;
	public const int WEAPON_SNIPER = 2;	// type_weapon

	public class eLOGIN_TYPE {
		public const LoginType eLT_KAKAO = LoginType.KAKAO;
	}

	public const float 		ABILITY_SPEED 			= 0.1f;
	public const float 		ABILITY_DEFENSE 		= 3f;
	public const float 		ABILITY_HEADSHOT 		= 3f;

	public const float 		SPEED_UP 				= 1f;
	public const float 		SPEED_DOWN 				= 0.3f;
	public const float 		SPEED_RUN 				= 3f;

	public const int 		VIEW_DEFAULT 			= 60;
	public const int 		VIEW_SNIPER 			= 5;
	public const int 		VIEW_SNIPER_HALF		= 30;

	public static int	SC_CODENAME = 0;
	public static int	SC_INIT = 0;
	public static int	SC_ITEM = 0;
	public static int	SC_CLAN_CREAT = 0;
	public static int	SC_CLAN_USERADD = 0;
	public static int	SC_CLAN_MARK_CHANGE = 0;
	public static int	SC_CLAN_RENAME = 0;
	public static int	SC_KAKAO_REWORD_SP = 0;
	public static string SC_KAKAO_MSG = string.Empty;
	
	/// <summary>
	/// Concatenated once during static initialization, so reassigning Servers later does not change
	/// these addresses.
	/// </summary>
	public static string WWW_VERSION =		Servers[1] + "/config/service_config.txt";
	public static string WWW_PROMOTION =	Servers[1] + "/config/service_promotion.txt";
	 
	public static string WWW_FRIEND_DENY =	"http://api.example/kakao/denylist.php?gid=sforce_global&uid=";
	public static string WWW_FRIEND_RECOM =	"http://api.example/kakao/recommend.php?gid=sforce_global&uid=";
	public static string WWW_EVENT =		Servers[1] + "/evt/20120605.php";
	public static string WWW_EVENT_TH =		Servers[1] + "/evt/th_event.php?VENDER=TH&ID=";

	public static int		TIME_PLAY = 300;
	public static float		TIME_RESPAWN = 5f;

	public static bool	SHOWAD = false;
	
	public const string FILE_SAVE = "OPTION";
	public const int	LEN_CODENAME = 10;
	public const int	LEN_CHAT	 = 30;

	public static bool[] CHK = new bool[4];
	
	public static string SUPPORT = string.Empty;
	
	public static bool CARRRIER_IS_TH = false;
	public static ArrayList Config_ad;
	/// <summary>
	/// loadAd and showAd read ADKEY and AD_VAL from this object directly, so it must be assigned
	/// before either is called.
	/// </summary>
	public static SPServiceConfig SERVERCONFIG;
	public static int[] SC_NEW_MAP_LIST;
	public static int[] SC_OPEN_MAP_LIST;
    
    public static void setConfig(string serviceType)
    {
        SPConfig spConfig;

        // A new SPConfig is made on each call and does the parsing; it is not kept afterwards.
        spConfig = new SPConfig();

        spConfig.setConfig((Resources.Load("Text/config") as TextAsset).text, serviceType);
    }
	
	public static bool is_Gyro()
	{
		return Input.isGyroAvailable;
	}
	
	public static Vector3 get_Gyro()
	{
		// All three gyroscope axes are negated.
		return -Sensor.gyroscope;
	}
	
	private static string UDID = string.Empty;
	public static string get_UDID()
	{
		// The device ID is read only on the first call and cached; later calls return the cached
		// value but still log it.
		if (UDID == string.Empty) {
			UDID = SystemInfo.deviceUniqueIdentifier;
		}
		Debug.Log("UDID = " + UDID);
		return UDID;
	}
	
	private static string KAKAO_ID = string.Empty;
	
	public static string get_KakaoID()
	{
		return KAKAO_ID;
	}
	
	public static void set_KakaoID(string id)
	{
		KAKAO_ID = id;
	}
	
	public static bool is_Kakao()
	{
		if (LOGIN_TYPE == LoginType.KAKAO)
			return true;
		
		return false;
	}
	
	public static ST_PRICE get_DataPrice(int price_code)
	{
		// Integer division keeps the leading category digit: 512345 / 100000 = 5 selects
		// price_cash_weapon; categories 1, 2, 5, 7 and 9 map to the five price objects.
		int c_price_code = price_code/100000;
		
		ST_PRICE[] st_price = null;
		
		switch(c_price_code)
		{
		case 1:
			st_price = UserData.instance.price_sp_weapon.GetComponents<ST_PRICE>();
			break;
		case 2:
			st_price = UserData.instance.price_sp_equip.GetComponents<ST_PRICE>();
			break;
		case 5:
			st_price = UserData.instance.price_cash_weapon.GetComponents<ST_PRICE>();
			break;
		case 7:
			st_price = UserData.instance.price_cash_etc.GetComponents<ST_PRICE>();
			break;
		case 9:
			st_price = UserData.instance.price_cash_item.GetComponents<ST_PRICE>();
			break;
		}
		
		// Linear search over every ST_PRICE component on the chosen object; the first whose id
		// equals the full code is returned, otherwise null.
		foreach(ST_PRICE price in st_price)
		{
			if(price_code == price.id)
			{
				return price;
			}
		}
		
		return null;
	}
	
	// Get translated string from Language Class
	public static string TXT(string key, string debug, LanguageCode code)
	{
		// Passes the explicit language code on to Language.getStr; the overloads without a code
		// call getStr with the key alone.
		return Language.getStr(key, code);
	}
	
	// Get translated string from Language Class
	public static string TXT(string key, LanguageCode code)
	{
		return Language.getStr(key, code);
	}
	
	public static string TXT(string key, string debug)
	{
		// Forwards to the key-only overload, so the result matches TXT(key).
		return TXT(key);
	}
	
	// Get translated string from Language Class
	public static string TXT(string key)
	{
		return Language.getStr(key);
	}
	
	// -------------------------------------------------------------------------
	// GetFontAutoSize
	// -------------------------------------------------------------------------
	public static float GetFontAutoSize(SpriteText text, string str, int max)
	{
		// Each pass re-measures str at the current size and shrinks by one until the width is at
		// most max; for example, with max 100, a width of 130 at size 12 and 95 at size 11 ends at
		// size 11, which is then returned.
		while (true) {
			float w = text.GetWidth(str);
			if (w > max) {
				text.SetCharacterSize(text.characterSize - 1);
				continue;
			}
			break;
		}
		text.Text = str;
		
		return text.characterSize;
	}
	
	public static string getAssetsFile2String(string fname)
	{
		return AndroidLib.getAssetData(fname);
	}
	
	
	public static System.Object getAry2Hsh(System.Object ary, Dictionary<string, string> _key)
	{
		Debug.Log("getAry2Hsh:"+ary.GetType());
		// Each element must be a Hashtable or the cast throws. A table matches when one of its
		// entries has a key found among _key's keys and a value found among _key's values, checked
		// separately rather than as a pair; the first matching table is returned, otherwise null.
		foreach (Hashtable hs in (ArrayList)ary) { 
		    foreach(System.Collections.DictionaryEntry eh in hs) {
				Debug.Log("====="+eh.Key+","+eh.Value);
				if (_key.ContainsKey((string)eh.Key) && _key.ContainsValue((string)eh.Value)) {
					return hs;
				}
			}
		}
		return null;
	}
	
	public static System.Object getPids(System.Object al)
	{
		Debug.Log("getAry2Hsh:"+al.GetType());

		Dictionary<int, string> _pids = new Dictionary<int, string>();
			
		ArrayList ary = (ArrayList)al;
		// Reads the list as alternating id and name: ["3","a","7","b"] gives {3:"a", 7:"b"}. The
		// count must be even, each id must parse as an int, and a repeated id makes Dictionary.Add
		// throw.
		for(int i=0;i<ary.Count;i+=2) {
			_pids.Add(int.Parse(ary[i].ToString()), (string)ary[i+1]);
		}
		return _pids;
	}
	
	public static string defaultDataFilePath()
	{
		return Application.persistentDataPath;
	}
	
	public static int getWIFIlatency(int ping)
	{
		// A ping of WIFI[4] (500) or more returns 3 at once.
		if (WIFI[4] <= ping) return 3;
		
		int i = 4;
		// The post-decrement makes the loop test indexes 3, 2, 1 and 0 in that order and return
		// the first whose threshold exceeds the ping: 100 gives 2 (140 > 100), 200 gives 1 (250 >
		// 200), 300 gives 0 (350 > 300); 400 passes every index and falls to the final return of
		// 3.
		while(i-- > 0) {
			if (WIFI[i] > ping) return i;
		}
		
		return 3;
	}
	
	public static void showFlurryAds() {
		FlurryAds.Instance.requestInterstitalAd("YOUR_FLURRY_API_KEY", "Takeover", string.Empty, null);
	}
	
	public static void removeFlurryAds() {
		FlurryAds.Instance.removetInterstitalAd("Takeover", true);
	}
	
	public static void startTracker()
	{
		
	}
	
	public static void stopTracker()
	{
	
	}
	
	public static void loadAd()
	{
		// Skips when ads are off or once cbLoadAd has set isLoadedAd.
		if(SHOWAD && !isLoadedAd)
		{
			AdBannerObserver.load(SERVERCONFIG.ADKEY, string.Empty, 30, 85, new AdMobDelegate(cbLoadAd));
		}
	}
	
	public static void cbLoadAd(string msg)
	{
		// Hides the banner as soon as it loads, so it stays hidden until showAd(true) passes its
		// checks.
		showAd(false);
		
		isLoadedAd = true;
		
		Debug.Log("#W- cbLoadAD:"+msg);
	}
	
	/// <summary>
	/// Tracks whether the banner is shown, so a repeated showAd(true) does nothing until a hide
	/// resets it.
	/// </summary>
	static bool	bshowAd = false;
	
	static bool isLoadedAd = false;
		
	public static void showAd(bool bShow, int location = 0)
	{
		if(SHOWAD && SERVERCONFIG.ADKEY != null)
		{
			// While Main reports active, only location 4 gets through; any other location neither
			// shows nor hides the banner.
			if(Main.isActive() && location != 4)
			{
				return;	
			}
			
			if(bShow && !bshowAd)
			{
				// AD_VAL holds strings; the second entry must parse as an int for the switch
				// below.
				string value = (string)Constant.SERVERCONFIG.AD_VAL[0];
				string location_mode = (string)Constant.SERVERCONFIG.AD_VAL[1];
				
				// A value of "0" with at least one cash item clears SHOWAD, so every later loadAd
				// and showAd call does nothing.
				if(value == "0" && UserData.instance.my_data.get_CashItemNum() > 0)
				{
					SHOWAD = false;
					AdBannerObserver.SetVisibleAdmobView(AdViewPosition.TopHidden);
					return;
				}
				
				// Location filter by mode: 0 blocks location 1, 1 blocks location 0, 2 lets every
				// location through, 3 lets only location 2 through, and any other mode falls
				// through to showing. For example, mode 3 with location 0 returns without showing.
				switch(int.Parse(location_mode))
				{
				case 0:
					{
						if(location == 1)
							return;
					}
					break;
				case 1:
					{
						if(location == 0)
							return;
					}
					break;
				case 2:
					{
						
					}
					break;
				case 3:
					{
						if(location != 2)
							return;
					}
					break;
				}
				
				AdBannerObserver.SetVisibleAdmobView(AdViewPosition.Top);
				
				bshowAd = true;
			}
			else if(!bShow)
			{
				// A hide request resets bshowAd and hides the banner whether or not it was
				// showing.
				bshowAd = false;
				AdBannerObserver.SetVisibleAdmobView(AdViewPosition.TopHidden);
			}
		}
	}
	
	public static void hideAd()
	{
	}
}
