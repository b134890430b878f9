// Stand-in for the game server: login and channel ports, accounts, rooms and their relay, shop, letters, friends, clans.
using System.Net.Sockets;
using System.Text;

namespace GameServer;

class Chan { public string Name; public int Port; public Room[] Rooms = new Room[51]; }
class Room { public int Id, Master, Join = 1, Hide; public byte Type, State, Map, Mode; public int[] U = new int[6]; public byte[] St = new byte[6]; public bool Played; }
class Letter { public int Id, To, Type, Data, Check; public string From, Text, Date; }
class Clan
{
	public int Id, Point, Win, Lose, Max = 10;
	public string Name, Intro = "", BoardNotice = "";
	public byte[] Mark = new byte[4];
	public List<int[]> M = new();			// {id, grade}; M[0] is the master (grade 1), 2 manager, 3 member
	public List<string[]> Board = new();	// {sender, date, text}, newest first
}
class Player
{
	public int Id, Score = Catalogue.StartScore, Sp = Catalogue.StartSp, Cash = Catalogue.StartCash, Win, Lose, Kill, Death, Clan, LevelPaid;
	public string Udid, Social = "", Name, Session, Push;
	public bool Tutorial;
	public int[] W = (int[])Catalogue.StartWeapons.Clone(), E = new int[16], Items = new int[9];
	public Dictionary<int, long> Inv = new();	// game id -> expiry (UTC seconds)
	public List<int> Friends = new();
	public HashSet<long> Recommended = new();
}
class Conn { public Outbox Out; public Chan Ch; public Player P, Login; public Room R; public int No; }

/// Payload writer: little-endian ints, fixed zero-padded UTF-8 fields.
class Pk
{
	readonly MemoryStream m = new();
	public Pk I(int v) { m.Write(BitConverter.GetBytes(v)); return this; }
	public Pk H(int v) { m.Write(BitConverter.GetBytes((short)v)); return this; }
	public Pk L(long v) { m.Write(BitConverter.GetBytes(v)); return this; }
	public Pk B(params byte[] v) { m.Write(v); return this; }
	public Pk T(string s) { m.Write(Encoding.UTF8.GetBytes(s)); return this; }
	public Pk S(string s, int n)
	{
		byte[] b = Encoding.UTF8.GetBytes(s ?? "");
		int len = Math.Min(b.Length, n);
		while (len > 0 && len < b.Length && (b[len] & 0xC0) == 0x80) len--;
		m.Write(b, 0, len);
		m.Write(new byte[n - len]);
		return this;
	}
	public byte[] A(int size = 0) { if (m.Length < size) m.SetLength(size); return m.ToArray(); }
}

class Game
{
	public readonly List<Chan> Channels = Catalogue.Channels.Select(c => new Chan { Name = c.name, Port = c.port }).ToList();
	readonly Dictionary<int, Player> players = new();
	readonly Dictionary<string, int> sessions = new();
	readonly Dictionary<int, Conn> online = new();
	readonly Dictionary<int, Clan> clans = new();
	readonly List<Letter> letters = new();
	readonly HashSet<string> bills = new();
	readonly Random rnd = new();
	int nextPlayer = 1001, nextClan = 1, nextLetter = 1, nextConn;

	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	static int I(byte[] d, int o) => o + 4 <= d.Length ? BitConverter.ToInt32(d, o) : 0;
	static string S(byte[] d, int o, int n)
	{
		if (o >= d.Length) return "";
		var s = d.AsSpan(o, Math.Min(n, d.Length - o));
		int z = s.IndexOf((byte)0);
		return Encoding.UTF8.GetString(z < 0 ? s : s[..z]);
	}
	static int SC(string key) => int.Parse(Catalogue.Prices[key]);

	public async Task Serve(Socket s, Chan ch)
	{
		var c = new Conn { Out = new Outbox(s), Ch = ch, No = Interlocked.Increment(ref nextConn) };
		int port = ch?.Port ?? Program.LoginPort;
		Program.Log($"{port} c{c.No} connected");
		try
		{
			using var ns = new NetworkStream(s);
			while (await MProtect.Read(ns) is (int type, byte[] d))
				lock (this)
				{
					Program.Log($"{port} c{c.No} u{c.P?.Id ?? c.Login?.Id} <- {type} ({d.Length})");
					try { Handle(c, type, d); }
					catch (Exception e) { Program.Log($"{port} c{c.No} bad packet {type}: {e.GetType().Name} {e.Message}"); }
				}
		}
		finally
		{
			lock (this) Drop(c);
			c.Out.Close();
			Program.Log($"{port} c{c.No} closed");
		}
	}

	void Send(Conn c, int type, byte[] d)
	{
		c.Out.Put(MProtect.Encrypt(type, d));
		Program.Log($"{c.Ch?.Port ?? Program.LoginPort} c{c.No} u{c.P?.Id ?? c.Login?.Id} -> {type} ({d.Length})");
	}
	void Send(Conn c, int type, Pk k) => Send(c, type, k.A());
	// PK_ERROR: i16 code (the failed request's type), message ("#n" = the client's NET_ERR_n text)
	void Error(Conn c, int code, string msg) => Send(c, 255, new Pk().H(code).T(msg));

