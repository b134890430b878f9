// Friends, letters, clan, ranking and the ID card (issue #10), and the rules they rest on.
using UnityEngine;
using Xunit;
using static Client;

/// <summary>
/// Each fact drives scripted clients through the lobby UI against one Server and checks their
/// `show` snapshots as text. The last two facts call the clan record and the input check directly,
/// with no server. In the scripted facts, `InTurn` returns one output per client, in the order the
/// clients are listed. `Show(x, n)` picks the n-th snapshot of output x, counting `show` commands
/// from one.
/// </summary>
public class SocialTests
{
	[Fact]
	public void FriendsAreListedAddedByNameAndByIdDetailedDeletedAndInvitedOnFacebook()
	{
		using var server = new Server();
		// GAME_FRIENDS names fr3, a client that never runs here, as the friend to list. fr1 only
		// waits long enough to stay signed in, so fr2 finds it online when adding it.
		string[] o = InTurn(server, new Dictionary<string, string> { ["GAME_FRIENDS"] = "fr3" },
			("fr1", Lobby + "wait 18"),
			("fr2", Lobby + @"call lobby_lobby(Clone)/script btn_Friend
				wait 1
				show
				press info_friend(Clone)/script/scroll_kakao/prefab_friend(Clone)/btn_select
				press popup(Clone)/script/yes
				wait 1
				show
				call info_friend(Clone)/script btn_Friend
				wait 1
				press info_friend(Clone)/script/scroll_friend/prefab_friend_add(Clone)/btn_add
				type info_friend_add(Clone)/script/textfiled Guest1002
				call info_friend_add(Clone)/script btn_Ok
				wait 1
				show
				press popup(Clone)/script/btn_ok
				press info_friend(Clone)/script/scroll_friend/prefab_friend_add(Clone)/btn_add
				type info_friend_add(Clone)/script/textfiled Guest1001
				call info_friend_add(Clone)/script btn_Ok
				wait 2
				show
				press info_friend(Clone)/script/scroll_friend/prefab_friend(Clone)/btn
				wait 1
				show
				call lobby_idcard(Clone)/script btn_Exit
				press info_friend(Clone)/script/scroll_friend/prefab_friend(Clone)/btn_select
				press popup(Clone)/script/yes
				wait 1
				show
				call info_friend(Clone)/script btn_Exit
				call lobby_lobby(Clone)/script btn_Ranking
				wait 1
				call info_rank(Clone)/script btn_ListUser
				wait 1
				press info_rank(Clone)/script/list_user/item_player(Clone)#0/btn
				call info_rank(Clone)/script btn_ItemUser
				wait 1
				call lobby_idcard(Clone)/script btn_Friend
				wait 1
				show"));
		// fr2 signs in second and is Guest1002, which is why typing Guest1002 into the add box
		// triggers the self-add refusal.
		string a = o[1];
		// The Facebook tab: the friend of the sign-in stand-in who does not play yet, invited for the reward
		Assert.Matches(@"scroll_kakao/prefab_friend\(Clone\)/script/kakao_name: Tester \d{4}\n", Show(a, 1));
		// Pressing select on the Facebook row and confirming opens the app-request dialog, and the
		// 100SP reward message follows in the second snapshot.
		Assert.Contains("Facebook dialog apprequests", a);
		Assert.Contains("MessageError(Clone)/script/txt: 100SP", Show(a, 2));
		Assert.Contains("msg_info: You can't register yourself as a friend.", Show(a, 3));
		string added = Show(a, 4);
		Assert.Contains("scroll_friend/prefab_friend(Clone)/script/text_name: Guest1001\n", added);
		// The negative lookahead accepts any state word except Logout, so fr1, still waiting in
		// the lobby, must show as present.
		Assert.Matches(@"scroll_friend/prefab_friend\(Clone\)/script/text_state: (?!Logout)\S", added);
		Assert.Contains("lobby_idcard(Clone)/script/str_codename: Guest1001\n", Show(a, 5));
		// The sixth snapshot follows the confirmed delete, so Guest1001 must be gone from the
		// friend list.
		Assert.DoesNotContain("text_name: Guest1001", Show(a, 6));
		// The last snapshot comes from the ID card opened through the ranking list's first row.
		// Its Friend button adds that player again and reports the add.
		Assert.Contains("MessageError(Clone)/script/txt: He/she's been added to your friends list.", Show(a, 7));
		// The pattern only fixes order: a 101 reply tagged 21 must come before a 98 line, followed
		// by a second 101 (21). Any lines may sit between them.
		Assert.Matches(@"<- 101 \(21\)[\s\S]*<- 98 [\s\S]*<- 101 \(21\)", server.Log);
	}

	[Fact]
	public void AnSpLetterIsSeenUnreadInTheLobbyReadTakenAndDeleted()
	{
		using var server = new Server();
		// le1 waits 13 seconds before opening anything, so le2's gift letter is already stored
		// when le1 checks the lobby's unread count.
		string[] o = InTurn(server, null,
			("le1", Lobby + @"wait 13
				call lobby_lobby(Clone)/script btn_Info
				call info_idcard(Clone)/script btn_Exit
				wait 1
				show
				call lobby_lobby(Clone)/script btn_Letter
				wait 1
				press info_letter(Clone)/script/list/item(Clone)/btn
				call info_letter(Clone)/script btn_List
				wait 1
				show
				call info_letter_detail(Clone)/script btn_Receipt
				wait 1
				show
				call info_letter_detail(Clone)/script btn_Delete
				press popup(Clone)/script/yes
				wait 1
				show
				call info_letter(Clone)/script btn_Exit
				call lobby_lobby(Clone)/script btn_Info
				wait 1
				show"),
			("le2", Lobby + @"call lobby_lobby(Clone)/script btn_Letter
				wait 1
				call info_letter(Clone)/script btn_Write
				type info_letter_write(Clone)/script/input_name Guest1001
				call info_letter_write(Clone)/script set_Done
				call info_letter_write(Clone)/script btn_Ok
				show
				press popup(Clone)/script/btn_ok
				call info_letter_write(Clone)/script btn_Exit
				call info_letter(Clone)/script btn_Gift
				type info_letter_gift(Clone)/script/t_field Guest1001
				press info_letter_gift(Clone)/script/5
				press info_letter_gift(Clone)/script/0
				press info_letter_gift(Clone)/script/0
				call info_letter_gift(Clone)/script btn_Ok
				wait 1
				show
				call info_letter(Clone)/script btn_Gift
				type info_letter_gift(Clone)/script/t_field Guest1001
				call info_letter(Clone)/script btn_Exit
				call lobby_lobby(Clone)/script btn_Info
				wait 1
				show"));
		// le1 is Guest1001 and receives; le2 is Guest1002 and sends.
		string b = o[0], a = o[1];
		// The first letter is sent with a recipient but no body, so it is refused with this popup.
		Assert.Contains("popup(Clone)/script/msg_info: Enter message.", Show(a, 1));
		Assert.Contains("MessageError(Clone)/script/txt: Message delivered.", Show(a, 2));
		// Pressing 5, 0, 0 enters 500 SP. From the 10000 SP start seen in the ID card fact, le2
		// ends at 9450, so 550 SP leave the sender for a 500 SP gift.
		Assert.Contains("info_idcard(Clone)/script/txt_sp: 9450\n", Show(a, 3));
		// the gift panel went with the mailbox
		Assert.DoesNotContain("info_letter_gift", Show(a, 3));
		// Before opening the mailbox, le1's lobby shows one unread letter.
		Assert.Contains("lobby_lobby(Clone)/script/txt_msgs: (1)\n", Show(b, 1));
		string read = Show(b, 2);
		Assert.Contains("info_letter_detail(Clone)/script/txt_info: You have SP from Guest1002.\n", read);
		Assert.Contains("info_letter_detail(Clone)/script/txt_attach: Received 500 SP\n", read);
		Assert.Contains("MessageError(Clone)/script/txt: SP accepted.", Show(b, 3));
		Assert.Contains("MessageError(Clone)/script/txt: Message deleted.", Show(b, 4));
		// After the only letter is deleted, the list has no items left.
		Assert.DoesNotContain("info_letter(Clone)/script/list/", Show(b, 4));
		string card = Show(b, 5);
		// With the letter read and deleted, the unread count disappears. The balance is 10000 plus
		// the 500 received.
		Assert.DoesNotContain("txt_msgs: (", card);
		Assert.Contains("info_idcard(Clone)/script/txt_sp: 10500\n", card);
	}

	[Fact]
	public void AClanIsFoundedChangedJoinedByLetterManagedAndDisbanded()
	{
		using var server = new Server();
		// `join` is the shared script for cl1 and cl2. It opens the first letter (the clan
		// invite), accepts it, shows the result and then the clan panel. It ends with a newline so
		// more commands can be appended.
		const string join = @"call lobby_lobby(Clone)/script btn_Letter
				wait 1
				press info_letter(Clone)/script/list/item(Clone)/btn
				call info_letter(Clone)/script btn_List
				wait 1
				call info_letter_detail(Clone)/script btn_Receipt
				wait 1
				show
				call info_letter_detail(Clone)/script btn_Exit
				call info_letter(Clone)/script btn_Exit
				call lobby_lobby(Clone)/script btn_Guild
				wait 1
				show
				";
		// cl3 (Guest1003) founds and runs the clan. cl2 waits until cl3 has renamed its clan to
		// Bravo, then tries that name. cl1 waits 26 seconds, so it accepts its invite only after
		// cl3 has read the member list.
		string[] o = InTurn(server, null,
			("cl1", Lobby + "wait 26\n" + join + @"call info_guild(Clone)/script btn_Destroy
				call info_guild_destroy(Clone)/script btn_Destroy
				press popup(Clone)/script/yes
				wait 1
				show"),
			("cl2", Lobby + @"wait 14
				call lobby_lobby(Clone)/script btn_Guild
				type info_guild_none(Clone)/script/input_name Bravo
				call info_guild_none(Clone)/script btn_Send
				wait 1
				show
				press popup(Clone)/script/btn_ok
				call info_guild_none(Clone)/script btn_Exit
				wait 6
				" + join + "wait 6"),
			("cl3", Lobby + @"call lobby_lobby(Clone)/script btn_Guild
				wait 0.5
				show
				type info_guild_none(Clone)/script/input_name Alpha
				call info_guild_none(Clone)/script btn_Send
				wait 2
				call info_guild_detail(Clone)/script btn_ClanRename
				type info_guild_rename(Clone)/script/textfiled Bravo
				call info_guild_rename(Clone)/script btn_Ok
				wait 1
				show
				type info_guild_detail(Clone)/script/input_info We play at night.
				call info_guild_detail(Clone)/script btn_Info
				wait 0.5
				call info_guild_detail(Clone)/script btn_Add
				call info_guild_detail_add(Clone)/script btn_Ok
				wait 0.5
				call info_guild(Clone)/script btn_Clan
				press info_guild_mark(Clone)/script/list_part1/item_part1(Clone)/btn
				call info_guild_mark(Clone)/script btn_part1
				call info_guild_mark(Clone)/script btn_Ok
				wait 1
				show
				call info_guild(Clone)/script btn_Board
				wait 1
				type info_guild_board(Clone)/script/input_board_new Hello clan
				call info_guild_board(Clone)/script btn_New
				wait 1
				show
				call info_guild(Clone)/script btn_Exit
				call lobby_lobby(Clone)/script btn_Ranking
				wait 1
				call info_rank(Clone)/script btn_ListUser
				wait 1
				press info_rank(Clone)/script/list_user/item_player(Clone)#0/btn
				call info_rank(Clone)/script btn_ItemUser
				wait 1
				call lobby_idcard(Clone)/script btn_ClanInvite
				press info_rank(Clone)/script/list_user/item_player(Clone)#1/btn
				call info_rank(Clone)/script btn_ItemUser
				wait 1
				call lobby_idcard(Clone)/script btn_ClanInvite
				wait 13
				call info_rank(Clone)/script btn_Exit
				call lobby_lobby(Clone)/script btn_Guild
				wait 1
				call info_guild(Clone)/script btn_List
				wait 1
				show
				press info_guild_list(Clone)/script/_list/prefab(Clone)/btn_click
				call info_guild_list(Clone)/script btn_List
				call info_guild_list_class(Clone)/script btn_Manager
				wait 1
				show
				press info_guild_list(Clone)/script/_list/prefab(Clone)/btn_click
				call info_guild_list(Clone)/script btn_List
				call info_guild_list_class(Clone)/script btn_Normal
				wait 1
				show
				press info_guild_list(Clone)/script/_list/prefab(Clone)/btn_click
				call info_guild_list(Clone)/script btn_List
				call info_guild_list_class(Clone)/script btn_Release
				press popup(Clone)/script/yes
				wait 1
				show
				call info_guild(Clone)/script btn_Destroy
				call info_guild_destroy(Clone)/script btn_Destroy
				press popup(Clone)/script/yes
				wait 1
				show"));
		// The outputs are listed in client order, so o[2] is the founder.
		string c = o[0], b = o[1], a = o[2];
		Assert.Contains("info_guild_none(Clone)/script/txt_price: 3000\n", Show(a, 1));
		Assert.Contains("info_guild_detail(Clone)/script/txt_name: Bravo\n", Show(a, 2));
		string changed = Show(a, 3);
		Assert.Contains("info_guild_detail(Clone)/script/input_info: We play at night.\n", changed);
		// `btn_Add` raises the member cap. The ranking fact's fresh clan shows 1 / 10, and here it
		// is 1 / 11.
		Assert.Contains("info_guild_detail(Clone)/script/txt_user: 1 / 11\n", changed);
		Assert.Contains("info_guild_detail(Clone)/script/txt_master: Guest1003\n", changed);
		Assert.Contains("MessageError(Clone)/script/txt: The clanmark has been changed.", changed);
		Assert.Contains("info_guild_board(Clone)/script/list/prefab(Clone)/script/txt_msg: Hello clan\n", Show(a, 4));
		// Bravo already belongs to cl3's renamed clan, so cl2's attempt fails.
		Assert.Contains("msg_info: The clan name is already taken.", Show(b, 1));
		// Each tuple pairs a joiner's output with the number of its first join snapshot. b's count
		// starts at 2 because its failed founding used snapshot 1.
		foreach (var (m, n) in new[] { (b, 2), (c, 1) })
		{
			Assert.Contains("MessageError(Clone)/script/txt: You are a member of the clan.", Show(m, n));
			Assert.Contains("info_guild_detail(Clone)/script/txt_name: Bravo\n", Show(m, n + 1));
		}
		// cl1's final snapshot, after its own destroy step, is the no-clan panel again.
		Assert.Contains("info_guild_none(Clone)/script/txt_price: 3000\n", Show(c, 3));
		// The row has no #0 suffix, so the list holds one row besides the master: Guest1002.
		// Guest1001 has not accepted yet.
		string members = Show(a, 5);
		Assert.Contains("_list/prefab(Clone)/script/txt_codename: Guest1002\n", members);
		Assert.DoesNotContain("Guest1001", members);
		Assert.Contains("_list/prefab(Clone)/script/txt_class: Manager\n", Show(a, 6));
		Assert.Contains("_list/prefab(Clone)/script/txt_class: Member\n", Show(a, 7));
		// After release, the list is empty.
		Assert.DoesNotContain("_list/prefab(Clone)", Show(a, 8));
		// cl3 started with 10000 SP and ends with 4500. The 3000 founding price is part of the
		// 5500 spent.
		Assert.Contains("info_guild_none(Clone)/script/txt_sp: 4500\n", Show(a, 9));
	}

	[Fact]
	public void UsersAndClansAreRankedWithTheirCardsAndDetails()
	{
		using var server = new Server();
		// GAME_FRIENDS names ra1, so ra2's friend tab lists it. ra1 founds Alpha and becomes the
		// top-ranked user.
		string[] o = InTurn(server, new Dictionary<string, string> { ["GAME_FRIENDS"] = "ra1" },
			("ra1", Lobby + @"call lobby_lobby(Clone)/script btn_Guild
				type info_guild_none(Clone)/script/input_name Alpha
				call info_guild_none(Clone)/script btn_Send
				wait 2"),
			("ra2", Lobby + @"call lobby_lobby(Clone)/script btn_Ranking
				wait 1
				show
				call info_rank(Clone)/script btn_ListUser
				wait 1
				show
				press info_rank(Clone)/script/list_user/item_player(Clone)#0/btn
				call info_rank(Clone)/script btn_ItemUser
				wait 1
				show
				call lobby_idcard(Clone)/script btn_Exit
				call info_rank(Clone)/script btn_ListClan
				wait 1
				press info_rank(Clone)/script/list_clan/item_clan(Clone)/btn
				call info_rank(Clone)/script btn_ItemClan
				wait 1
				show"));
		string a = o[1];
		string friends = Show(a, 1);
		// Both friend rows are checked: #0 and the unsuffixed one. Only the shared Guest100 prefix
		// is matched.
		Assert.Contains("list_kakao/item_kakao(Clone)#0/script/txt_codename: Guest100", friends);
		Assert.Contains("list_kakao/item_kakao(Clone)/script/txt_codename: Guest100", friends);
		string users = Show(a, 2);
		// Guest1001 ranks first and carries its clan name, and Guest1002 ranks second.
		Assert.Contains("list_user/item_player(Clone)#0/script/str_no: 1\n", users);
		Assert.Contains("list_user/item_player(Clone)#0/script/txt_codename: Guest1001\n", users);
		Assert.Contains("list_user/item_player(Clone)#0/script/txt_clan: Alpha\n", users);
		Assert.Contains("list_user/item_player(Clone)/script/str_no: 2\n", users);
		Assert.Contains("list_user/item_player(Clone)/script/txt_codename: Guest1002\n", users);
		string detail = Show(a, 3);
		Assert.Contains("lobby_idcard(Clone)/script/str_codename: Guest1001\n", detail);
		Assert.Contains("lobby_idcard(Clone)/script/str_clan: Alpha\n", detail);
		Assert.Contains("lobby_idcard(Clone)/script/str_ranking: 1\n", detail);
		string card = Show(a, 4);
		Assert.Contains("list_clan/item_clan(Clone)/script/str_codename: Alpha\n", card);
		Assert.Contains("info_rank_clancard(Clone)/script/txt_name: Alpha\n", card);
		Assert.Contains("info_rank_clancard(Clone)/script/txt_master: Guest1001\n", card);
		// The clan card opened from the clan list shows the new clan's master, one member against
		// the default cap of 10, and rank 1.
		Assert.Contains("info_rank_clancard(Clone)/script/txt_user: 1 / 10\n", card);
		Assert.Contains("info_rank_clancard(Clone)/script/txt_rank: 1\n", card);
	}

	[Fact]
	public void TheIdCardShowsTheOwnRecordRankAndItems()
	{
		using var server = new Server();
		// The client is reset before a lone run, so it signs in fresh as Guest1001 with the 10000
		// SP start and no clan or record.
		Client.Reset("id1");
		string o = Client.Run("id1", Lobby + @"call lobby_lobby(Clone)/script btn_Info
			wait 1
			press info_idcard(Clone)/script/_Info_Idcard_Item/hp/btn
			show");
		string card = Show(o, 1);
		// A new account shows no kills or deaths (0.000), a 0% win rate, no items, and clan ---.
		// Pressing the HP item fills in its description.
		foreach (string line in new[] { "str_codename: Guest1001", "str_rank: Trainee", "str_clan: ---", "str_win_point: 0%",
			"str_kill_death: 0.000", "str_ranking: 1", "txt_sp: 10000", "txt_item_hp: 0", "_Info_Idcard_Item/txt_item_info: HP goes up." })
			Assert.Contains("info_idcard(Clone)/script/" + line + "\n", card);
	}

	// The clan's record from the detail reply (177): the master is the first member, inviters are the master and managers.
	[Fact]
	public void TheClanRecordComesFromTheDetailReply()
	{
		// The reply buffer is built by hand. Seven ints sit at the start, with the three mark
		// bytes placed after the fifth int. Then come three 20-byte name fields starting at
		// offsets 28, 48 and 68. Member pairs of (id, class) start at offset 268, eight bytes
		// apart.
		var d = new byte[668];
		// `BitConverter` writes in the machine's byte order, so the test pairs with a reader that
		// uses the same order.
		void I(int o, int v) => BitConverter.GetBytes(v).CopyTo(d, o);
		// The values line up with the assertion below: id 7, rank 2, point 150, win 3, lose 1,
		// marks 4/5/6, and a member cap of 12.
		I(0, 7); I(4, 2); I(8, 150); I(12, 3); I(16, 1); d[20] = 4; d[21] = 5; d[22] = 6; I(24, 12);
		System.Text.Encoding.UTF8.GetBytes("Alpha").CopyTo(d, 28);
		System.Text.Encoding.UTF8.GetBytes("Kim").CopyTo(d, 48);
		System.Text.Encoding.UTF8.GetBytes("Hi").CopyTo(d, 68);
		int[][] members = { new[] { 1001, 1 }, new[] { 1002, 2 }, new[] { 1003, 3 } };
		// Three members are written: 1001 with class 1, 1002 with class 2, and 1003 with class 3.
		// Every later slot stays zero.
		for (int i = 0; i < members.Length; i++) { I(268 + i * 8, members[i][0]); I(272 + i * 8, members[i][1]); }
		var clan = new GameObject().AddComponent<ST_GUILD>();
		// Before any reply arrives, no one counts as an inviter.
		Assert.False(clan.is_ClanInviter(1001));
		clan.set_ClanInfo(d);
		Assert.Equal((7, 2, 150, 3, 1, 12), (clan.id, clan.rank, clan.point, clan.win, clan.lose, clan.member_max));
		// The mark has four slots, but only three bytes were written, so the fourth reads 0.
		Assert.Equal(new[] { 4, 5, 6, 0 }, clan.mark);
		Assert.Equal(("Alpha", "Kim", "Hi"), (clan.name_clan, clan.name_master, clan.notice));
		// `member_now` is 3, matching the three members written.
		Assert.Equal(3, clan.member_now);
		Assert.True(clan.is_Master(1001));
		Assert.False(clan.is_Master(1002));
		// Class 2 can invite but is not master; class 3 can do neither. The id 1004 was never
		// written, so it gets CLASS_NONE.
		Assert.True(clan.is_ClanInviter(1002));
		Assert.False(clan.is_ClanInviter(1003));
		Assert.Equal(ST_GUILD.CLASS_NONE, clan.get_Class(1004));
		// A null reply clears the record, so the former master loses invite rights.
		clan.set_ClanInfo(null);
		Assert.False(clan.is_ClanInviter(1001));
	}

	// Names, codenames and letters are limited in width: a Hangul letter counts as two.
	[Fact]
	public void InputLimitsCountAHangulLetterAsTwo()
	{
		// Null and the empty string both give EMPTY rather than a length.
		Assert.Equal(UI_Util.EMPTY, UI_Util.check_StringLen("", 6));
		Assert.Equal(UI_Util.EMPTY, UI_Util.check_StringLen(null, 6));
		Assert.Equal(UI_Util.NORMAL, UI_Util.check_StringLen("Alpha6", 6));
		Assert.Equal(UI_Util.OVER, UI_Util.check_StringLen("Alpha67", 6));
		// Three Hangul letters count 3 × 2 = 6, which fits the limit of 6. Adding one Latin letter
		// makes 7, which is OVER. The same applies to "Alpha6" (6) and "Alpha67" (7).
		Assert.Equal(UI_Util.NORMAL, UI_Util.check_StringLen("클랜명", 6));
		Assert.Equal(UI_Util.OVER, UI_Util.check_StringLen("클랜명a", 6));
	}
}
