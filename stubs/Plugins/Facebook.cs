// Stand-in for Prime31's Facebook plugin (FacebookAndroid, Facebook, FacebookManager): a local sign-in, a test identity per device (friends: GAME_FRIENDS), no network.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class FacebookAndroid
{
	static bool session;

	public static void init(bool unused) { }

	public static bool isSessionValid() { return session; }

	public static string getAccessToken() { return session ? "local." + FacebookManager.UserId() : string.Empty; }

	// The login always succeeds: the session opens on a later frame.
	public static void loginWithReadPermissions(string[] permissions)
	{
		PluginEvents.Post(() => { session = true; FacebookManager.sessionOpenedEvent?.Invoke(); });
	}

	public static void logout()
	{
		session = false;
		PluginEvents.Post(() => FacebookManager.logoutEvent?.Invoke());
	}

	// The player sends the dialog: it completes with the URL that names the request and its recipient.
	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		Debug.Log("Facebook dialog " + dialogType + ": " + RMiniJSON.Json.Serialize(parameters));
		string to = parameters.TryGetValue("to", out string t) ? "&to%5B0%5D=" + t : "";
		PluginEvents.Post(() => FacebookManager.dialogCompletedWithUrlEvent?.Invoke("fbconnect://success?request=" + DateTime.Now.Ticks + to));
	}
}

// Fields, not events, so that the plugin can raise them; callers use += and -=. The login never fails here.
public static class FacebookManager
{
	public static Action sessionOpenedEvent;
	public static Action<string> loginFailedEvent;
	public static Action logoutEvent;
	public static Action<string> dialogCompletedWithUrlEvent;

	// The test identity: a number made from the device id (the social id is a long).
	internal static string UserId(string device = null)
	{
		ulong h = 14695981039346656037;
		foreach (char c in device ?? SystemInfo.deviceUniqueIdentifier) h = (h ^ c) * 1099511628211;
		return (100000000000000 + h % 900000000000000).ToString();
	}
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	public bool debugRequests;

	// Answers "me..." with the test user, whose friends are the test users of the devices GAME_FRIENDS names; any other path with an error.
	public void graphRequest(string path, Action<string, object> completionHandler)
	{
		// GAME_GRAPH_ERROR: the error that the profile request answers (the device offline)
		string error = Environment.GetEnvironmentVariable("GAME_GRAPH_ERROR");
		if (!path.StartsWith("me") || error != null) {
			PluginEvents.Post(() => completionHandler(error ?? "unsupported graph path: " + path, null));
			return;
		}
		string id = FacebookManager.UserId();
		var friends = new ArrayList();
		foreach (string d in (Environment.GetEnvironmentVariable("GAME_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			if (d != SystemInfo.deviceUniqueIdentifier)
			{
				string f = FacebookManager.UserId(d);
				friends.Add(new JsonObject { { "name", "Tester " + f.Substring(f.Length - 4) }, { "picture", new JsonObject { { "data", new JsonObject { { "url", string.Empty } } } } }, { "id", f } });
			}
		Hashtable url = new Hashtable { { "url", string.Empty } };
		Hashtable me = new Hashtable {
			{ "id", id }, { "name", "Tester " + id.Substring(id.Length - 4) }, { "locale", "en_US" },
			{ "picture", new Hashtable { { "data", url } } },
			{ "friends", new Hashtable { { "data", friends } } } };
		if (debugRequests) Debug.Log("graphRequest " + path);
		PluginEvents.Post(() => completionHandler(null, me));
	}
}

// A JSON object of the graph answer: its keys come in the order sent.
class JsonObject : Hashtable
{
	readonly ArrayList keys = new ArrayList();
	public override void Add(object key, object value) { base.Add(key, value); keys.Add(key); }
	public override IDictionaryEnumerator GetEnumerator()
	{
		var o = new System.Collections.Specialized.OrderedDictionary();
		foreach (object k in keys) o.Add(k, this[k]);
		return o.GetEnumerator();
	}
}