	void Drop(Conn c)
	{
		if (c.P != null && online.GetValueOrDefault(c.P.Id) == c) online.Remove(c.P.Id);
		Leave(c);
	}

	Player ByName(string n) => players.Values.FirstOrDefault(x => x.Name == n);
	Clan ClanOf(Player p) => clans.GetValueOrDefault(p.Clan);
	Player Find(string udid, string social) => players.Values.FirstOrDefault(x => social != "" ? x.Social == social : x.Udid == udid);

	void Handle(Conn c, int type, byte[] d)
	{
		switch (type)
		{
			case 2: // PK_LOGIN: str[82] session, empty for an unknown device
			{
				Player p = Find(S(d, 1, 40), d[0] == 2 ? S(d, 41, 40) : "");
				if (p != null)
				{
					sessions.Remove(p.Session ?? "");
					p.Session = Guid.NewGuid().ToString("N");
					sessions[p.Session] = p.Id;
					c.Login = p;
				}
				Send(c, 2, new Pk().S(p?.Session, 82));
				break;
			}
			case 1: // PK_ACCOUNT: the device's account
			{
				string udid = S(d, 3, 40), social = S(d, 43, 40);
				Player p = Find(udid, d[0] == 2 ? social : "") ?? players.Values.FirstOrDefault(x => x.Udid == udid && x.Social == "");
				if (p == null)
				{
					p = new Player { Id = nextPlayer++, Udid = udid };
					p.Name = "Guest" + p.Id;
					players[p.Id] = p;
					Check(p);
				}
				if (social != "") p.Social = social;
				Send(c, 1, new Pk().B(1));
				break;
			}
			case 16: Send(c, 16, new Pk().I(Program.Version)); break;
			case 3:
			case 9: // channel list: str[40] name, str[20] ip, port, users, max
			{
				var k = new Pk();
				foreach (Chan ch in Channels)
					k.S(ch.Name, 40).S(Program.Host, 20).I(ch.Port).I(online.Values.Count(o => o.Ch == ch)).I(Catalogue.ChannelMax);
				Send(c, type, k);
				break;
			}
			case 4: Send(c, 4, new Pk().T(Catalogue.Notice)); break;
			case 5: if (c.Login != null) c.Login.Push = Encoding.ASCII.GetString(d); break;
			case 6: Send(c, 6, new Pk().B(1)); break;
			case 17: // PK_SESSION: i32 own id
			{
				if (c.Ch == null || !sessions.TryGetValue(S(d, 0, 82), out int id)) { Error(c, 17, "#26"); break; }
				if (online.Values.Count(o => o.Ch == c.Ch && o != c) >= Catalogue.ChannelMax) { Error(c, 17, "The channel is full."); break; }
				if (online.TryGetValue(id, out Conn old) && old != c) { Drop(old); old.Out.Close(); }
				Leave(c);
				c.P = players[id];
				online[id] = c;
				Send(c, 17, new Pk().I(id));
				// the operator's channel notice (GAME_NOTICE_CHANNEL), to whoever enters the channel
				string notice = Environment.GetEnvironmentVariable("GAME_NOTICE_CHANNEL");
				if (!string.IsNullOrEmpty(notice)) Send(c, 128, new Pk().T(notice));
				break;
			}
			case 238: case 22: case 100: break;
			default:
				if (c.P == null) Error(c, type, "#2");
				else Play(c, c.P, type, d);
				break;
		}
	}

	// Equipped items must be owned; what a player starts with is never lost.
	void Check(Player p)
	{
		p.Inv = p.Inv.Where(kv => kv.Value > Now).ToDictionary();
		foreach (int id in Catalogue.StartWeapons.Concat(Catalogue.StartCostumes))
			if (!p.Inv.ContainsKey(id)) p.Inv[id] = Now + 1000 * 86400L;
		for (int i = 0; i < 4; i++) if (!p.Inv.ContainsKey(p.W[i])) p.W[i] = Catalogue.StartWeapons[i];
		for (int i = 0; i < 16; i++) if (p.E[i] != 0 && !p.Inv.ContainsKey(p.E[i])) p.E[i] = 0;
		foreach (int id in Catalogue.StartCostumes)
			if (p.E[Catalogue.CostumeType(id)] == 0) p.E[Catalogue.CostumeType(id)] = id;
	}

	void Give(Player p, int id, long secs) => p.Inv[id] = Math.Min(int.MaxValue, Math.Max(p.Inv.GetValueOrDefault(id), Now) + secs);

	int Ranking(Player p) => 1 + players.Values.Count(x => x.Score > p.Score || (x.Score == p.Score && x.Id < p.Id));
	int ClanRanking(Clan cl) => 1 + clans.Values.Count(x => x.Point > cl.Point || (x.Point == cl.Point && x.Id < cl.Id));

