// Playing a match (issue #8): two players from the room to the result and back; and the result board's ranking and point rules.
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MatchTests
{
	// From the start to the lobby of the first channel; the first entry's tutorial offer is declined; both go on together.
	const string Lobby = @"
		wait 4
		call Menu_Title btn_Kakao
		wait 1
		call Menu_Title btn_Press
		wait 3
		press lobby_channel(Clone)/script/list/0
		wait 3
		press popup(Clone)/script/no
		wait 1.5
		sync
		";

	// The master: makes a room, starts, strafes out of the other's sight and back, dies, sees the result,
	// looks at the other's card in the room and starts again.
	const string Master = Lobby + @"
		call lobby_lobby(Clone)/script btn_QuickMake
		call lobby_makeroom(Clone)/script btn_Make
		wait 4
		show
		call lobby_room(Clone)/script btn_Start
		wait 0.5
		show
		wait 0.4
		show
		wait 0.4
		show
		wait 0.4
		show
		wait 0.4
		show
		wait 0.9
		stick play(Clone)/script/joystick_l 1 0
		wait 1
		stick play(Clone)/script/joystick_l 0 0
		wait 3
		stick play(Clone)/script/joystick_l -1 0
		wait 1
		stick play(Clone)/script/joystick_l 0 0
		wait 4
		show
		wait 7.5
		show
		wait 5
		press lobby_room(Clone)/1
		wait 0.3
		show
		call lobby_idcard(Clone)/script btn_Exit
		call lobby_room(Clone)/script btn_Start
		wait 5";

	// The other: joins, watches the master go and come back, aims off and on, fires, reloads, changes weapon,
	// throws a grenade, sees the result, looks at the master's card, and leaves the second match.
	const string Other = Lobby + @"
		wait 1
		call lobby_lobby(Clone)/script btn_Quick
		wait 2.5
		show
		wait 6
		show
		wait 4
		show
		stick play(Clone)/script/joystick_r 1 0
		stick play(Clone)/script/joystick_r 1 0
		stick play(Clone)/script/joystick_r 1 0
		stick play(Clone)/script/joystick_r 0 0
		show
		stick play(Clone)/script/joystick_r -1 0
		stick play(Clone)/script/joystick_r -1 0
		stick play(Clone)/script/joystick_r -1 0
		stick play(Clone)/script/joystick_r 0 0
		wait 0.2
		press play(Clone)/script/btn_shot
		wait 0.25
		press play(Clone)/script/btn_shot
		wait 0.25
		press play(Clone)/script/btn_shot
		wait 0.25
		press play(Clone)/script/btn_shot
		wait 0.25
		press play(Clone)/script/btn_shot
		wait 0.25
		press play(Clone)/script/btn_shot
		wait 0.25
		press play(Clone)/script/btn_shot
		wait 0.5
		show
		press play(Clone)/script/btn_weapon1
		wait 1.2
		show
		press play(Clone)/script/btn_weapon2
		call play(Clone)/script set_GrenadeFire
		wait 1.2
		call play(Clone)/script btn_Score
		show
		wait 5
		show
		wait 4.5
		press lobby_room(Clone)/0
		wait 0.3
		show
		call lobby_idcard(Clone)/script btn_Exit
		wait 3.5
		call play(Clone)/script btn_Option
		call play_option(Clone)/script btn_Exit
		press popup(Clone)/script/yes
		wait 1
		show";

	// The output of each `show` in turn.
	static string[] Shows(string log) => Regex.Split(log, @"^(?=> )", RegexOptions.Multiline).Where(x => x.StartsWith("> show")).ToArray();

	[Fact]
	public void TwoPlayersPlayAMatchFromTheRoomToTheResultAndBack()
	{
		using var server = new Server(new() { ["GAME_CONFIG_PLAY_TIME"] = "15", ["GAME_START_SCORE"] = "1100" });
		Client.Reset("match-a");
		Client.Reset("match-b");
		string[] o = Client.Run(("match-a", Master), ("match-b", Other));
		string[] a = Shows(o[0]), b = Shows(o[1]);
		Assert.DoesNotContain("Exception", o[0].Substring(o[0].IndexOf("btn_Start")) + o[1].Substring(o[1].IndexOf("btn_Quick")));
		string me = Regex.Match(a[0], @"lobby_room\(Clone\)/0/input_codename: (\S+)").Groups[1].Value;
		string him = Regex.Match(a[0], @"lobby_room\(Clone\)/1/input_codename: (\S+)").Groups[1].Value;
		Assert.NotEqual("", me);
		Assert.NotEqual("", him);

		// both loaded and spawned: the ready screen shows both complete
		Assert.Contains(a[1..6], s => s.Contains("play_ready(Clone)/0/input_preparation: COMPLETE")
			&& s.Contains("play_ready(Clone)/1/input_preparation: COMPLETE") && s.Contains("play(Clone)/script/btn_hp: 100"));
		a = a[..1].Concat(a[5..]).ToArray();
		// the other sees the master's moves through PK_PLAY: away from his sight line, then back in it
		Assert.Contains("<- 64 (46)", server.Log);
		Assert.DoesNotContain("ray_text:", b[1]);
		Assert.Contains("play(Clone)/script/ray_text: " + me, b[2]);
		// aiming off with the right stick loses him, aiming back finds him
		Assert.DoesNotContain("ray_text:", b[3]);
		Assert.Contains("play(Clone)/script/ray_text: " + me, b[4]);
		// the shots kill the master: his screen, his board and the other's board count it
		string kill = @"message\(Clone\)/script/text_A: .*" + him + @".*\[#ff0000\]" + me;
		Assert.Matches(kill, b[4]);
		Assert.Matches(kill, a[2]);
		Assert.Contains("<- 50 (33)", server.Log);	// the shooter's hit (sub-type 20)
		Assert.Contains("<- 50 (17)", server.Log);	// the victim's kill report (sub-type 0)
		Assert.Contains("play(Clone)/script/btn_hp: 0", a[2]);
		Assert.Contains("counter(Clone)/script/txt_count:", a[2]);
		Assert.Contains("play_result(Clone)/script/0/codename: " + him, a[2]);
		Assert.Contains("play_result(Clone)/script/0/kill: 1", a[2]);
		Assert.Contains("play_result(Clone)/script/1/death: 1", a[2]);
		Assert.Contains("play_result(Clone)/script/0/codename: " + him, b[6]);
		Assert.Contains("play_result(Clone)/script/0/kill: 1", b[6]);
		// the rifle fired, reloads from its reserve; then the pistol, and one grenade fewer
		int clip = int.Parse(Regex.Match(b[4], @"txt_info_left\[0\]: (\d+)").Groups[1].Value);
		Assert.InRange(clip, 20, 28);
		Assert.Contains("txt_info_left[0]: 30", b[5]);
		Assert.Contains("txt_info_right[0]: " + (120 - (30 - clip)), b[5]);
		Assert.Contains("txt_info_left[1]: 12", b[6]);
		Assert.Contains("play(Clone)/script/btn_grenade: 1", b[6]);

		// time up: the result page with what the server computed from 147 (win: 100 x 2 players)
		Assert.Contains("play_resultpage(Clone)/script/txt_result: YOU LOSE", a[3]);
		Assert.Contains("play_resultpage(Clone)/script/txt_result: YOU WIN", b[7]);
		Assert.Matches(@"point = 200  play = \d+  bonus = \d+", o[1]);
		Assert.Contains("point = 0  play = ", o[0]);
		// the winner's rank rises: reported with 230, the server pays and the card shows the new rank
		Assert.Contains("진급을 서버에 보고", o[1]);
		Assert.DoesNotContain("진급을 서버에 보고", o[0]);
		Assert.Contains("<- 230 (4)", server.Log);
		// both back in the room with the new records
		int bonus = int.Parse(Regex.Match(o[1], @"point = 200  play = \d+  bonus = (\d+)").Groups[1].Value);
		Assert.Contains("lobby_idcard(Clone)/script/str_codename: " + him, a[4]);
		Assert.Contains("lobby_idcard(Clone)/script/str_rank: Private", a[4]);
		Assert.Contains("lobby_idcard(Clone)/script/str_kill: 1", a[4]);
		Assert.Contains("lobby_idcard(Clone)/script/str_win: 1", a[4]);
		Assert.Contains("lobby_idcard(Clone)/script/str_score: " + (1100 + bonus), a[4]);
		Assert.Contains("lobby_room(Clone)/1/input_state: WAIT", a[4]);
		Assert.Contains("lobby_idcard(Clone)/script/str_codename: " + me, b[8]);
		Assert.Contains("lobby_idcard(Clone)/script/str_death: 1", b[8]);
		Assert.Contains("lobby_idcard(Clone)/script/str_win_point: 0%", b[8]);

		// leaving the second match mid-way returns to the lobby
		Assert.Contains("lobby_lobby(Clone)/script/room_list/1/script/img_mode: single", b[9]);
		Assert.DoesNotContain("play(Clone)", b[9]);
		Assert.Contains("<- 49 (4)", server.Log);
	}

	// The result board of a room of the given type: slot i holds player 101+i with (kills, deaths, score, in the
	// game); I am slot 0, and my team points are red and blue.
	static UI_Result Board(int type, (int kill, int death, int score, bool playing)[] slots, int red = 0, int blue = 0)
	{
		ST_ROOM room = UserData.instance.room_data;
		room.init();
		room.TYPE = type;
		for (int i = 0; i < slots.Length; i++)
		{
			room.user[i] = 101 + i;
			room.status[i] = slots[i].playing ? 5 : 0;
			ST_PLAYER p = room.player[i];
			p.id = 101 + i;
			p.codename = "P" + i;
			p.score = slots[i].score;
			var info = new GameObject("" + p.id).AddComponent<s_Player_Info>();
			info.CNT_KILL = slots[i].kill;
			info.CNT_DEATH = slots[i].death;
			p.t_player = info.transform;
		}
		UserData.instance.my_data.id = 101;
		if (Main.instance == null) new GameObject("Main").AddComponent<Main>();
		s_Player me = new GameObject().AddComponent<s_Player>();
		me.info = room.player[0].t_player.GetComponent<s_Player_Info>();
		me.info.CNT_TEAM_RED = red;
		me.info.CNT_TEAM_BLUE = blue;
		Main.instance.set_GuiPlayer(me);
		UI_Result.view(false);
		UI_Result.view(true);
		typeof(UI_Result).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(UI_Result.instance, null);
		return UI_Result.instance;
	}

	static string[] Rows(UI_Result r) => r.t_main.Where(t => t.gameObject.active).Select(t => r.codename[Array.IndexOf(r.t_main, t)].Text).ToArray();

	[Fact]
	public void FreeForAllRanksByKillsThenDeathsThenScoreAndOnlyTheFirstWins()
	{
		// out of the game (status not 5): not on the board, not counted
		var r = Board(1, new[] { (2, 1, 500, true), (2, 0, 100, true), (2, 1, 900, true), (9, 0, 0, false), (0, 0, 2000, true) });
		Assert.Equal(new[] { "P1", "P2", "P0", "P4" }, Rows(r));
		Assert.Equal("2", r.kill[2].Text);
		Assert.Equal("1", r.death[2].Text);
		Assert.Equal(2, r.get_Rank());
		Assert.Equal(0, r.get_Win());
		Assert.Equal(0, r.get_GamePoint());
		Assert.Equal(1, r.get_TeamPlayer());
		Assert.Equal(3, r.get_TeamEnemy());

		// first place wins 100 points a player in the game
		r = Board(1, new[] { (3, 1, 500, true), (2, 0, 100, true), (2, 1, 900, true), (9, 0, 0, false), (0, 0, 2000, true) });
		Assert.Equal(new[] { "P0", "P1", "P2", "P4" }, Rows(r));
		Assert.Equal(0, r.get_Rank());
		Assert.Equal(1, r.get_Win());
		Assert.Equal(400, r.get_GamePoint());
	}

	[Fact]
	public void TeamsWinByPointsThenFewerDeathsAndShareTheWinPoints()
	{
		// red (even slots) and blue tie on points; blue died less and wins
		var r = Board(2, new[] { (1, 2, 0, true), (1, 1, 0, true), (2, 1, 0, true), (0, 1, 0, true), (0, 0, 0, true) }, red: 3, blue: 3);
		Assert.Equal(new[] { "P2", "P0", "P4", "P1", "P3" }, Rows(r));
		Assert.Equal("3", r.count_red.Text);
		Assert.Equal(1, r.get_Rank());
		Assert.Equal(0, r.get_Win());
		Assert.Equal(3, r.get_TeamPlayer());
		Assert.Equal(2, r.get_TeamEnemy());
		Assert.Equal(0, r.get_GamePoint());

		// one point more for red: red wins, 150 x 5 players / 3 of us
		r = Board(2, new[] { (1, 2, 0, true), (1, 1, 0, true), (2, 1, 0, true), (0, 1, 0, true), (0, 0, 0, true) }, red: 4, blue: 3);
		Assert.Equal(1, r.get_Win());
		Assert.Equal(250, r.get_GamePoint());
	}
}
