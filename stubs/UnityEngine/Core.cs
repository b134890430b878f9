// Stand-in for Unity's Time, Input, Debug, Resources, TextAsset, attributes and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static float dt, fixedDt = 0.02f;
		internal static bool inFixed;
		public static float deltaTime { get { return inFixed ? fixedDt : dt; } }
		public static float fixedDeltaTime { get { return fixedDt; } set { fixedDt = value; } }
		public static float time { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)Host.clock.Elapsed.TotalSeconds; } }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, Menu,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	// Keys come from the host's `key` command: down for one frame, up the frame after. There is no mouse, touch or axis.
	public static class Input
	{
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), queued = new HashSet<KeyCode>();
		internal static void NextFrame()
		{
			up.Clear(); up.UnionWith(down); down.Clear();
			down.UnionWith(queued); queued.Clear();
		}
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Gives the same result as GetKeyDown, because a key counts as down for one frame only. In
		/// Unity, GetKey stays true for every frame that the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
		public static bool isGyroAvailable { get { return false; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
		public byte[] bytes { get; internal set; } = new byte[0];
	}

	// Files shipped under Resources/ beside the program; anything else is a blank placeholder named after the path's last part.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textTypes = { ".txt", ".json", ".xml", ".bytes", ".csv", ".htm", ".html" };

		/// <summary>
		/// Unity's Resources.Load gives null for a path that has no asset. Every branch below
		/// instead builds a placeholder, so a null check after Load does not trip here.
		/// </summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.Name;
			if (loaded.TryGetValue(key, out Object o) && o) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && textTypes.Contains(Path.GetExtension(f).ToLowerInvariant())) : null;
			if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				byte[] b = File.ReadAllBytes(file);
				o = new TextAsset { name = name, bytes = b, text = System.Text.Encoding.UTF8.GetString(b) };
			}
			else if (systemTypeInstance == typeof(Object) && path.StartsWith("sound/", StringComparison.OrdinalIgnoreCase))
			{
				o = (Object)Activator.CreateInstance(typeof(AudioClip), true);
				o.name = name;
			}
			else if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
			{
				var go = new GameObject(name, true, true);
				if (Engine.Fact(path) is string fact) Engine.Carry(go, fact);
				Engine.Children(go, path);
				o = go;
			}
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				// loaded as a T: the prefab has one
				var go = new GameObject(name, true, true);
				if (Engine.Fact(path) is string fact) Engine.Carry(go, fact);
				o = go.GetComponent(systemTypeInstance) ?? Engine.Add(go, systemTypeInstance);
			}
			else
			{
				o = (Object)Activator.CreateInstance(systemTypeInstance, true);
				o.name = name;
			}
			return loaded[key] = o;
		}
		public static void UnloadUnusedAssets() { }
	}

	public static partial class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name)
		{
			if (!Engine.scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded."); return; }
			Engine.levelToLoad = name;
		}
	}
}
