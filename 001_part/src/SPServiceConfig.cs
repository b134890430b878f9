/*
 * Reads one service type's section out of a JSON config and overwrites the public fields with the
 * values found there. setConfig parses the whole text, picks the object under serviceType and
 * reads each field through get, which falls back to the field's current value. A root or section
 * that is missing or is not an object leaves every field as it was.
 */
using System.Collections.Generic;
using RMiniJSON;

/// <summary>
/// Service config (config/service_config.txt): JSON keyed by service type, each key a field below,
/// e.g. {"AN":{"MARKET_URL":"...","PLAY_TIME":300,"WIFI":[350,250,140,70,500],"SHOWAD":false,
/// "ADKEY":"...","DEVUSER":[],"NOTI_SERVER":"","APP_VERSION":105,"PATCH_VERSION":1,"RES_URL":"...",
/// "NOTI_SHOP":"","NOTI_GAME":"","NOTI_COMENT":false,"TIPS":[],"AD_VAL":["0","2"],"FACEBOOK_MAX":300}}.
/// Missing keys keep the defaults.
/// </summary>
public class SPServiceConfig {
	public string MARKET_URL;
	public string RES_URL;
	public string ADKEY;
	public string NOTI_SERVER;
	public string NOTI_SHOP;
	public string NOTI_GAME;
	public bool SHOWAD;
	public bool CUSTOM_DOWN;
	public bool NOTI_COMENT;
	public long PLAY_TIME = Constant.TIME_PLAY;
	public long APP_VERSION;
	public long PATCH_VERSION;
	public long FACEBOOK_MAX;
	public long[] WIFI = Constant.WIFI;
	public List<object> AD_VAL;
	public List<object> TIPS;
	public List<object> DEVUSER;

	Dictionary<string, object> data;

	public void setConfig(string json, string serviceType) {
		Dictionary<string, object> root = Json.Deserialize(json) as Dictionary<string, object>;
		if (root == null || !root.ContainsKey(serviceType)) return;
		data = root[serviceType] as Dictionary<string, object>;
		if (data == null) return;

		MARKET_URL = (string)get("MARKET_URL", MARKET_URL);
		RES_URL = (string)get("RES_URL", RES_URL);
		ADKEY = (string)get("ADKEY", ADKEY);
		NOTI_SERVER = (string)get("NOTI_SERVER", NOTI_SERVER);
		NOTI_SHOP = (string)get("NOTI_SHOP", NOTI_SHOP);
		NOTI_GAME = (string)get("NOTI_GAME", NOTI_GAME);
		// These are direct casts, so a value of another JSON type, such as a string for SHOWAD,
		// throws InvalidCastException.
		SHOWAD = (bool)get("SHOWAD", SHOWAD);
		CUSTOM_DOWN = (bool)get("CUSTOM_DOWN", CUSTOM_DOWN);
		NOTI_COMENT = (bool)get("NOTI_COMENT", NOTI_COMENT);
		// Convert.ToInt64 accepts any numeric JSON value: 300 or 300.0 both give 300.
		PLAY_TIME = System.Convert.ToInt64(get("PLAY_TIME", PLAY_TIME));
		APP_VERSION = System.Convert.ToInt64(get("APP_VERSION", APP_VERSION));
		PATCH_VERSION = System.Convert.ToInt64(get("PATCH_VERSION", PATCH_VERSION));
		FACEBOOK_MAX = System.Convert.ToInt64(get("FACEBOOK_MAX", FACEBOOK_MAX));
		AD_VAL = (List<object>)get("AD_VAL", AD_VAL);
		TIPS = (List<object>)get("TIPS", TIPS);
		DEVUSER = (List<object>)get("DEVUSER", DEVUSER);
		List<object> wifi = (List<object>)get("WIFI", null);
		if (wifi != null) {
			// The default array is replaced, not filled, so its length follows the JSON: [350,250]
			// gives two entries.
			WIFI = new long[wifi.Count];
			for (int i = 0; i < WIFI.Length; i++) WIFI[i] = System.Convert.ToInt64(wifi[i]);
		}
	}

	object get(string key, object def) {
		object v;
		// A JSON null counts as missing.
		if (data.TryGetValue(key, out v) && v != null) return v;
		return def;
	}
}
