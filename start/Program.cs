// The start: registers the three scenes, points the server addresses at the setting, loads Logo and runs the host.
using System;
using System.Reflection;
using UnityEngine;

class Program
{
	static void Main(string[] args)
	{
		string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1";
		string web = "http://" + server + ":" + (Environment.GetEnvironmentVariable("GAME_WEB_PORT") ?? "8080");
		// Each public static WWW_ string of Constant that begins with Servers[1] keeps the rest of
		// its text after the new web prefix.
		foreach (FieldInfo f in typeof(Constant).GetFields(BindingFlags.Public | BindingFlags.Static))
			if (f.Name.StartsWith("WWW_") && f.GetValue(null) is string url && url.StartsWith(Constant.Servers[1]))
				f.SetValue(null, web + url.Substring(Constant.Servers[1].Length));
		// Login, chat and the constant all share that one host.
		Constant.IP_SERVER = Net.IP_LOGIN = NetChat.IP_LOGIN = server;

		Host.RegisterScene("Logo", () => new GameObject("Menu_Logo").AddComponent<Menu_Logo>());
		Host.RegisterScene("Title", () => new GameObject("Menu_Title").AddComponent<Menu_Title>());
		Host.RegisterScene("Lobby", () =>
		{
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			new GameObject("Main").AddComponent<Main>();
			new GameObject("UI_Main").AddComponent<UI_Main>();
		});
		Application.LoadLevel("Logo");
		Host.Run(args);
	}
}
