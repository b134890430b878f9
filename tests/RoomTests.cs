// The waiting room (issue #6): making and joining rooms, the room with two players, chat; and the room rules they rest on.
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using static Client;

public class RoomTests
{
	// Quick make with the default settings.
	const string QuickMake = @"call lobby_lobby(Clone)/script btn_QuickMake
		call lobby_makeroom(Clone)/script btn_Make
		wait 2
		";

	[Fact]
	public void AMadeRoomOpensWithItsSettingsAndIsListedButHiddenFromJoining()
	{
		using var server = new Server();
		// InTurn runs both named scripts against one server; their waits are timed against each
		// other, so mk2's wait 3 lets mk1 make room 2 first, and changing a wait can reorder the
		// steps and break the asserts.
		string[] o = InTurn(server, null,
			("mk1", Lobby + @"press lobby_lobby(Clone)/script/room_list/2
				call lobby_lobby(Clone)/script btn_Room
				wait 0.5
				call lobby_makeroom(Clone)/script btn_Type_Team
				call lobby_makeroom(Clone)/script btn_Mode_Knife
				call lobby_makeroom(Clone)/script btn_Map_Random
				call lobby_makeroom(Clone)/script btn_Pass
				call lobby_makeroom(Clone)/script btn_Make
				wait 2
				show
				wait 5"),
			("mk2", Lobby + @"wait 3
				show
				press lobby_lobby(Clone)/script/room_list/2
				call lobby_lobby(Clone)/script btn_Room
				wait 1
				show"));
		// Show(output, n) takes the n-th show of that script, so mk1 has one and mk2 has two.
		string a = Show(o[0], 1);
		Assert.Contains("lobby_room(Clone)/script/txt_title: [Channel1]Room #2\n", a);
		// The Team, Knife, Random and password buttons produce this info line, with Knife shown as
		// Melee Mode.
		Assert.Contains("lobby_room(Clone)/script/txt_info: Team / Melee Mode / RANDOM / Private\n", a);
		Assert.Contains("lobby_room(Clone)/0/input_codename: Guest1001\n", a);
		Assert.Contains("msg_info: Users can enter to closed rooms only with invitations.", a);
		Assert.Contains("room_list/2/script/img_mode: team\n", Show(o[1], 1));
		Assert.Contains("room_list/2/script/img_player: 1\n", Show(o[1], 1));
		// a hidden room is not joined from the list
		Assert.DoesNotContain("lobby_room(Clone)", Show(o[1], 2));
		Assert.DoesNotContain("<- 35 ", server.Log);
	}

	[Fact]
	public void ARoomIsJoinedFromTheListByQuickMatchAndByInvitation()
	{
		using var server = new Server();
		// jn2 waits 9 seconds so that jn1's invitation has arrived, then joins the same room three
		// ways (invitation, list entry 1, quick match) and leaves between each; jn1's wait 16
		// keeps it inside until all three are done.
		string[] o = InTurn(server, null,
			("jn1", Lobby + QuickMake + @"show
				wait 4
				call lobby_room(Clone)/script btn_Invite
				wait 1
				press lobby_friend(Clone)/script/scroll_user/prefab(Clone)/btn_select
				wait 0.5
				press popup(Clone)/script/btn_ok
				call lobby_friend(Clone)/script btn_Exit
				wait 16
				show"),
			("jn2", Lobby + @"wait 9
				show
				call lobby_invite(Clone)/script btn_Alarm
				press popup(Clone)/script/yes
				wait 2
				show
				call lobby_room(Clone)/script btn_Exit
				wait 1.5
				press lobby_lobby(Clone)/script/room_list/1
				call lobby_lobby(Clone)/script btn_Room
				wait 2
				show
				call lobby_room(Clone)/script btn_Exit
				wait 1.5
				call lobby_lobby(Clone)/script btn_Quick
				wait 2
				show
				wait 6"));
		// b[0] is the invitation screen, and b[1..] are the three joins, each of which must list
		// both players in slots 0 and 1.
		string[] a = { Show(o[0], 1), Show(o[0], 2) }, b = { Show(o[1], 1), Show(o[1], 2), Show(o[1], 3), Show(o[1], 4) };
		Assert.Contains("lobby_room(Clone)/0/master: MASTER", a[0]);
		Assert.Contains("lobby_invite(Clone)/script/text: Invitation!", b[0]);
		foreach (string s in b[1..])
		{
			Assert.Contains("lobby_room(Clone)/0/input_codename: Guest1001\n", s);
			Assert.Contains("lobby_room(Clone)/1/input_codename: Guest1002\n", s);
		}
		Assert.Contains("lobby_room(Clone)/1/input_codename: Guest1002\n", a[1]);
	}
	[Fact]
	public void InTheRoomBothSeeEachOtherWithStatusAndTheMasterKicks()
	{
		using var server = new Server();
		// wr1 shows the room at spaced times while wr2 goes to the shop, then the inventory, then
		// back; wr1's seven shows become a[0] to a[6].
		string[] o = InTurn(server, null,
			("wr1", Lobby + QuickMake + @"wait 5
				show
				wait 3
				show
				wait 4
				show
				wait 4
				show
				press lobby_room(Clone)/1
				wait 0.5
				show
				call lobby_idcard(Clone)/script btn_BanPlayer
				wait 2
				show
				call lobby_room(Clone)/script btn_Exit
				wait 1
				show"),
			("wr2", Lobby + @"wait 1
				call lobby_lobby(Clone)/script btn_Quick
				wait 2
				show
				call lobby_room(Clone)/script btn_Shop
				wait 4
				call lobby_shop(Clone)/script btn_Exit
				call lobby_room(Clone)/script btn_Inventory
				wait 4
				call lobby_inventory(Clone)/script btn_Exit
				wait 5
				show"));
		string[] a = Enumerable.Range(1, 7).Select(n => Show(o[0], n)).ToArray();
		string b = o[1];
		Assert.Contains("lobby_room(Clone)/1/input_codename: Guest1002\n", a[0]);
		Assert.Contains("lobby_room(Clone)/0/master: MASTER\n", a[0]);
		Assert.DoesNotContain("lobby_room(Clone)/1/master: MASTER", a[0]);
		Assert.Contains("lobby_room(Clone)/0/input_codename: Guest1001\n", Show(b, 1));
		// The second slot's state follows wr2: SHOP, then INVENTORY, then WAIT once it closes the
		// inventory.
		Assert.Contains("lobby_room(Clone)/1/input_state: SHOP\n", a[1]);
		Assert.Contains("lobby_room(Clone)/1/input_state: INVENTORY\n", a[2]);
		Assert.Contains("lobby_room(Clone)/1/input_state: WAIT\n", a[3]);
		// Pressing slot 1 opens the second player's id card; btn_BanPlayer removes that player
		// from slot 1 and wr2 gets the kick message.
		Assert.Contains("lobby_idcard(Clone)/script/str_codename: Guest1002\n", a[4]);
		Assert.Contains("lobby_idcard(Clone)/script/str_rank: Trainee\n", a[4]);
		Assert.DoesNotContain("lobby_room(Clone)/1/", a[5]);
		Assert.Contains("msg_info: You've been kicked out.", Show(b, 2));
		Assert.Contains("lobby_lobby(Clone)/script/txt_name: Guest1001\n", a[6]);
		Assert.DoesNotContain("lobby_room(Clone)", a[6]);
	}

	[Fact]
	public void RoomChatWhisperAndClanChatReachTheirTargets()
	{
		using var server = new Server();
		// a clan member on the chat server: what it receives
		using var mate = new TcpClient(Server.Address, 20046);
		var got = new StreamReader(mate.GetStream()).ReadToEndAsync();
		mate.GetStream().Write(System.Text.Encoding.UTF8.GetBytes("L|Mate|Alpha\n"));
		string[] o = InTurn(server, null,
			("ch1", Lobby + @"call lobby_lobby(Clone)/script btn_Guild
				type info_guild_none(Clone)/script/input_name Alpha
				call info_guild_none(Clone)/script btn_Send
				wait 2
				call info_guild(Clone)/script btn_Exit
				" + QuickMake + @"wait 9
				type chat_room(Clone)/script/input_text hello from A
				call chat_room(Clone)/script btn_Input
				call chat_room(Clone)/script btn_Input
				call chat_room(Clone)/script btn_Guild
				type chat_room(Clone)/script/input_text clan hi
				call chat_room(Clone)/script btn_Input
				wait 3
				show"),
			("ch2", Lobby + @"wait 5
				call lobby_lobby(Clone)/script btn_Quick
				wait 2
				call chat_room(Clone)/script btn_Whisper
				type chat_room(Clone)/script/input_text Guest1001 psst
				call chat_room(Clone)/script btn_Input
				call chat_room(Clone)/script btn_Normal
				wait 4.5
				show"));
		string a = Show(o[0], 1), b = Show(o[1], 1);
		Assert.Contains(": hello from A\n", b);
		Assert.Contains("lobby_room(Clone)/0/input_chat: hello from A\n", a);
		Assert.Contains(": psst\n", a);
		// the empty line was not sent
		Assert.Single(server.Log.Split('\n'), l => l.StartsWith("chat <- Guest1001: B|"));
		Assert.Contains(": clan hi\n", a);
		// ch2 is in the room but not in the clan, so the clan line must be missing from its whole
		// output.
		Assert.DoesNotContain("clan hi", o[1]);
		mate.Client.Shutdown(SocketShutdown.Send);
		// The mate's sending side was shut down before this, and its read must finish within 5
		// seconds before the text is checked.
		Assert.True(got.Wait(5000));
		Assert.Contains("G|Guest1001|clan hi\n", got.Result);
		Assert.DoesNotContain("hello from A", got.Result);
	}

	[Fact]
	public void AChatLineSplitAcrossReadsArrivesWholeAndAClosedChatServerEndsTheConnection()
	{
		// Port 0 lets the system choose a free port.
		var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		// NetChat's static login address points at this listener only for Connect and is restored
		// right after it.
		var at = (NetChat.IP_LOGIN, NetChat.PORT_LOGIN);
		(NetChat.IP_LOGIN, NetChat.PORT_LOGIN) = ("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
		NetChat chat = new GameObject().AddComponent<NetChat>();
		Assert.True(chat.Connect());
		(NetChat.IP_LOGIN, NetChat.PORT_LOGIN) = at;
		using Socket peer = listener.AcceptSocket();
		listener.Stop();
		// "hello there" is split over two sends 300 ms apart, so the client gets the line in two
		// reads and must join them, cutting lines only at '\n'.
		peer.Send(System.Text.Encoding.UTF8.GetBytes("B|Kim|hel"));
		Thread.Sleep(300);
		peer.Send(System.Text.Encoding.UTF8.GetBytes("lo there\nB|Lee|hi\n"));
		Thread.Sleep(300);
		// Each get_ReceiveData call returns one whole line split on '|', in arrival order, and
		// null once no line is left.
		Assert.Equal(new[] { "B", "Kim", "hello there" }, chat.get_ReceiveData());
		Assert.Equal(new[] { "B", "Lee", "hi" }, chat.get_ReceiveData());
		Assert.Null(chat.get_ReceiveData());
		peer.Shutdown(SocketShutdown.Both);
		// After the peer shuts down, isConnect is polled for up to 3 seconds until it leaves 1,
		// and it must end at 0.
		for (var end = DateTime.Now.AddSeconds(3); chat.isConnect() == 1 && DateTime.Now < end;) Thread.Sleep(50);
		Assert.Equal(0, chat.isConnect());
	}

	// A room info packet (0x92) as ST_ROOM.init_Data reads it.
	static byte[] RoomInfo(int id, int type, int map, int master, int[] users, int[] status, int mode, int hide)
	{
		// Offsets: id at 0, type byte at 4, map byte at 6, master at 7, user ids as ints from 11
		// with one status byte each from 35, mode at 45, hide at 86.
		var d = new byte[90];
		Net.writeInt(d, 0, id);
		d[4] = (byte)type;
		d[6] = (byte)map;
		Net.writeInt(d, 7, master);
		for (int i = 0; i < users.Length; i++) { Net.writeInt(d, 11 + i * 4, users[i]); d[35 + i] = (byte)status[i]; }
		d[45] = (byte)mode;
		Net.writeInt(d, 86, hide);
		return d;
	}

	/// <summary>
	/// get_StartError is not public, so reflection calls it on UI_Room.instance; a null result
	/// means the start is allowed.
	/// </summary>
	static string StartError() =>
		(string)typeof(UI_Room).GetMethod("get_StartError", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(UI_Room.instance, null);

	[Fact]
	public void TheRoomInfoSetsSlotsTeamsAndStatusAndTheStartIsRefusedByTheRoomsRules()
	{
		ST_ROOM room = UserData.instance.room_data;
		// room_data is shared singleton state, so init clears it first; slot 2 is then given an id
		// that the packet does not hold.
		room.init();
		room.player[2].id = 1003;
		room.init_Data(RoomInfo(7, ST_ROOM.TYPE_TEAM, 105, 1002, new[] { 1001, 1002 }, new[] { 5, 4 }, ST_ROOM.MODE_SNIPER, 3));
		// The hide value 3 written to the packet reads back as 1.
		Assert.Equal((7, 2, 105, 1002, 1, ST_ROOM.MODE_SNIPER), (room.ID, room.TYPE, room.MAP, room.master, room.hide, room.MODE));
		Assert.Equal(0, room.player[2].id);	// no longer in the room
		// Teams follow the slots: 1001 in slot 0 is team 1, 1002 in slot 1 is team 2, and an id
		// not in the room gives -1.
		Assert.Equal((1, 2, -1), (room.get_Team(1001), room.get_Team(1002), room.get_Team(1003)));
		// Both players count as in the room, but only one of the two statuses, 5 and 4, counts as
		// in the game.
		Assert.Equal((2, 1, 4), (room.get_CountRoomPlayers(), room.get_CountGamePlayers(), room.get_PlayerStatus(1002)));

		// a sniper room needs a sniper rifle; the master of a practice room starts it alone; melee needs nothing
		UserData.instance.my_data.id = 1001;
		// The player is 1001 with every weapon slot cleared, so it holds no rifle the sniper room
		// needs.
		System.Array.Clear(UserData.instance.my_data.wlist);
		Assert.Equal("MODE_SNIPER", StartError());
		room.init_Data(RoomInfo(7, ST_ROOM.TYPE_PRACTICE, 0, 1001, new[] { 1001, 1002 }, new[] { 0, 0 }, ST_ROOM.MODE_KNIFE, 0));
		Assert.Equal("PRACTICE_START", StartError());
		room.master = 1002;
		// This is the same practice room, but 1001 is no longer its master.
		Assert.Equal("PRACTICE_READY", StartError());
		room.init_Data(RoomInfo(7, ST_ROOM.TYPE_SINGLE, 0, 1001, new[] { 1001, 1002 }, new[] { 0, 0 }, ST_ROOM.MODE_KNIFE, 0));
		// A single-type knife room has no rule that blocks the start.
		Assert.Null(StartError());
	}
}