	// PK_USERINFO, 200 bytes (ST_PLAYER.set_UserInfo)
	byte[] Info(int id)
	{
		var k = new Pk().I(id);
		if (!players.TryGetValue(id, out Player p)) return k.A(200);
		Check(p);
		Clan cl = ClanOf(p);
		k.S(p.Name, 20).I(p.Score).I(Ranking(p)).I(p.Sp).I(p.Cash).I(p.Win).I(p.Lose).I(p.Kill).I(p.Death)
			.I(cl?.Id ?? 0).B(cl?.Mark ?? new byte[4]).S(cl?.Name, 20);
		foreach (int v in p.W.Concat(p.E).Concat(p.Items)) k.I(v);
		return k.A(200);
	}

	// 60-byte rows of the friend and user lists: id, codename, clan mark, clan name, score, social id
	Pk Rows(IEnumerable<Player> list)
	{
		var ps = list.Take(100).ToList();
		var k = new Pk().I(ps.Count);
		foreach (Player x in ps)
		{
			Clan cl = ClanOf(x);
			k.I(x.Id).S(x.Name, 20).B(cl?.Mark ?? new byte[4]).S(cl?.Name, 20).I(x.Score).L(long.TryParse(x.Social, out long s) ? s : 0);
		}
		return k;
	}

	// PK_ROOMINFO_EX, 90 bytes (ST_ROOM.init_Data)
	byte[] RoomInfo(Chan ch, int id)
	{
		var k = new Pk().I(id);
		Room r = id >= 1 && id <= 50 ? ch.Rooms[id] : null;
		if (r == null) return k.A(90);
		k.B(r.Type, r.State, r.Map).I(r.Master);
		foreach (int u in r.U) k.I(u);
		return k.B(r.St).I(r.Join).B(r.Mode).S(Side(r, 0), 20).S(Side(r, 1), 20).I(r.Hide).A();
	}

	// clan of a team in a clan room: slot parity is the team
	string Side(Room r, int side) => r.Type != 3 ? "" : Enumerable.Range(0, 6)
		.Where(i => i % 2 == side && r.U[i] != 0).Select(i => ClanOf(players[r.U[i]])?.Name).FirstOrDefault(n => n != null) ?? "";

	bool Enter(Conn c, Room r)
	{
		int side = -1;
		if (r.Type == 2 || r.Type == 3)
		{
			side = Enumerable.Range(0, 6).Count(i => i % 2 == 0 && r.U[i] != 0) <= Enumerable.Range(0, 6).Count(i => i % 2 == 1 && r.U[i] != 0) ? 0 : 1;
			string mine = ClanOf(c.P)?.Name;
			if (r.Type == 3 && mine != null) for (int s = 0; s < 2; s++) if (Side(r, s) == mine) side = s;
		}
		int slot = Enumerable.Range(0, 6).Where(i => r.U[i] == 0).OrderBy(i => side < 0 || i % 2 == side ? 0 : 1).DefaultIfEmpty(-1).First();
		if (slot < 0) return false;
		r.U[slot] = c.P.Id;
		r.St[slot] = 0;
		c.R = r;
		return true;
	}

	void Leave(Conn c)
	{
		Room r = c.R;
		c.R = null;
		if (r == null) return;
		int i = Array.IndexOf(r.U, c.P.Id);
		if (i >= 0) r.U[i] = r.St[i] = 0;
		int next = r.U.FirstOrDefault(u => u != 0);
		if (next == 0) { c.Ch.Rooms[r.Id] = null; return; }
		if (r.Master == c.P.Id) r.Master = next;
		CheckPlay(r);
	}

	// a match ends when nobody is in the game (status 5) any more
	static void CheckPlay(Room r)
	{
		if (r.State != 1) return;
		if (r.St.Contains((byte)5)) r.Played = true;
		else if (r.Played) { r.State = 0; r.Played = false; r.Join = 1; }
	}

	bool Pay(Player p, int gameId, int price)
	{
		bool cash = gameId / 10000 >= 5;
		if ((cash ? p.Cash : p.Sp) < price) return false;
		if (cash) p.Cash -= price; else p.Sp -= price;
		return true;
	}

