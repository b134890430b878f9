// Stands in for Unity's platform services: Application (non-scene part), PlayerPrefs, Screen, SystemInfo, WWW, iPhoneKeyboard, AndroidJavaClass/Object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum SystemLanguage { English, French, German, Spanish }

	public static partial class Application
	{
		// GAME_DATA 가 있으면 그 폴더, 없으면 임시 폴더 아래
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		public static SystemLanguage systemLanguage =>
			System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
			{
				"fr" => SystemLanguage.French,
				"de" => SystemLanguage.German,
				"es" => SystemLanguage.Spanish,
				_ => SystemLanguage.English,
			};
		/// <summary>
		/// These three only write a log line: no browser opens, the process keeps running and no
		/// screenshot file is written, unlike Unity's Application.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
		public static void Quit() => Debug.Log("[Application] Quit");
		public static void CaptureScreenshot(string path) => Debug.Log("[Application] CaptureScreenshot " + path);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		// 한 줄에 "형식 \t 키 \t 값" (키와 값은 escape)
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] f = line.Split('\t');
						if (f.Length != 3) continue;
						string k = Uri.UnescapeDataString(f[1]), v = Uri.UnescapeDataString(f[2]);
						var inv = System.Globalization.CultureInfo.InvariantCulture;
						prefs[k] = f[0] == "i" ? int.Parse(v, inv) : f[0] == "f" ? float.Parse(v, inv) : v;
					}
				return prefs;
			}
		}
		/// <summary>
		/// Every setter rewrites the whole file at once, where Unity keeps changes in memory until
		/// Save is called or the player quits.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		static T Get<T>(string key, T def) => Prefs.TryGetValue(key, out object v) && v is T t ? t : def;

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int def = 0) => Get(key, def);
		public static float GetFloat(string key, float def = 0) => Get(key, def);
		public static string GetString(string key, string def = "") => Get(key, def);
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void Save()
		{
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			File.WriteAllLines(FilePath, Prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, inv))));
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1280 by 720 that only changes when code assigns it, where Unity reports the real
		/// window or display size.
		/// </summary>
		public static int width = 1280, height = 720;
		public static int sleepTimeout;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { string id = Environment.GetEnvironmentVariable("GAME_UDID"); return string.IsNullOrEmpty(id) ? "device-" + Environment.MachineName : id; }
		}
		public static string deviceModel => "Stand-in device";
		public static string graphicsDeviceVendor => "Stand-in";
	}

	// HTTP GET 을 비동기로 받는다. 코루틴은 isDone 을 본다.
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		byte[] data = new byte[0];
		string err;
		volatile bool done;
		volatile float prog;

		public WWW(string url) { _ = Fetch(url); }

		async Task Fetch(string url)
		{
			try
			{
				using var resp = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
				long len = resp.Content.Headers.ContentLength ?? 0;
				using var s = await resp.Content.ReadAsStreamAsync();
				var ms = new MemoryStream();
				byte[] buf = new byte[16384];
				int n;
				while ((n = await s.ReadAsync(buf)) > 0)
				{
					ms.Write(buf, 0, n);
					if (len > 0) prog = Math.Min(0.99f, (float)ms.Length / len);
				}
				data = ms.ToArray();
				if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
			prog = 1;
			done = true;
		}

		public bool isDone => done;
		public float progress => prog;
		public string error => done ? err : null;
		public byte[] bytes => done ? data : new byte[0];
		public string text => done ? Encoding.UTF8.GetString(data) : "";
		public Texture2D texture { get { var t = new Texture2D(1, 1); t.LoadImage(bytes); return t; } }
		public void Dispose() { }
	}

	public enum iPhoneKeyboardType { Default }

	public class iPhoneKeyboard
	{
		public string text;
		public bool done;
		public bool active;
		/// <summary>
		/// No keyboard appears and done is never set by this stub, so text only changes when
		/// calling code writes it.
		/// </summary>
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType type) => new iPhoneKeyboard { text = text, active = true };
	}

	// 기기 쪽 호출: 기록만 하고 기본값으로 답한다
	public class AndroidJavaObject
	{
		protected readonly string name;
		internal AndroidJavaObject(string name) { this.name = name; }

		protected T Answer<T>(string what, string member, object[] args)
		{
			Debug.Log("[Android] " + what + " " + name + "." + member + "(" + string.Join(", ", args) + ")");
			// GCM 등록: 기기는 등록 id 를 UnitySendMessage 로 SolvilorGCM 에 돌려준다
			if (name == "kr.co.solvilor.gcm.GCMBridge" && member == "Regist")
				PluginEvents.Post(() => GameObject.Find("SolvilorGCM")?.SendMessage("CBgcmRegist", "gcm-" + SystemInfo.deviceUniqueIdentifier + "-" + args[1], SendMessageOptions.DontRequireReceiver));
			object o = typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject(member) : typeof(T) == typeof(string) ? "" : default(T);
			return (T)o;
		}
		public void Call(string method, params object[] args) => Answer<object>("Call", method, args);
		public T Call<T>(string method, params object[] args) => Answer<T>("Call", method, args);
		public void CallStatic(string method, params object[] args) => Answer<object>("CallStatic", method, args);
		public T GetStatic<T>(string field) => Answer<T>("GetStatic", field, new object[0]);
		public override string ToString() => name;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
