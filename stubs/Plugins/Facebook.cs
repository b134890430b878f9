// Stand-in for Prime31's Facebook plugin (FacebookAndroid, Facebook, FacebookManager): a local sign-in with a fixed test identity, no network.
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

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		Debug.Log("Facebook dialog " + dialogType + ": " + RMiniJSON.Json.Serialize(parameters));
	}
}

// Fields, not events, so that the plugin can raise them; callers use += and -=. The login never fails here.
public static class FacebookManager
{
	public static Action sessionOpenedEvent;
	public static Action<string> loginFailedEvent;
	public static Action logoutEvent;

	// The test identity: a number made from the device id (the social id is a long).
	internal static string UserId()
	{
		ulong h = 14695981039346656037;
		foreach (char c in SystemInfo.deviceUniqueIdentifier) h = (h ^ c) * 1099511628211;
		return (100000000000000 + h % 900000000000000).ToString();
	}
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	public bool debugRequests;

	// Answers "me..." with the test user (no friends); any other path with an error.
	public void graphRequest(string path, Action<string, object> completionHandler)
	{
		if (!path.StartsWith("me")) {
			PluginEvents.Post(() => completionHandler("unsupported graph path: " + path, null));
			return;
		}
		string id = FacebookManager.UserId();
		Hashtable url = new Hashtable { { "url", string.Empty } };
		Hashtable me = new Hashtable {
			{ "id", id }, { "name", "Tester " + id.Substring(id.Length - 4) }, { "locale", "en_US" },
			{ "picture", new Hashtable { { "data", url } } },
			{ "friends", new Hashtable { { "data", new ArrayList() } } } };
		if (debugRequests) Debug.Log("graphRequest " + path);
		PluginEvents.Post(() => completionHandler(null, me));
	}
}