	void Play(Conn c, Player p, int type, byte[] d)
	{
		switch (type)
		{
			case 224: Send(c, 224, Info(I(d, 0))); break;
			case 225: // inventory: n x (weapon id, expiry), then n x (costume id, expiry)
			{
				Check(p);
				var w = p.Inv.Where(kv => kv.Key / 10000 != 2).Take(100).ToList();
				var e = p.Inv.Where(kv => kv.Key / 10000 == 2).Take(100).ToList();
				var k = new Pk();
				for (int i = 0; i < Math.Max(w.Count, e.Count); i++) k.I(i < w.Count ? w[i].Key : 0).I(i < w.Count ? (int)w[i].Value : 0);
				for (int i = 0; i < Math.Max(w.Count, e.Count); i++) k.I(i < e.Count ? e[i].Key : 0).I(i < e.Count ? (int)e[i].Value : 0);
				Send(c, 225, k);
				break;
			}
			case 226:
			{
				var k = new Pk();
				foreach (int[] r in Catalogue.PriceList()) foreach (int v in r) k.I(v);
				Send(c, 226, k);
				break;
			}
			case 208: // str[32] key, then the value as text
			{
				string key = S(d, 0, 32);
				string v = key switch
				{
					"GAME_SHOP_CONFIG" => Catalogue.ShopConfig,
					"B_WEPON_DATA_P1" => string.Join('\t', Catalogue.Weapons.SelectMany(Catalogue.Fields)),
					"B_EQUIP_DATA_P1" => string.Join('\t', Catalogue.Costumes.SelectMany(Catalogue.Fields)),
					"CHAT_SERVER_IP" => Program.Host,
					"CHAT_SERVER_PORT" => "" + Program.ChatPort,
					_ => Catalogue.Prices.GetValueOrDefault(key, ""),
				};
				Send(c, 208, new Pk().S(key, 32).T(v));
				break;
			}
			case 148: // equip: 4 weapon slots, 16 costume types
				for (int i = 0; i < 4; i++)
					if (p.Inv.ContainsKey(I(d, i * 4)) && Catalogue.WeaponSlot(I(d, i * 4)) == i) p.W[i] = I(d, i * 4);
				for (int i = 0; i < 16; i++)
				{
					int e = I(d, 16 + i * 4);
					if (e == 0 || (p.Inv.ContainsKey(e) && Catalogue.CostumeType(e) == i)) p.E[i] = e;
				}
				Check(p);
				Send(c, 148, new Pk().I(p.Id));
				break;
			default:
				if (!RoomPacket(c, p, type, d) && !Shop(c, p, type, d) && !Social(c, p, type, d) && !ClanPacket(c, p, type, d))
					Program.Log($"unhandled packet {type}");
				break;
		}
	}

