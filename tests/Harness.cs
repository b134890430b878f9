// Runs the server stand-in and the program (the start) with scripts of typed commands, as a user would.
using System.Diagnostics;
using System.Net.Sockets;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class Server : IDisposable
{
	/// The address that the server stand-in and the clients use (TEST_SERVER lets runs side by side differ).
	public static readonly string Address = Environment.GetEnvironmentVariable("TEST_SERVER") ?? "127.0.0.1";

	readonly Process process;
	readonly System.Text.StringBuilder log = new();

	/// What the server stand-in printed so far.
	public string Log { get { lock (log) return log.ToString(); } }

	public Server() : this(new Dictionary<string, string>()) { }

	/// env: settings of the server stand-in, e.g. GAME_CONFIG_PLAY_TIME.
	public Server(Dictionary<string, string> env)
	{
		env["GAME_SERVER"] = Address;
		process = Start("GameServer.dll", env);
		process.OutputDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
		process.ErrorDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		var end = DateTime.Now.AddSeconds(30);
		while (!Accepts(35000) || !Accepts(20046) || !Accepts(8080))
		{
			if (DateTime.Now > end || process.HasExited) throw new Exception("the server stand-in did not start");
			Thread.Sleep(100);
		}
	}

	static bool Accepts(int port)
	{
		try { using var c = new TcpClient(Address, port); return true; }
		catch (SocketException) { return false; }
	}

	public void Dispose()
	{
		if (!process.HasExited) process.Kill(true);
		process.WaitForExit();
	}

	internal static Process Start(string dll, Dictionary<string, string> env)
	{
		var info = new ProcessStartInfo("dotnet", dll)
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		foreach (var kv in env) info.Environment[kv.Key] = kv.Value;
		var p = Process.Start(info);
		p.StandardInput.AutoFlush = true;
		return p;
	}
}

public static class Client
{
	/// From the start to the lobby of the first channel, signed in through the Facebook stand-in.
	public const string ToLobby = @"wait 3
		call Menu_Title btn_Kakao
		wait 1
		call Menu_Title btn_Press
		wait 2
		press lobby_channel(Clone)/script/list/0
		wait 2
		";
	/// The same, with the first entry's tutorial offer declined; clients run together go on from there together.
	public const string Lobby = ToLobby + "press popup(Clone)/script/no\nwait 1\nsync\n";

	/// Runs one client per script at the same time and returns what each printed.
	/// Each client has its own device id and data folder; a folder given again keeps its PlayerPrefs.
	/// A line `sync` in the scripts holds each client there until all have reached it (e.g. all in the lobby).
	public static string[] Run(params (string udid, string script)[] clients) => Run(null, clients);

	/// env: more settings of the clients (e.g. DOTNET_STARTUP_HOOKS).
	public static string[] Run(Dictionary<string, string> env, params (string udid, string script)[] clients) => Run(env, _ => { }, 0, clients);

	/// before(i): called before client i starts. apart: after a `sync`, client i goes on i x apart seconds after the first.
	static string[] Run(Dictionary<string, string> env, Action<int> before, double apart, (string udid, string script)[] clients)
	{
		var barrier = new Barrier(clients.Length);
		var runs = clients.Select((c, i) =>
		{
			before(i);
			var dir = Folder(c.udid);
			Directory.CreateDirectory(dir);
			var e = new Dictionary<string, string>
			{
				["GAME_UDID"] = c.udid, ["GAME_DATA"] = dir, ["GAME_SERVER"] = Server.Address,
			};
			if (env != null) foreach (var kv in env) e[kv.Key] = kv.Value;
			var p = Server.Start("Game.dll", e);
			var output = new System.Text.StringBuilder();
			int done = 0;	// the commands that the client has begun
			p.OutputDataReceived += (_, d) => { lock (output) { output.AppendLine(d.Data); if (d.Data?.StartsWith("> ") == true) done++; } };
			p.ErrorDataReceived += (_, d) => { lock (output) output.AppendLine(d.Data); };
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			var lines = (c.script.Replace("\t", "") + "\nquit\n").Split('\n').Select(l => l.Trim()).ToList();
			int first = lines.IndexOf("sync"), fed = 0;
			if (first < 0) first = lines.Count;
			// the lines before the first `sync` go in at once, so that the script's first waits start with the program
			foreach (string line in lines.Take(first))
			{
				p.StandardInput.WriteLine(line);
				if (line.Length > 0 && !line.StartsWith("#")) fed++;
			}
			var feed = Task.Run(() =>
			{
				foreach (string line in lines.Skip(first))
				{
					bool sync = line == "sync";
					// `wait 0` begins once the wait before it is over
					p.StandardInput.WriteLine(sync ? "wait 0" : line);
					if (line.Length > 0 && !line.StartsWith("#")) fed++;
					if (!sync) continue;
					for (var end = DateTime.Now.AddSeconds(120); !p.HasExited && DateTime.Now < end && Volatile.Read(ref done) < fed;) Thread.Sleep(10);
					barrier.SignalAndWait(TimeSpan.FromSeconds(120));
					Thread.Sleep(TimeSpan.FromSeconds(i * apart));
				}
			});
			return (p, output, feed);
		}).ToList();
		return runs.Select(r =>
		{
			if (!r.p.WaitForExit(300_000)) r.p.Kill(true);
			r.p.WaitForExit();
			lock (r.output) return r.output.ToString();
		}).ToArray();
	}

	public static string Run(string udid, string script, Dictionary<string, string> env = null) => Run(env, (udid, script))[0];

	/// Fresh clients at the same time, each started once the one before has its account (so they are Guest1001, 1002...);
	/// from the lobby they go on 4.4 s apart, as far apart as their starts bring them, so that their scripts' waits line up.
	public static string[] InTurn(Server server, Dictionary<string, string> env, params (string udid, string script)[] clients)
	{
		foreach (var c in clients) Reset(c.udid);
		return Run(env, i =>
		{
			for (var end = DateTime.Now.AddSeconds(60); server.Log.Split("-> 1 (").Length <= i && DateTime.Now < end;) Thread.Sleep(100);
		}, 4.4, clients);
	}

	/// What the n-th `show` (from 1) printed, up to the next command.
	public static string Show(string output, int n)
	{
		string[] parts = output.Split("> show\n");
		int end = parts[n].IndexOf("\n> ");
		return end < 0 ? parts[n] : parts[n].Substring(0, end + 1);
	}

	/// What the last `show` printed, and all after it.
	public static string Last(string output) => output.Substring(output.LastIndexOf("> show"));

	static string Folder(string udid) =>
		Path.Combine(Path.GetTempPath(), "game-test-" + Environment.ProcessId, udid);

	/// Forgets a device's data folder (a first start).
	public static void Reset(string udid)
	{
		var dir = Folder(udid);
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
	}
}
