// Stand-in for the game's chat server: lines "type|sender|msg\n" routed to room, clan, whisper target.
using System.Net.Sockets;
using System.Text;

namespace GameServer;

class Chat
{
	class User { public Outbox Out; public string Name = "", Clan = "", Room = ""; }
	readonly List<User> users = new();

	public async Task Serve(Socket s)
	{
		var u = new User { Out = new Outbox(s) };
		lock (users) users.Add(u);
		try
		{
			using var ns = new NetworkStream(s);
			var reader = new StreamReader(ns, new UTF8Encoding(false));
			string line;
			while ((line = await reader.ReadLineAsync()) != null)
				lock (users) Handle(u, line.TrimEnd('\r', '\0'));
		}
		finally
		{
			lock (users) users.Remove(u);
			u.Out.Close();
		}
	}

	void Send(User to, string type, string sender, string msg)
	{
		string line = type + "|" + sender + "|" + msg;
		byte[] b = Encoding.UTF8.GetBytes(line);
		if (b.Length > 1900) b = b[..1900];
		to.Out.Put(b.Append((byte)'\n').ToArray());
		Program.Log($"chat -> {to.Name}: {type}|{sender}");
	}

	void Handle(User u, string line)
	{
		string[] p = line.Split('|', 3);
		if (p.Length < 3) return;
		Program.Log($"chat <- {u.Name}: {p[0]}|{p[1]}");
		switch (p[0])
		{
			case "L": u.Name = p[1]; u.Clan = p[2].Trim(); break;
			case "M": u.Name = p[1]; break;
			case "N": u.Clan = p[1].Trim(); break;
			case "O": u.Room = p[1]; break;
			case "B":
				foreach (User t in users.Where(t => t.Room == u.Room)) Send(t, "B", u.Name, p[2]);
				break;
			case "G":
			case "Q":
			case "R":
				// clan chat; Q names the member whose grade changed, R tells of a member leaving or the clan's end
				string from = p[0] == "Q" ? p[1] : u.Name;
				foreach (User t in users.Where(t => t == u || (u.Clan != "" && t.Clan == u.Clan))) Send(t, p[0], from, p[2]);
				break;
			case "W":
				// the sender field carries the target; the target gets the real sender to reply to
				var to = users.Where(t => t.Name == p[1]).ToList();
				foreach (User t in to) Send(t, "W", u.Name, p[2]);
				if (to.Count == 0) Send(u, "W", "chat_admin", p[1] + " is offline.");
				else if (!to.Contains(u)) Send(u, "W", p[1], p[2]);
				break;
			case "C":
				User w = users.FirstOrDefault(t => t.Name == p[2]);
				Send(u, "C", p[2], w == null ? "LOGOUT_0" : w.Room);
				break;
		}
	}
}