	bool RoomPacket(Conn c, Player p, int type, byte[] d)
	{
		Chan ch = c.Ch;
		Room r = c.R;
		switch (type)
		{
			case 32: // room list: start, count, ids (id = slot + 1; an empty slot has type 0)
			{
				int start = Math.Clamp(I(d, 0), 0, 50), n = Math.Clamp(I(d, 4), 0, 50 - start);
				var k = new Pk().I(start).I(n);
				for (int i = 0; i < n; i++) k.I(start + i + 1);
				Send(c, 32, k);
				break;
			}
			case 146: Send(c, 146, RoomInfo(ch, I(d, 0))); break;
			case 144: // create in the given slot
			{
				int id = I(d, 0);
				if (id < 1 || id > 50 || ch.Rooms[id] != null) { Error(c, 144, "#9"); break; }
				Leave(c);
				ch.Rooms[id] = new Room { Id = id, Type = d[4], Map = d[6], Mode = d[7], Hide = I(d, 8), Master = p.Id };
				Enter(c, ch.Rooms[id]);
				Send(c, 144, new Pk().I(id));
				break;
			}
			case 35: // join
			{
				Room j = I(d, 0) >= 1 && I(d, 0) <= 50 ? ch.Rooms[I(d, 0)] : null;
				if (j != null && j == r) { Send(c, 35, new Pk().I(j.Id)); break; }
				if (j == null || j.Type == 4 || !j.U.Contains(0)) { Error(c, 35, "#11"); break; }
				if (j.State == 1 && j.Join == 0) { Error(c, 35, "#10"); break; }
				Leave(c);
				Enter(c, j);
				Send(c, 35, new Pk().I(j.Id));
				break;
			}
			case 36: // quick match: an open room that takes players, waiting rooms first
			{
				Room q = ch.Rooms.Where(x => x != null && x.Type >= 1 && x.Type <= 3 && x.Hide == 0 && x.U.Contains(0) && (x.State == 0 || x.Join == 1))
					.OrderBy(x => x.State).FirstOrDefault();
				Send(c, 36, new Pk().I(q?.Id ?? 0));
				break;
			}
			case 149: Send(c, 149, new Pk().I(Enumerable.Range(1, 50).FirstOrDefault(i => ch.Rooms[i] == null))); break;
			case 145: // room change: 0xFF / -1 = unchanged; settings by the master, status and join flag of the sender
			{
				if (r != null && r.Id == I(d, 0))
				{
					bool m = r.Master == p.Id;
					if (m && d[4] != 255) r.Type = d[4];
					if (m && d[5] != 255) { if (r.State != d[5]) { r.Played = false; r.Join = 1; } r.State = d[5]; }
					if (m && d[6] != 255) r.Map = d[6];
					if (d[8] != 255) r.St[Array.IndexOf(r.U, p.Id)] = d[8];
					if (I(d, 9) != -1) r.Join = I(d, 9);
					if (m && d[13] != 255) r.Mode = d[13];
					if (m && I(d, 14) != -1) r.Hide = I(d, 14);
					CheckPlay(r);
				}
				Send(c, 145, new Pk().I(I(d, 0)));
				break;
			}
			case 49: // exit; the lobby's handler drops the packet after this reply, so a harmless one follows
				Leave(c);
				c.Out.Put(MProtect.Encrypt(49, new Pk().I(p.Id).A()).Concat(MProtect.Encrypt(238, new byte[0])).ToArray());
				Program.Log($"{ch.Port} c{c.No} u{p.Id} -> 49 (4) + 238 (0)");
				break;
			case 52: // invite: the invitee gets str[20] inviter, room id
			{
				Conn t = online.GetValueOrDefault(I(d, 0));
				if (r == null) Error(c, 52, "#6");
				else if (t == null || t.Ch != ch || t.R != null) Error(c, 52, "#13");
				else Send(t, 52, new Pk().S(p.Name, 20).I(r.Id));
				break;
			}
			case 50: // room chat: target 0 (and refresh) to the whole room with the sender's id, else to the target
			{
				if (r == null || d.Length < 8) break;
				int target = I(d, 0), sub = I(d, 4);
				if (sub == 3 && r.Master != p.Id) break;
				if (target == 0 || sub == 1)
				{
					var b = (byte[])d.Clone();
					BitConverter.TryWriteBytes(b.AsSpan(0), p.Id);
					foreach (int u in r.U) if (u != 0 && online.TryGetValue(u, out Conn t)) Send(t, 50, b);
				}
				else if (online.TryGetValue(target, out Conn t)) Send(t, 50, d);
				break;
			}
			case 64: // game records to the other players of the room
				if (r != null) foreach (int u in r.U) if (u != 0 && u != p.Id && online.TryGetValue(u, out Conn t)) Send(t, 64, d);
				break;
			case 147: // score: 18 ints in, point, play, bonus (score gain), sp, clan points out
			{
				int[] v = Enumerable.Range(0, 18).Select(i => I(d, i * 4)).ToArray();
				int win = v[4] == 1 ? 1 : 0, n = v[5] + v[6], kind = v[2];
				int point = win == 0 ? 0 : kind == 2 || kind == 3 ? 150 * n / Math.Max(1, v[5]) : 100 * n;
				int play = Math.Max(0, v[9] * 20 + v[10] * 10 + (v[11] + v[12] + v[13] + v[14]) * 10 - (v[16] + v[17]) * 20) + Math.Max(0, v[1]) / 10;
				int bonus = (point + play) * (p.Items[2] > 0 ? 110 : 100) / 100, sp = (point + play) / 5;
				Clan cl = ClanOf(p);
				int clan = cl == null ? 0 : (win == 1 ? 10 : 1) * (kind == 3 ? 2 : 1);
				p.Score += bonus; p.Sp += sp; p.Win += win; p.Lose += 1 - win; p.Kill += v[9]; p.Death += v[15];
				if (cl != null) { cl.Point += clan; if (kind == 3) { cl.Win += win; cl.Lose += 1 - win; } }
				for (int i = 0; i < 9; i++) if (p.Items[i] > 0) p.Items[i]--;
				Send(c, 147, new Pk().I(point).I(play).I(bonus).I(sp).I(clan));
				break;
			}
			case 230: // level up: 500 SP for each rank reached, once
			{
				int to = Math.Min(I(d, 0), Catalogue.Rank(p.Score));
				if (to > p.LevelPaid) { p.Sp += 500 * (to - p.LevelPaid); p.LevelPaid = to; }
				Send(c, 230, new Pk().I(to));
				break;
			}
			case 128: // channel notice to everyone in the channel
				if (d.Length > 0) foreach (Conn t in online.Values.Where(o => o.Ch == ch).ToList()) Send(t, 128, d);
				break;
			default: return false;
		}
		return true;
	}

