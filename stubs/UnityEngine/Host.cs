// Stand-in for the device running the engine: frames in real time and typed commands in place of the screen and touch.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public interface IHostText { string HostText { get; } }
	public interface IHostPress { void HostPress(); }
	public interface IHostType { void HostType(string text); }
	public interface IHostStick { void HostStick(float x, float y); void HostTap(); }

	public static class Host
	{
		internal static readonly Stopwatch clock = Stopwatch.StartNew();

		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

		// Runs frames (about 60 a second) and the commands of the script file args[0], or of standard input, until `quit` or the end of input.
		public static void Run(string[] args)
		{
			var queue = new ConcurrentQueue<string>();
			TextReader reader = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			new Thread(() =>
			{
				string line;
				while ((line = reader.ReadLine()) != null) queue.Enqueue(line);
				queue.Enqueue("quit");
			}) { IsBackground = true }.Start();
			double last = clock.Elapsed.TotalSeconds, waitUntil = 0;
			while (true)
			{
				double now = clock.Elapsed.TotalSeconds;
				Time.dt = (float)Math.Min(now - last, 0.333) * Time.timeScale;
				last = now;
				Time.time += Time.dt;
				Time.frameCount++;
				Input.NextFrame();
				while (now >= waitUntil && queue.TryDequeue(out string line))
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					Console.WriteLine("> " + line);
					string[] w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
					if (w[0] == "quit") { Console.Out.Flush(); Environment.Exit(0); }
					if (w[0] == "wait") { waitUntil = now + float.Parse(w.ElementAtOrDefault(1) ?? "0", CultureInfo.InvariantCulture); break; }
					try { Command(w); }
					catch (Exception e) { Engine.LogException(e); }
					break;
				}
				Engine.Frame();
				double rest = 1.0 / 60 - (clock.Elapsed.TotalSeconds - now);
				if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
		}

		static void Command(string[] w)
		{
			string cmd = w[0], path = w.ElementAtOrDefault(1), rest = w.ElementAtOrDefault(2) ?? "";
			if (cmd == "press" || cmd == "tap") path = string.Join(" ", w.Skip(1));	// the rest of the line: a name may hold spaces
			if (cmd == "show")
			{
				foreach (GameObject go in Engine.Scene())
					if (go.activeInHierarchy)
						foreach (IHostText t in go.components.OfType<IHostText>())
						{
							string s = t.HostText;
							if (!string.IsNullOrEmpty(s)) Console.WriteLine(PathOf(go) + ": " + s.Replace("\r", "").Replace("\n", "\\n"));
						}
				return;
			}
			if (cmd == "key")
			{
				if (Enum.TryParse(path, true, out KeyCode k)) Input.queued.Add(k); else Console.WriteLine("unknown key: " + path);
				return;
			}
			if (path == null || !new[] { "press", "call", "type", "stick", "tap" }.Contains(cmd)) { Console.WriteLine("unknown command: " + string.Join(" ", w)); return; }
			GameObject target = Engine.Scene().LastOrDefault(g => g.activeInHierarchy && PathOf(g) == path);
			if (target == null) { Console.WriteLine("not found: " + path); return; }
			switch (cmd)
			{
				case "press": With<IHostPress>(target, path, c => c.HostPress()); break;
				case "type": With<IHostType>(target, path, c => c.HostType(rest)); break;
				case "tap": With<IHostStick>(target, path, c => c.HostTap()); break;
				case "stick":
					string[] xy = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					With<IHostStick>(target, path, c => c.HostStick(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
					break;
				case "call": Call(target, path, rest); break;
			}
		}

		// The path from the root; of children with the same name, all but the last get "#i" (their index among them).
		static string PathOf(GameObject go)
		{
			Transform p = go.transform.parentT;
			if (p == null) return go.name;
			var same = p.children.Where(t => t.gameObject.name == go.name).ToList();
			return PathOf(p.gameObject) + "/" + go.name + (same.Last() == go.transform ? "" : "#" + same.IndexOf(go.transform));
		}

		static void With<T>(GameObject go, string path, Action<T> act)
		{
			T c = go.components.OfType<T>().FirstOrDefault();
			if (c == null) Console.WriteLine("not found: " + typeof(T).Name + " at " + path); else act(c);
		}

		// `call PATH METHOD [ARG]`: what a prefab's wired button does.
		static void Call(GameObject go, string path, string rest)
		{
			string[] w = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) { Console.WriteLine("call: no method"); return; }
			bool hasArg = w.Length > 1;
			foreach (Component c in go.components)
			{
				var m = Engine.Method(c.GetType(), w[0], hasArg);
				if (m == null || m.GetParameters().Length != (hasArg ? 1 : 0)) continue;
				object[] a = hasArg ? new[] { Convert.ChangeType(w[1], m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
				try
				{
					object r = m.Invoke(c, a);
					if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
				}
				catch (Exception e) { Engine.LogException(e); }
				return;
			}
			Console.WriteLine("not found: method " + w[0] + " at " + path);
		}
	}
}
