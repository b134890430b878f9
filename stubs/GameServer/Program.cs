// Stand-in for the game's servers (game server, chat server, web server): start, setting, logging, framing.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Channels;

namespace GameServer;

static class Program
{
	public static string Host = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1";
	public static int WebPort = Env("GAME_WEB_PORT", 8080);
	public static int Version = Env("GAME_VERSION", 105);
	public const int LoginPort = 35000, ChatPort = 20046;
	static readonly BlockingCollection<string> logs = new(20000);

	static int Env(string name, int def) => int.TryParse(Environment.GetEnvironmentVariable(name), out int v) ? v : def;

	public static void Log(string line) => logs.TryAdd(line);

	static void Main()
	{
		new Thread(() => { foreach (string l in logs.GetConsumingEnumerable()) Console.WriteLine(l); }) { IsBackground = true }.Start();
		using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { Log("SIGTERM"); Quit(); });
		var ip = IPAddress.TryParse(Host, out IPAddress a) ? a : Dns.GetHostAddresses(Host)[0];
		var game = new Game();
		Listen(ip, LoginPort, s => game.Serve(s, null));
		foreach (Chan ch in game.Channels) Listen(ip, ch.Port, s => game.Serve(s, ch));
		var chat = new Chat();
		Listen(ip, ChatPort, chat.Serve);
		Listen(ip, WebPort, Web.Serve);
		Log($"server up on {Host}: login {LoginPort}, channels {string.Join(",", game.Channels.Select(c => c.Port))}, chat {ChatPort}, web {WebPort}");
		while (Console.In.ReadLine() != null) { }
		Log("stdin closed");
		Quit();
	}

	static void Quit()
	{
		logs.CompleteAdding();
		Thread.Sleep(100);
		Environment.Exit(0);
	}

	static void Listen(IPAddress ip, int port, Func<Socket, Task> serve)
	{
		var l = new TcpListener(ip, port);
		l.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				Socket s = await l.AcceptSocketAsync();
				s.NoDelay = true;
				_ = Task.Run(async () =>
				{
					try { await serve(s); }
					catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
					catch (Exception e) { Log($"{port} error: {e}"); }
					finally { s.Dispose(); }
				});
			}
		});
	}
}

/// Bytes written to one socket in order, from a queue, so a slow reader never blocks the server.
class Outbox
{
	readonly Channel<byte[]> queue = Channel.CreateUnbounded<byte[]>();
	public readonly Socket Sock;

	public Outbox(Socket s)
	{
		Sock = s;
		Task.Run(async () =>
		{
			try { await foreach (byte[] b in queue.Reader.ReadAllAsync()) await s.SendAsync(b, SocketFlags.None); }
			catch (Exception) { }
		});
	}

	public void Put(byte[] b) => queue.Writer.TryWrite(b);
	public void Close() { queue.Writer.TryComplete(); try { Sock.Shutdown(SocketShutdown.Both); } catch (Exception) { } }
}

/// The packet library the client uses (stubs/MProtect), called the way the client's MPNetwork does.
static class MProtect
{
	[DllImport("MProtect")] static extern int MP_NetworkEncrypt(byte[] plain, uint size, out IntPtr wire, out uint wireSize);
	[DllImport("MProtect")] static extern int MP_NetworkDecrypt(byte[] wire, out IntPtr plain, out uint plainSize);
	[DllImport("MProtect")] static extern int MP_NetworkGetRecvLength(byte[] header);
	[DllImport("MProtect")] static extern void MP_NetworkReleaseBuffer(IntPtr p);

	static byte[] Take(IntPtr p, uint n)
	{
		var b = new byte[n];
		Marshal.Copy(p, b, 0, (int)n);
		MP_NetworkReleaseBuffer(p);
		return b;
	}

	/// Wire bytes for one packet: frame FF FF | i16 length | i16 type | payload.
	public static byte[] Encrypt(int type, byte[] payload)
	{
		var f = new byte[6 + payload.Length];
		f[0] = f[1] = 0xFF;
		BitConverter.TryWriteBytes(f.AsSpan(2), (short)f.Length);
		BitConverter.TryWriteBytes(f.AsSpan(4), (short)type);
		payload.CopyTo(f, 6);
		if (MP_NetworkEncrypt(f, (uint)f.Length, out IntPtr w, out uint n) != 0) throw new IOException("encrypt");
		return Take(w, n);
	}

	/// Reads one packet; null at the end of the stream. Returns (type, payload).
	public static async Task<(int, byte[])?> Read(Stream s)
	{
		var h = new byte[4];
		if (await s.ReadAtLeastAsync(h, 4, false) < 4) return null;
		int n = MP_NetworkGetRecvLength(h);
		if (n < 6 || n > 20476) throw new IOException("bad frame header");
		var w = new byte[4 + n];
		h.CopyTo(w, 0);
		await s.ReadExactlyAsync(w, 4, n);
		if (MP_NetworkDecrypt(w, out IntPtr p, out uint size) != 0) throw new IOException("bad frame");
		byte[] f = Take(p, size);
		int len = BitConverter.ToUInt16(f, 2);
		return (BitConverter.ToUInt16(f, 4), f[6..len]);
	}
}