	bool Shop(Conn c, Player p, int type, byte[] d)
	{
		switch (type)
		{
			case 227: // buy by price code; a cash charge (table 9) needs the bill
			{
				int code = I(d, 0);
				string bill = d.Length > 26 ? Encoding.UTF8.GetString(d, 26, d.Length - 26).Trim('\0') : "";
				int[] pr = Catalogue.Price(code);
				if (pr == null || code / 100000 == 7 && !Catalogue.Packs.ContainsKey(code)) { Error(c, 227, "#4"); break; }
				if (code / 100000 == 9)
				{
					if (bill == "") { Error(c, 227, "#0"); break; }
					if (bills.Add(bill)) p.Cash += pr[3];
				}
				else if (Catalogue.Rank(p.Score) < pr[0]) { Error(c, 227, "#0"); break; }
				else if (!Pay(p, pr[2], pr[3])) { Error(c, 227, "#5"); break; }
				else if (Catalogue.Packs.TryGetValue(code, out var pack))
				{
					for (int i = 0; i < 9; i++) p.Items[i] += pack.skills;
					p.Sp += pack.sp;
				}
				else Give(p, pr[2], pr[4]);
				Send(c, 227, new Pk().I(code));
				break;
			}
			case 228: // random box: [4] 100 SP / 200 item (price code) / skill kind + 1, [8] amount
			{
				int code = I(d, 0);
				if (!Catalogue.Boxes.TryGetValue(code, out var box)) { Error(c, 228, "#4"); break; }
				if (!Pay(p, code / 10, box.cash)) { Error(c, 228, "#5"); break; }
				int kind, amount, roll = rnd.Next(3);
				if (roll == 0) { kind = 100; amount = rnd.Next(box.a / 100, box.b / 100 + 1) * 100; p.Sp += amount; }
				else if (roll == 1)
				{
					int[] ids = Catalogue.Ids.Where(id => id / 10000 == 1 || id / 10000 == 2).ToArray();
					int id = ids[rnd.Next(ids.Length)];
					Give(p, id, 86400);
					kind = 200; amount = id * 10;
				}
				else
				{
					int skill = rnd.Next(9);
					amount = Catalogue.BoxSkills[(code - 700000) / 10];
					p.Items[skill] += amount;
					kind = skill + 1;
				}
				Send(c, 228, new Pk().I(code).I(kind).I(amount));
				break;
			}
			case 151: // 20 random skill items for SP: the counts gained
			{
				if (p.Sp < SC("SC_ITEM")) { Error(c, 151, "#5"); break; }
				p.Sp -= SC("SC_ITEM");
				var got = new int[9];
				for (int i = 0; i < 20; i++) got[rnd.Next(9)]++;
				var k = new Pk();
				for (int i = 0; i < 9; i++) { p.Items[i] += got[i]; k.I(got[i]); }
				Send(c, 151, k);
				break;
			}
			case 152: // reset the record
				if (p.Sp < SC("SC_INIT")) { Error(c, 152, "#5"); break; }
				p.Sp -= SC("SC_INIT");
				p.Win = p.Lose = p.Kill = p.Death = 0;
				Send(c, 152, new Pk().I(p.Id));
				break;
			case 153: // codename, free while the player has no record
			{
				string name = S(d, 0, 20).Trim();
				int cost = p.Win + p.Lose == 0 ? 0 : SC("SC_CODENAME");
				if (name == "" || name.IndexOfAny(new[] { '|', '\n', '_' }) >= 0) Error(c, 153, "#16");
				else if (ByName(name) is Player o && o != p) Error(c, 153, "#3");
				else if (p.Sp < cost) Error(c, 153, "#5");
				else { p.Sp -= cost; p.Name = name; Send(c, 153, new Pk().I(p.Id)); }
				break;
			}
			case 229: // tutorial reward, once
				if (!p.Tutorial) { p.Tutorial = true; p.Sp += 1000; }
				Send(c, 229, new Pk().I(p.Id));
				break;
			default: return false;
		}
		return true;
	}

