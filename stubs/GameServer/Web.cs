// Stand-in for the game's web server: service config, promotion, resource zip, event pages (HTTP GET).
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

static class Web
{
	public const int PatchVersion = 1;

	// A blank 1x1 grey baseline JPEG: one DC-only block, one-symbol Huffman tables.
	static readonly byte[] jpeg = MakeJpeg();
	static readonly byte[] zip = MakeZip();

	static byte[] MakeJpeg()
	{
		var b = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0, 0x43, 0 };
		b.AddRange(Enumerable.Repeat((byte)1, 64));
		b.AddRange(new byte[] { 0xFF, 0xC0, 0, 11, 8, 0, 1, 0, 1, 1, 1, 0x11, 0 });
		foreach (byte cls in new byte[] { 0x00, 0x10 })
		{
			b.AddRange(new byte[] { 0xFF, 0xC4, 0, 20, cls, 1 });
			b.AddRange(new byte[15]);
			b.Add(0);
		}
		b.AddRange(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0, 0x3F, 0xFF, 0xD9 });
		return b.ToArray();
	}

	// Entries "E_Weapon/<name>.jpg" and "E_Costume/<texture>.jpg", under the data folder.
	static byte[] MakeZip()
	{
		var m = new MemoryStream();
		using (var z = new ZipArchive(m, ZipArchiveMode.Create, true))
		{
			var names = Catalogue.Weapons.Select(w => "E_Weapon/" + w.Split(' ')[2])
				.Concat(Catalogue.Textures.Values.Select(t => "E_Costume/" + t));
			foreach (string n in names)
				using (Stream s = z.CreateEntry(n + ".jpg").Open()) s.Write(jpeg);
		}
		return m.ToArray();
	}

	// service_config.txt under the service type "AN" (SPServiceConfig); GAME_CONFIG_<FIELD> overrides a field.
	static string Config(string host)
	{
		var c = new JsonObject
		{
			["MARKET_URL"] = $"http://{host}/market", ["PLAY_TIME"] = 300, ["WIFI"] = new JsonArray(350, 250, 140, 70, 500),
			["SHOWAD"] = false, ["ADKEY"] = "", ["DEVUSER"] = new JsonArray(), ["NOTI_SERVER"] = "",
			["APP_VERSION"] = 105, ["PATCH_VERSION"] = PatchVersion, ["CUSTOM_DOWN"] = true,
			["RES_URL"] = $"http://{host}/res/resource_{PatchVersion}.zip", ["NOTI_SHOP"] = "", ["NOTI_GAME"] = "",
			["NOTI_COMENT"] = false, ["TIPS"] = new JsonArray("TXT_TIP_GAME_00", "TXT_TIP_GAME_01"),
			["AD_VAL"] = new JsonArray("0", "2"), ["FACEBOOK_MAX"] = 50,
		};
		foreach (System.Collections.DictionaryEntry e in Environment.GetEnvironmentVariables())
		{
			string k = (string)e.Key, v = (string)e.Value;
			if (!k.StartsWith("GAME_CONFIG_")) continue;
			JsonNode n;
			try { n = JsonNode.Parse(v); } catch (JsonException) { n = JsonValue.Create(v); }
			c[k[12..]] = n;
		}
		return new JsonObject { ["AN"] = c }.ToJsonString();
	}

	public static async Task Serve(Socket s)
	{
		using var ns = new NetworkStream(s);
		var req = new StringBuilder();
		var buf = new byte[4096];
		while (!req.ToString().Contains("\r\n\r\n"))
		{
			int n = await ns.ReadAsync(buf);
			if (n == 0) return;
			req.Append(Encoding.ASCII.GetString(buf, 0, n));
		}
		string[] lines = req.ToString().Split("\r\n");
		string[] first = lines[0].Split(' ');
		string host = lines.Where(l => l.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)).Select(l => l[5..].Trim())
			.FirstOrDefault() ?? $"{Program.Host}:{Program.WebPort}";
		string path = first.Length > 1 ? first[1].Split('?')[0] : "";
		(int code, string type, byte[] body) r = first[0] != "GET" ? (405, "text/plain", Encoding.UTF8.GetBytes("GET only")) : path switch
		{
			"/config/service_config.txt" => (200, "text/plain", Encoding.UTF8.GetBytes(Config(host))),
			// GAME_PROMOTION: the promotion text it serves instead ("" an empty body, "error" a failed request)
			"/config/service_promotion.txt" => Environment.GetEnvironmentVariable("GAME_PROMOTION") switch
			{
				"error" => (500, "text/plain", Encoding.UTF8.GetBytes("promotion unavailable")),
				string p => (200, "text/plain", Encoding.UTF8.GetBytes(p)),
				null => (200, "text/plain", Encoding.UTF8.GetBytes("{\"AN\":{\"BP\":false}}")),
			},
			"/evt/th_event.php" => (200, "text/plain", Encoding.UTF8.GetBytes("No event is running now. Check back soon!")),
			"/evt/20120605.php" => (200, "text/plain", Encoding.UTF8.GetBytes("Thank you for rating the game.")),
			_ when path == $"/res/resource_{PatchVersion}.zip" => (200, "application/zip", zip),
			_ => (404, "text/plain", Encoding.UTF8.GetBytes("not found")),
		};
		Program.Log($"web GET {path} {r.code} {r.body.Length}");
		string head = $"HTTP/1.1 {r.code} {(r.code == 200 ? "OK" : "Error")}\r\nContent-Type: {r.type}\r\nContent-Length: {r.body.Length}\r\nConnection: close\r\n\r\n";
		await ns.WriteAsync(Encoding.ASCII.GetBytes(head));
		await ns.WriteAsync(r.body);
	}
}
