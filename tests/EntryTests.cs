// From launch to the lobby (issue #5): start-up, log in, enter a channel, the room list; and the rules they rest on.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests down to the room and version checks drive whole clients through text scripts against a
/// Server and read their screen dumps and the server's log; the rule tests below that build the
/// channel screen in-process and call its handlers directly.
/// </summary>
public class EntryTests
{
	// From the start (logos, download, title) to the channel list, as a guest.
	const string Guest = @"
		wait 4
		call Menu_Title btn_Guest
		press popup(Clone)/script/yes
		call Menu_Title btn_Press
		wait 2
		";
	/// <summary>
	/// Same path as Guest but through btn_Kakao with no popup to confirm; the login test below
	/// expects TYPE = 2 and a numeric kakao value for it.
	/// </summary>
	const string Facebook = @"
		wait 4
		call Menu_Title btn_Kakao
		wait 1
		call Menu_Title btn_Press
		wait 2
		";
	// Into the first channel; the first entry's tutorial offer is declined.
	const string Channel1 = @"
		press lobby_channel(Clone)/script/list/0
		wait 3
		press popup(Clone)/script/no
		";

	/// <summary>
	/// Clears the udid with Client.Reset before the run, as the two-client tests below do by hand
	/// for each of their udids.
	/// </summary>
	static string Run(string udid, string script)
	{
		Client.Reset(udid);
		return Client.Run(udid, script);
	}