	bool Social(Conn c, Player p, int type, byte[] d)
	{
		switch (type)
		{
			case 101: // add a friend by id (1) or codename (2)
			{
				string key = S(d, 1, 20);
				Player f = d[0] == 1 ? players.GetValueOrDefault(int.TryParse(key, out int id) ? id : 0) : ByName(key);
				if (f == null) Error(c, 101, "#16");
				else if (f == p) Error(c, 101, "#32");
				else if (p.Friends.Contains(f.Id)) Error(c, 101, "#17");
				else if (p.Friends.Count >= 50) Error(c, 101, "#31");
				else { p.Friends.Add(f.Id); Send(c, 101, new Pk().I(f.Id)); }
				break;
			}
			case 98: p.Friends.Remove(I(d, 0)); Send(c, 98, new Pk().I(I(d, 0))); break;
			case 218: Send(c, 218, Rows(p.Friends.Select(players.GetValueOrDefault).Where(x => x != null))); break;
			case 219: Send(c, 219, Rows(online.Values.Where(o => o.Ch == c.Ch && o.R == null && o.P != p).Select(o => o.P))); break;
			case 220: Send(c, 220, Rows((ClanOf(p)?.M ?? new()).Select(m => players[m[0]]).Where(x => x != p))); break;
			case 221: Send(c, 221, Rows(players.Values.Where(x => x != p && long.TryParse(x.Social, out _)))); break;
			case 222: // recommend a social friend: [0] cash, [4] SP reward, once per friend
			{
				int sp = p.Recommended.Add(BitConverter.ToInt64(d, 0)) ? SC("KAKAO_GIFT_REWORD_SP") : 0;
				p.Sp += sp;
				Send(c, 222, new Pk().I(0).I(sp));
				break;
			}
			case 160: // write: type, data, str[20] recipient, str[300] text
			{
				int lt = I(d, 0), data = I(d, 4);
				Player to = ByName(S(d, 8, 20));
				int[] pr = Catalogue.Price(data);
				if (to == null) Error(c, 160, "#16");
				else if (to == p) Error(c, 160, "#14");
				else if (lt == 1 && (p.Clan == 0 || p.Clan != data)) Error(c, 160, "#0");
				else if (lt == 2 && (data <= 0 || p.Sp < data + data / 10)) Error(c, 160, "#5");
				else if (lt == 3 && (pr == null || pr[2] / 10000 > 5)) Error(c, 160, "#4");
				else if (lt == 3 && !Pay(p, pr[2], pr[3])) Error(c, 160, "#5");
				else
				{
					if (lt == 2) p.Sp -= data + data / 10;	// the sender pays a 10 % fee
					var l = new Letter { Id = nextLetter++, To = to.Id, Type = lt, Data = data, From = p.Name, Text = S(d, 28, 300), Date = DateTime.Now.ToString("yyyy-MM-dd") };
					letters.Add(l);
					Send(c, 160, new Pk().I(l.Id));
				}
				break;
			}
			case 161: // 42-byte rows, newest first; no payload = no letter
			{
				var k = new Pk();
				foreach (Letter l in letters.Where(l => l.To == p.Id).Reverse().Take(100))
					k.I(l.Id).I(l.Type).S(l.From, 20).I(l.Check).S(l.Date, 10);
				Send(c, 161, k);
				break;
			}
			case 162:
			case 163:
			case 164:
			{
				Letter l = letters.FirstOrDefault(x => x.Id == I(d, 0) && x.To == p.Id);
				if (l == null) { Error(c, type, "#0"); break; }
				if (type == 162)
				{
					l.Check = 1;
					Send(c, 162, new Pk().I(l.Id).I(l.Type).I(l.Data).S(l.From, 20).S(l.Text, 300).I(l.Check).S(l.Date, 10));
				}
				else if (type == 163) { letters.Remove(l); Send(c, 163, new Pk().I(l.Id)); }
				else
				{
					Clan cl = clans.GetValueOrDefault(l.Data);
					if (l.Type == 0) { Error(c, 164, "#0"); break; }
					if (l.Type == 1 && (cl == null || p.Clan != 0 || cl.M.Count >= cl.Max)) { Error(c, 164, "You can't join this clan."); break; }
					if (l.Type == 1) { cl.M.Add(new[] { p.Id, 3 }); p.Clan = cl.Id; }
					if (l.Type == 2) p.Sp += l.Data;
					if (l.Type == 3 && Catalogue.Price(l.Data) is int[] pr) Give(p, pr[2], pr[4]);
					Send(c, 164, new Pk().I(l.Id).I(l.Type).I(l.Data));
					l.Type = 0;
				}
				break;
			}
			case 209: // user ranking: 52-byte rows
			{
				int start = Math.Max(0, I(d, 0));
				var rows = players.Values.OrderByDescending(x => x.Score).ThenBy(x => x.Id).Skip(start).Take(Math.Clamp(I(d, 4), 0, 100)).ToList();
				var k = new Pk().I(start).I(rows.Count);
				foreach (Player x in rows) k.I(x.Id).S(x.Name, 20).B(ClanOf(x)?.Mark ?? new byte[4]).S(ClanOf(x)?.Name, 20).I(x.Score);
				Send(c, 209, k);
				break;
			}
			case 210: // clan ranking: 32-byte rows
			{
				int start = Math.Max(0, I(d, 0));
				var rows = clans.Values.OrderByDescending(x => x.Point).ThenBy(x => x.Id).Skip(start).Take(Math.Clamp(I(d, 4), 0, 100)).ToList();
				var k = new Pk().I(start).I(rows.Count);
				foreach (Clan x in rows) k.I(x.Id).B(x.Mark).S(x.Name, 20).I(x.Point);
				Send(c, 210, k);
				break;
			}
			default: return false;
		}
		return true;
	}

	bool ClanPacket(Conn c, Player p, int type, byte[] d)
	{
		Clan cl = ClanOf(p);
		int[] mine = cl?.M.FirstOrDefault(m => m[0] == p.Id);
		bool master = mine != null && mine == cl.M[0], manager = master || mine?[1] == 2;
		bool allowed = type switch { 181 => manager, 193 => manager || I(d, 4) != 1, _ => master };
		if (type is 180 or 181 or 182 or 183 or 185 or 193 && (cl == null || cl.Id != I(d, 0) || !allowed))
		{
			Error(c, type, "Only the clan master can do this.");
			return true;
		}
		switch (type)
		{
			case 176: // found a clan
			{
				string name = S(d, 0, 20).Trim();
				if (cl != null) Error(c, 176, "You are already in a clan.");
				else if (name == "" || name.Contains('|')) Error(c, 176, "#16");
				else if (clans.Values.Any(x => x.Name == name)) Error(c, 176, "The clan name is already taken.");
				else if (p.Sp < SC("SC_CLAN_CREAT")) Error(c, 176, "#5");
				else
				{
					p.Sp -= SC("SC_CLAN_CREAT");
					cl = new Clan { Id = nextClan++, Name = name };
					cl.M.Add(new[] { p.Id, 1 });
					clans[cl.Id] = cl;
					p.Clan = cl.Id;
					Send(c, 176, new Pk().I(cl.Id));
				}
				break;
			}
			case 177: // 668 bytes (ST_GUILD.set_ClanInfo)
			{
				var k = new Pk().I(I(d, 0));
				if (clans.TryGetValue(I(d, 0), out Clan x))
				{
					k.I(ClanRanking(x)).I(x.Point).I(x.Win).I(x.Lose).B(x.Mark).I(x.Max).S(x.Name, 20).S(players[x.M[0][0]].Name, 20).S(x.Intro, 200);
					foreach (int[] m in x.M) k.I(m[0]).I(m[1]);
				}
				Send(c, 177, k.A(668));
				break;
			}
			case 180: // mark
				if (p.Sp < SC("SC_MARK")) { Error(c, 180, "#5"); break; }
				p.Sp -= SC("SC_MARK");
				Array.Copy(d, 4, cl.Mark, 0, 3);
				Send(c, 180, new Pk().I(cl.Id).B(cl.Mark[0], cl.Mark[1], cl.Mark[2], 0));
				break;
			case 181: // introduction, by the master or a manager
				cl.Intro = S(d, 4, 200);
				Send(c, 181, new Pk().I(cl.Id));
				break;
			case 182: // grade: 0 expels, 2 manager, 3 member
			{
				int[] m = cl.M.FirstOrDefault(x => x[0] == I(d, 8) && x != cl.M[0]);
				int grade = I(d, 12);
				if (m == null || grade != 0 && grade != 2 && grade != 3) { Error(c, 182, "#0"); break; }
				if (grade == 0) { cl.M.Remove(m); players[m[0]].Clan = 0; }
				else m[1] = grade;
				Send(c, 182, new Pk().I(cl.Id).I(p.Id).I(m[0]).I(grade));
				break;
			}
			case 183: // one more member slot
				if (cl.Max >= 50) { Error(c, 183, "#0"); break; }
				if (p.Sp < SC("SC_CLAN_USERADD")) { Error(c, 183, "#5"); break; }
				p.Sp -= SC("SC_CLAN_USERADD");
				Send(c, 183, new Pk().I(++cl.Max));
				break;
			case 184: // the master disbands, a member leaves
				if (cl == null) { Error(c, 184, "#0"); break; }
				if (master) { foreach (int[] m in cl.M) players[m[0]].Clan = 0; clans.Remove(cl.Id); }
				else { cl.M.RemoveAll(m => m[0] == p.Id); p.Clan = 0; }
				Send(c, 184, new Pk().I(cl.Id));
				break;
			case 185: // rename
			{
				string name = S(d, 4, 20).Trim();
				if (name == "" || name.Contains('|')) Error(c, 185, "#16");
				else if (clans.Values.Any(x => x.Name == name && x != cl)) Error(c, 185, "The clan name is already taken.");
				else if (p.Sp < SC("SC_CLANNAME")) Error(c, 185, "#5");
				else { p.Sp -= SC("SC_CLANNAME"); cl.Name = name; Send(c, 185, new Pk().I(cl.Id)); }
				break;
			}
			case 192: // board: total, count, str[200] notice, rows of sender, date, text
			{
				Clan x = clans.GetValueOrDefault(I(d, 0));
				var rows = (x?.Board ?? new()).Skip(Math.Max(0, I(d, 4))).Take(Math.Clamp(I(d, 8), 0, 50)).ToList();
				var k = new Pk().I(x?.Board.Count ?? 0).I(rows.Count).S(x?.BoardNotice, 200);
				foreach (string[] b in rows) k.S(b[0], 20).S(b[1], 10).S(b[2], 200);
				Send(c, 192, k);
				break;
			}
			case 193: // post (0) or the notice (1, master or manager)
			{
				string text = S(d, 8, 200);
				if (I(d, 4) == 1) cl.BoardNotice = text;
				else
				{
					cl.Board.Insert(0, new[] { p.Name, DateTime.Now.ToString("yyyy-MM-dd"), text });
					if (cl.Board.Count > 50) cl.Board.RemoveAt(50);
				}
				Send(c, 193, new Pk().I(cl.Id));
				break;
			}
			case 213: // own clan's members, the master first: id, score, codename, grade
			{
				var ms = cl?.M ?? new();
				var k = new Pk().I(0).I(ms.Count);
				foreach (int[] m in ms) k.I(m[0]).I(players[m[0]].Score).S(players[m[0]].Name, 20).I(m[1]);
				Send(c, 213, k);
				break;
			}
			default: return false;
		}
		return true;
	}
}