	[Fact]
	public void StartUpDownloadsTheResourcesAndShowsTheTitle()
	{
		using var server = new Server();
		string dir = Path.Combine(Path.GetTempPath(), "entry-start-" + Environment.ProcessId);
		// The data folder starts empty, so the run must download and unpack everything itself.
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		// the logo is still up 0.6 s in; a tap closes it, and only then the download begins
		string o = Client.Run("entry-start", "wait 0.6\ncall logo_dragonfly(Clone)/script btn\nwait 3.4\nshow", new() { ["GAME_DATA"] = dir });
		Assert.DoesNotContain("not found", o);
		Assert.True(o.IndexOf("Install version:") > o.IndexOf("> call logo_dragonfly"));
		Assert.Contains("web GET /config/service_config.txt 200", server.Log);
		Assert.Contains("Install version:0,1", o);
		Assert.Contains("web GET /res/resource_1.zip 200", server.Log);
		// The unpacked pictures land under E_Weapon and E_Costume in the data folder, and the
		// downloaded zip must not be left behind there.
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, "E_Weapon"), "*.jpg"));
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, "E_Costume"), "*.jpg"));
		Assert.False(File.Exists(Path.Combine(dir, "resource_1.zip")));
		Assert.Contains("Menu_Title/txt_touch: Touch the Screen", o);
		Directory.Delete(dir, true);
	}

	[Fact]
	public void AFailedDownloadSaysSoAndAFailedOrEmptyPromotionLetsThePlayerLogIn()
	{
		// Points the resource download at a file the server lacks, so the 404 must stop start-up
		// at the failure popup before any title screen appears.
		using (var server = new Server(new() { ["GAME_CONFIG_RES_URL"] = $"http://{Server.Address}:8080/res/missing.zip" }))
		{
			string o = Run("entry-nodown", "wait 4\nshow");
			Assert.Contains("web GET /res/missing.zip 404", server.Log);
			Assert.Contains("popup(Clone)/script/msg_info: Network connection failed.", o);
			Assert.DoesNotContain("Menu_Title", o);
		}
		// A promotion request that fails and one that returns nothing must both still let the
		// guest reach the channel list.
		foreach (string promotion in new[] { "error", "" })
		{
			using var server = new Server(new() { ["GAME_PROMOTION"] = promotion });
			string o = Run("entry-nopromo", Guest + "show");
			Assert.Contains("lobby_channel(Clone)/script/list/0/script/text_name: Channel1", o);
		}
	}

	[Fact]
	public void AFailedProfileRequestTakesTheLoadingBarAway()
	{
		using var server = new Server();
		// The profile request fails with this message; the title stays up, and the last dump
		// (Client.Last) must have no loading bar left in it.
		string o = Client.Run("entry-nograph", "wait 4\ncall Menu_Title btn_Kakao\nwait 1\nshow", new() { ["GAME_GRAPH_ERROR"] = "The Internet connection appears to be offline." });
		Assert.Contains("Menu_Title/txt_touch: Touch the Screen", o);
		Assert.DoesNotContain("loadingbar", Client.Last(o));
	}

	[Fact]
	public void GuestAndFacebookLogInToTheChannelList()
	{
		using var server = new Server();
		Client.Reset("entry-guest");
		Client.Reset("entry-fb");
		// The two clients run together, and their outputs come back in the order given.
		string[] o = Client.Run(("entry-guest", Guest + "show"), ("entry-fb", Facebook + "show"));
		// unknown device: login, account, login again, version, channels, notice
		Assert.Matches("PK_LOGIN flag = 2 TYPE = 1 UDID = entry-guest  kakao = \n(.|\n)*PK_ACCOUNT(.|\n)*PK_LOGIN(.|\n)*PK_VERSION(.|\n)*PK_CHANNEL", o[0]);
		Assert.Matches("PK_LOGIN flag = 2 TYPE = 2 UDID = entry-fb  kakao = [0-9]+", o[1]);
		// Exactly two server log lines match the 35000 message 3 reply with a 144-byte body, one
		// per client logging in.
		Assert.Equal(2, Regex.Matches(server.Log, @"35000 c\d+ u\d+ -> 3 \(144\)").Count);
		foreach (string s in o)
		{
			Assert.Contains("lobby_channel(Clone)/script/list/0/script/text_name: Channel1", s);
			Assert.Contains("lobby_channel(Clone)/script/list/1/script/text_name: Channel2", s);
			Assert.Contains("lobby_channel(Clone)/script/txt_notice: Welcome to the test server.", s);
			Assert.DoesNotContain("Exception:", s);
		}
	}

	[Fact]
	public void EnteringAChannelShowsThePlayerFromTheServer()
	{
		using var server = new Server();
		string o = Run("entry-lobby", Facebook + @"
			press lobby_channel(Clone)/script/list/1
			wait 3
			press popup(Clone)/script/no
			show
			call lobby_lobby(Clone)/script btn_Info
			wait 0.3
			show");
		// session, own info, inventory, shop codes, the 15 game data keys
		foreach (string t in new[] { @"<- 17 \(82\)", @"-> 17 \(4\)", @"<- 224 \(4\)", @"<- 225 \(0\)", @"<- 226 \(0\)" })
			Assert.Matches(@"35002 c\d+ u\d* " + t, server.Log);
		// 15 lines of message 208 (0xD0, the game data reply fed in by hand in the last test) for
		// user 1001, the same id the lobby shows in the name Guest1001.
		Assert.Equal(15, Regex.Matches(server.Log, @"35002 c\d+ u1001 -> 208").Count);
		Assert.Contains("lobby_lobby(Clone)/script/txt_name: Guest1001", o);
		// The title names Channel2 because list item 1 was pressed.
		Assert.Contains("lobby_lobby(Clone)/script/txt_title: [Channel2]", o);
		Assert.Contains("info_idcard(Clone)/script/str_codename: Guest1001", o);
		Assert.Contains("info_idcard(Clone)/script/str_rank: Trainee", o);
		Assert.Contains("info_idcard(Clone)/script/txt_sp: 10000", o);
		Assert.Contains("info_idcard(Clone)/script/txt_cash: 300", o);
	}

	[Fact]
	public void TheRoomListShowsTheServersRoomsAndRefreshes()
	{
		using var server = new Server();
		Client.Reset("entry-watch");
		Client.Reset("entry-maker");
		// Both clients enter Channel1 together; the maker opens its room about 2 s in and its
		// script ends about 8 s later, so the watcher's dumps at about 1, 7 and 15 s fall before,
		// during and after that room.
		string[] o = Client.Run(
			("entry-watch", Guest + Channel1 + "wait 1\nshow\nwait 6\nshow\nwait 8\nshow"),
			("entry-maker", Guest + Channel1 + @"
				wait 2
				call lobby_lobby(Clone)/script btn_QuickMake
				call lobby_makeroom(Clone)/script btn_Make
				wait 8"));
		const string row = "lobby_lobby(Clone)/script/room_list/1/script/";
		// Client.Show picks the watcher's nth dump; row 1 reads make before the room exists and
		// again after it is gone, and single with one player while it exists.
		Assert.Contains(row + "img_mode: make", Client.Show(o[0], 1));
		// the other client's room, then gone when its maker left
		Assert.Contains(row + "img_mode: single", Client.Show(o[0], 2));
		Assert.Contains(row + "img_player: 1", Client.Show(o[0], 2));
		Assert.Contains(row + "img_mode: make", Client.Show(o[0], 3));
		// The maker's own log confirms that the room was created.
		Assert.Contains("0x22 [ Room Creat ]", o[1]);
	}

	[Fact]
	public void ANewerServerVersionAndAFullChannelShowTheirMessages()
	{
		using var server = new Server(new() { ["GAME_VERSION"] = "106", ["GAME_CHANNEL_MAX"] = "1" });
		string o = Run("entry-mistake", Guest + @"
			show
			press popup(Clone)/script/btn_ok
			" + Channel1 + @"
			wait 1
			call lobby_lobby(Clone)/script btn_Exit
			wait 1
			press lobby_channel(Clone)/script/list/0
			show
			press popup(Clone)/script/btn_ok
			press lobby_channel(Clone)/script/list/1
			wait 3
			show");
		// A server version of 106 counts as newer: the first dump shows the update message, and
		// pressing ok sends the market address to Application.OpenURL, which only logs it.
		Assert.Contains("popup(Clone)/script/msg_info: Latest version available. Redirecting to the update page.", Client.Show(o, 1));
		Assert.Contains("[Application] OpenURL http://" + Server.Address + ":8080/market", o);
		// back at the list, the channel the player is still in counts him: 1 of 1
		Assert.Contains("popup(Clone)/script/msg_info: This channel reached its maximum capacity.", Client.Show(o, 2));
		Assert.Contains("lobby_lobby(Clone)/script/txt_title: [Channel2]", Client.Show(o, 3));
	}

	// ---- rules: the channel list (3/9), the choice of a channel, the entry replies (UI_Channel) ----

	static UI_Channel NewScreen() =>
		((GameObject)UnityEngine.Object.Instantiate(Resources.Load("panel/lobby_channel"))).transform.Find("script").GetComponent<UI_Channel>();

	// A 3/9 record: str[40] name, str[20] ip, port, users, max.
	static byte[] Record(string name, int port, int users, int max)
	{
		// 40 + 20 bytes of text, then three 4-byte ints from BitConverter at offsets 60, 64 and
		// 68, make 72; text bytes left unused stay zero.
		var d = new byte[72];
		Encoding.UTF8.GetBytes(name).CopyTo(d, 0);
		Encoding.UTF8.GetBytes("127.0.0.1").CopyTo(d, 40);
		BitConverter.GetBytes(port).CopyTo(d, 60);
		BitConverter.GetBytes(users).CopyTo(d, 64);
		BitConverter.GetBytes(max).CopyTo(d, 68);
		return d;
	}

	/// <summary>
	/// Reads the channel that the row i list item's Item_Channel holds.
	/// </summary>
	static ST_CHANNEL Row(UI_Channel ui, int i) =>
		ui.list.GetItem(i).transform.Find("script").GetComponent<Item_Channel>().ch;

	/// <summary>
	/// The checks below read null as no popup shown.
	/// </summary>
	static string PopupText() => UI_Popup.instance == null ? null : UI_Popup.instance.msg_info.Text;

	[Fact]
	public void ChannelListRecordsCarryAddressLoadAndRankLimits()
	{
		var ui = NewScreen();
		// The trailing 40 zero bytes, shorter than a record, add no row; "Veteran#3#10" is split
		// into the name Veteran and rank limits 3 to 10, while a plain name gives limits 0 and 0.
		ui.set_ChannelData(Record("Open", 35001, 12, 50).Concat(Record("Veteran#3#10", 35002, 0, 80)).Concat(new byte[40]).ToArray());
		Assert.Equal(2, ui.list.Count);
		ST_CHANNEL a = Row(ui, 0), b = Row(ui, 1);
		Assert.Equal(("Open", "127.0.0.1", 35001, 12, 50, 0, 0), (a.ch_name, a.ip, a.port, a.connect_user, a.connect_max, a.limit_min, a.limit_max));
		Assert.Equal(("Veteran", 35002, 3, 10), (b.ch_name, b.port, b.limit_min, b.limit_max));
		// the list item that the row's picture is numbered by
		Assert.Same(ui.list.GetItem(1), ui.list.GetItem(1).transform.Find("script").GetComponent<Item_Channel>().item);

		// 9 (the list asked from a channel) replaces it; no payload, no channel
		ui.set_Receive(0x09, Record("Other", 35003, 1, 10));
		Assert.Equal(1, ui.list.Count);
		Assert.Equal("Other", Row(ui, 0).ch_name);
		ui.set_ChannelData(null);
		Assert.Equal(0, ui.list.Count);
	}

	/// <summary>
	/// Selects row i, then presses the enter button, as a player would.
	/// </summary>
	static void Choose(UI_Channel ui, int i)
	{
		((IHostPress)ui.list.GetItem(i)).HostPress();
		ui.btn_Channel(null);
	}

	[Fact]
	public void AConnectionThatTheServerClosesIsShutDown()
	{
		// Port 0 gives a free port; once the accepted peer shuts both ways, isConnect must drop
		// from 1 to 0 within 3 seconds, polled every 50 ms.
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		Net net = new GameObject().AddComponent<Net>();
		Assert.True(net.Connect("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port));
		using (var peer = listener.AcceptSocket()) peer.Shutdown(System.Net.Sockets.SocketShutdown.Both);
		listener.Stop();
		for (var end = DateTime.Now.AddSeconds(3); net.isConnect() == 1 && DateTime.Now < end;) Thread.Sleep(50);
		Assert.Equal(0, net.isConnect());
	}

	[Fact]
	public void AFullChannelIsRefusedAndAnOpenOneIsEntered()
	{
		// Closes any popup left by an earlier test, so PopupText starts as null.
		UI_Popup.view(false);
		using var session = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		session.Start();
		// Takes a free port and stops listening on it, so the Gone record points at a port where
		// nobody answers.
		var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		closed.Start();
		int port = ((System.Net.IPEndPoint)session.LocalEndpoint).Port, none = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		var ui = NewScreen();
		ui.set_ChannelData(Record("Full", port, 50, 50).Concat(Record("Gone", none, 0, 50)).Concat(Record("Open#2#9", port, 49, 50)).ToArray());
		// my is the object that the screen fills on entry, so its fields show which channel, if
		// any, was entered.
		ST_CHANNEL my = UserData.instance.channel;
		my.ch_name = "Before";

		// Row 0 is at 50 of 50 users: refused with the capacity message, and my keeps the name it
		// had.
		Choose(ui, 0);
		Assert.Equal("This channel reached its maximum capacity.", PopupText());
		Assert.Equal("Before", my.ch_name);
		UI_Popup.view(false);
		// no server there: the message, and another choice may follow
		Choose(ui, 1);
		Assert.Equal("Network connection failed.", PopupText());
		UI_Popup.view(false);

		// Row 2 is at 49 of 50 and is entered: no popup, its values and its rank limits 2 and 9
		// are copied into my, and the session listener has a connection waiting.
		Choose(ui, 2);
		Assert.Null(PopupText());
		Assert.Equal(("Open", port, 49, 2, 9), (my.ch_name, my.port, my.connect_user, my.limit_min, my.limit_max));
		Assert.True(session.Pending());
		// while it enters, another choice is ignored
		Choose(ui, 0);
		Assert.Null(PopupText());
		Assert.Equal("Open", my.ch_name);
		// Puts the depth back, closes the session and hides the loading bar, so later tests do not
		// start mid-entry.
		ui.SET_DEPTH(0);
		UserData.instance.net.Shutdown("");
		LoadingBar.view(false);
	}

	[Fact]
	public void EntryRepliesAreTakenOnlyWhileEnteringAndTheRankMustFitTheChannel()
	{
		UI_Popup.view(false);
		var ui = NewScreen();
		ST_PLAYER me = UserData.instance.my_data;
		ST_CHANNEL ch = UserData.instance.channel;
		me.id = 0;
		// At depth 0 the 0x11 reply must not set my id; at depth 2, while entering, it does.
		ui.SET_DEPTH(0);
		ui.set_Receive(0x11, BitConverter.GetBytes(1234));
		Assert.Equal(0, me.id);
		ui.SET_DEPTH(2);
		ui.set_Receive(0x11, BitConverter.GetBytes(1234));
		Assert.Equal(1234, me.id);

		// rank 0 in a channel for ranks 3 to 10: refused with both ranks named
		ch.limit_min = 3; ch.limit_max = 10;
		me.score = 0;
		// The 0xE0 reply checks the rank: score 0 is grade 0, below the channel's minimum of 3.
		ui.set_Receive(0xE0, BitConverter.GetBytes(1234));
		Assert.Equal("Your rank is not high enough to enter.\nMy rank :" + Data.grade[0].getName() + "\nRequired rank :"
			+ Data.grade[3].getName() + " ~ " + Data.grade[10].getName(), PopupText());
		UI_Popup.view(false);
		// refused: the next replies are not taken
		ui.set_Receive(0x11, BitConverter.GetBytes(99));
		Assert.Equal(1234, me.id);

		ui.SET_DEPTH(2);
		// The score of grade 11 is above the maximum of 10, so this is refused as well.
		me.score = Data.grade[11].score;
		ui.set_Receive(0xE0, BitConverter.GetBytes(1234));
		Assert.StartsWith("Your rank is not high enough", PopupText());
		UI_Popup.view(false);
		ui.SET_DEPTH(2);
		// The score of grade 10, the top of the range, is let in, so both limits are inclusive.
		me.score = Data.grade[10].score;
		ui.set_Receive(0xE0, BitConverter.GetBytes(1234));
		Assert.Null(PopupText());
		me.score = 0;
		// Limits of 0 and 0 mean no limit: even rank 0 is let in.
		ch.limit_min = ch.limit_max = 0;
		ui.set_Receive(0xE0, BitConverter.GetBytes(1234));
		Assert.Null(PopupText());
		ui.SET_DEPTH(0);
		me.id = 0;
	}

	// 208: str[32] the key, then its value as text.
	static byte[] GameData(string key, string value)
	{
		// The key is zero-padded to 32 bytes, and the value follows with no terminator or length.
		var d = new byte[32];
		Encoding.UTF8.GetBytes(key).CopyTo(d, 0);
		return d.Concat(Encoding.UTF8.GetBytes(value)).ToArray();
	}

	[Fact]
	public void GameDataRepliesSetPricesListsAndTheChatAddress()
	{
		var ui = NewScreen();
		UserData ud = UserData.instance;
		// The chat address is static, so it is saved here and put back at the end for the tests
		// that follow.
		var chat = (NetChat.IP_LOGIN, NetChat.PORT_LOGIN);
		ui.SET_DEPTH(2);
		ui.set_Receive(0xE2, null);
		ui.set_Receive(0xD0, GameData(Net.SPK_DATA_SC_CODENAME, "1500"));
		ui.set_Receive(0xD0, GameData(Net.SPK_DATA_CHATTING_PORT, "20046"));
		// The trailing space must be trimmed from the address.
		ui.set_Receive(0xD0, GameData(Net.SPK_DATA_CHATTING_IP, "10.0.0.9 "));
		ui.set_Receive(0xD0, GameData(Net.SPK_DATA_OPEN, "10001, 10002\n50001\n\n10002\n\n20011,20012"));
		// With only these four values given, the open map list gets them and SC_NEW_MAP_LIST ends
		// empty.
		ui.set_Receive(0xD0, GameData(Net.SPK_DATA_GAME_CONFIG, "0,1,2,5"));
		Assert.Equal(1500, Constant.SC_CODENAME);
		Assert.Equal(("10.0.0.9", 20046), (NetChat.IP_LOGIN, NetChat.PORT_LOGIN));
		Assert.Equal(new[] { 10001, 10002 }, ud.ary_weapon_open_sp);
		Assert.Equal(new[] { 50001 }, ud.ary_weapon_open_cash);
		Assert.Empty(ud.ary_equip_open_sp);
		Assert.Equal(new[] { 10002 }, ud.ary_sale);
		Assert.Equal(new[] { 20011, 20012 }, ud.ary_new);
		Assert.Equal(new[] { 0, 1, 2, 5 }, Constant.SC_OPEN_MAP_LIST);
		Assert.Empty(Constant.SC_NEW_MAP_LIST);
		// Puts the screen back at depth 0, so replies from later tests are not taken as entry
		// replies.
		ui.SET_DEPTH(0);
		(NetChat.IP_LOGIN, NetChat.PORT_LOGIN) = chat;
	}
}
