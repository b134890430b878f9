// Options, help, tutorial, notices, quit, push and ads (issue #11).
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Client;

/// <summary>
/// End-to-end tests start a Server, reset a device folder and feed a script to Client.Run, then
/// search the printed output and the server log; the tests after them call the game's classes
/// directly in this process.
/// </summary>
public class MiscTests
{
	/// <summary>
	/// ToLobby leaves the first entry's tutorial offer open for the test to answer; NoTutorial
	/// declines it and ends in a `sync`, which a lone client passes once its earlier commands have
	/// begun, since its Barrier has one participant.
	/// </summary>
	const string ToLobby = Client.ToLobby, NoTutorial = Client.Lobby;

	[Fact]
	public void OptionsAreKeptAcrossARestartAndLogoutReturnsToTheTitle()
	{
		using var server = new Server();
		// Reset runs only before the first of the two runs, so the second run reuses the same data
		// folder and sees the options saved by the first.
		Client.Reset("opt");
		string a = Client.Run("opt", NoTutorial + @"call lobby_lobby(Clone)/script btn_Option
			wait 0.3
			call option_game(Clone)/script/slider_sound set_Value 0.25
			call option_game(Clone)/script/slider_speed set_Value 0.9
			call option_game(Clone)/script btn_Control_Right
			press option_game(Clone)/script/btn_auto_shooting
			call option_game(Clone)/script btn_AutoShooting
			wait 0.2
			call option(Clone)/script btn_Control
			wait 0.2
			show
			call option_btn(Clone)/script btn_Exit
			wait 0.2
			show");
		Assert.Contains("option_btn(Clone)/script/txt_title: Control Setting", a);
		// Last covers the final `show` and all after it, so this proves that btn_Exit closed every
		// option screen.
		Assert.DoesNotContain("option", Last(a));
		string b = Client.Run("opt", NoTutorial + @"call lobby_lobby(Clone)/script btn_Option
			wait 0.3
			show
			call option(Clone)/script btn_Kakao
			wait 0.3
			call option_kakao(Clone)/script btn_Logout
			press popup(Clone)/script/yes
			wait 1
			show");
		// Starts at the second run's first `show`, the option screen opened before logging out,
		// where the saved values must reappear.
		string options = b.Substring(b.IndexOf("> show"));
		// Each expected line ends in "\n", so a value only matches whole: "slider_sound: 0.25"
		// would not match a printed 0.255.
		foreach (string line in new[] { "slider_sound: 0.25", "slider_speed: 0.9", "img_control: TOP_CLICK", "txt_control: Shooting Type2", "btn_auto_shooting: OFF" })
			Assert.Contains("option_game(Clone)/script/" + line + "\n", options);
		Assert.Contains("Log Out!!!", b);
		Assert.Contains("Menu_Title/txt_touch: Touch the Screen", Last(b));
		Assert.DoesNotContain("lobby_lobby", Last(b));
	}

	[Fact]
	public void HelpShowsItsSevenPagesInItsList()
	{
		using var server = new Server();
		Client.Reset("help");
		string o = Client.Run("help", NoTutorial + @"call lobby_lobby(Clone)/script btn_Help
			wait 0.3
			show
			call help(Clone)/script btn_Exit
			wait 0.2
			show");
		string help = o.Substring(o.IndexOf("> show"));
		Assert.Contains("help(Clone)/tab/title: Help", help);
		string[] titles = { "txtTitle: UI", "txt_moveTitle: Character & Camera move", "txt_weaponTitle: Weapons", "txt_infoTitle: Info",
			"txt_dashTitle: Dash", "txt_letterTitle: Letter", "txt_clanTitle: Clan" };
		// The index pairs each items[i] with its title in order, so a page moved in the list fails
		// the check.
		for (int i = 0; i < titles.Length; i++) Assert.Contains("help(Clone)/script/list/items[" + i + "](Clone)/" + titles[i] + "\n", help);
		Assert.DoesNotContain("help(Clone)", Last(o));
	}

	[Fact]
	public void TheTutorialRoomTakesEveryStepAndPaysItsReward()
	{
		using var server = new Server();
		Client.Reset("tuto");
		string play = "play(Clone)/script";
		// The Repeat calls expand to 40 shots 0.15 s apart and to 80 run presses with no wait
		// between them.
		string o = Client.Run("tuto", ToLobby + @"press popup(Clone)/script/yes
			wait 2
			show
			call lobby_room(Clone)/script btn_Start
			wait 4
			stick " + play + @"/joystick_l 0 1
			wait 1.3
			stick " + play + @"/joystick_l 0 0
			stick " + play + @"/joystick_r 1 0
			wait 0.8
			stick " + play + "/joystick_r 0 0\n"
			+ string.Concat(Enumerable.Repeat("press " + play + "/btn_shot\nwait 0.15\n", 40)) + @"press " + play + @"/btn_weapon1
			wait 1.5
			press " + play + @"/btn_weapon2
			wait 0.5
			call " + play + @" set_GrenadeFire
			wait 1
			press " + play + @"/btn_stand
			wait 0.3
			press " + play + @"/btn_stand
			wait 0.3
			call " + play + @" btn_Jump
			wait 0.3
			stick " + play + "/joystick_l 0 1\n"
			+ string.Concat(Enumerable.Repeat("press " + play + "/btn_run\n", 80)) + @"stick " + play + @"/joystick_l 0 0
			wait 0.3
			call " + play + @" btn_Turn
			wait 0.3
			call " + play + @" btn_Option
			wait 0.3
			call play_option(Clone)/script btn_Option
			wait 0.3
			call option_game(Clone)/script btn_Exit
			call " + play + @" btn_Option
			wait 0.3
			call play_option(Clone)/script btn_Exit
			wait 0.3
			show
			press popup(Clone)/script/yes
			wait 1
			show
			call lobby_lobby(Clone)/script btn_Info
			wait 0.5
			show");
		// shows[0] is everything before the first `show`; shows[n] runs from the n-th `show` to
		// the next one, with the output of the commands between.
		string[] shows = o.Split("> show");
		Assert.Contains("lobby_room(Clone)/script/txt_info: Practice / Normal Mode / MAP 0 / Private", shows[1]);
		Assert.Contains("============ UI OPTION GAME", o);
		foreach (string step in new[] { "move_left", "move_right", "fire", "reload", "change", "throwing", "down", "up", "jump", "run_move", "quick_rotate", "menu", "quit" })
			Assert.Matches(new Regex("tutorial\\(Clone\\)/script/p_" + step + "/(centerpoint/)?txt_tltle: \\S"), shows[2]);
		Assert.Contains("tutorial(Clone)/p_quit(Clone)/centerpoint/txt_tltle: End game", shows[2]);
		// The expected text writes each line break as a backslash and n, matching the message as
		// the `show` output prints it on one line.
		Assert.Contains("popup(Clone)/script/msg_info: " + Language.getStr("TXT_MSG_TUTOR_SUCCESS").Replace("\n", "\\n"), shows[2]);
		Assert.Contains("MessageError(Clone)/script/txt: " + Language.getStr("TXT_MSG_TUTOR_SP_REWARD"), shows[3]);
		Assert.DoesNotContain("tutorial(Clone)", shows[3]);
		Assert.Contains("info_idcard(Clone)/script/txt_sp: 11000\n", shows[4]);
		// Any user id passes, since the folder is fresh and its account number is not fixed.
		Assert.Matches(new Regex(@"u\d+ <- 229 \(0\)"), server.Log);
	}

	[Fact]
	public void NoticesErrorsRatingAndEventReachTheirPopups()
	{
		// This server is disposed before the next one starts; both wait on the same ports, so the
		// second could not start while the first ran.
		using (var closed = new Server(new() { ["GAME_CONFIG_NOTI_SERVER"] = "\"Closed for maintenance.\"" }))
		{
			// No sign-in steps: the notice is expected at start-up, and the OK press should quit
			// the program.
			string s = Client.Run("noti0", "wait 3\nshow\npress popup(Clone)/script/btn_ok\nwait 0.5");
			Assert.Contains("popup(Clone)/script/msg_info: Closed for maintenance.", s);
			Assert.Contains("[Application] Quit", s);
		}
		using var server = new Server(new()
		{
			["GAME_CONFIG_NOTI_SHOP"] = "\"Big sale in the cash shop!\"", ["GAME_CONFIG_NOTI_GAME"] = "\"Double points this weekend!\"",
			["GAME_CONFIG_NOTI_COMENT"] = "true", ["GAME_NOTICE_CHANNEL"] = "Maintenance at 10.",
		});
		Client.Reset("noti");
		// Opens and closes the info card once; the script uses it once before the third `show` and
		// four more times before the fourth.
		string again = "call lobby_lobby(Clone)/script btn_Info\ncall info_idcard(Clone)/script btn_Exit\n";
		string o = Client.Run("noti", ToLobby + @"show
			press popup(Clone)/script/no
			wait 1
			call lobby_comment(Clone)/script btn_Click
			press popup(Clone)/script/yes
			call lobby_thevent(Clone)/script btn_Click
			press popup(Clone)/script/yes
			wait 1
			show
			press popup(Clone)/script/btn_ok
			" + again + "show\npress popup(Clone)/script/no\n" + again + again + again + again + @"show
			press popup(Clone)/script/btn_ok
			call lobby_lobby(Clone)/script btn_Letter
			wait 0.5
			call info_letter(Clone)/script btn_Write
			type info_letter_write(Clone)/script/input_name Nobody
			type info_letter_write(Clone)/script/input_info Hello
			call info_letter_write(Clone)/script set_Done
			call info_letter_write(Clone)/script btn_Ok
			wait 1
			show");
		string[] shows = o.Split("> show");
		Assert.Contains("notice(Clone)/script/txt: Maintenance at 10.", shows[1]);
		// The event page goes to port 8080 of Server.Address, one of the three ports the Server
		// constructor waits on.
		Assert.Contains("[Application] OpenURL http://" + Server.Address + ":8080/evt/20120605.php?VENDER=AN&ID=", o);
		Assert.Contains("popup(Clone)/script/msg_info: No event is running now. Check back soon!", shows[2]);
		Assert.Contains("popup(Clone)/script/msg_info: Big sale in the cash shop!", shows[3]);
		Assert.Contains("popup(Clone)/script/msg_info: Double points this weekend!", shows[4]);
		// The letter to a nonexistent name is expected to come back with error 16 in the popup's
		// title and text.
		Assert.Contains("popup(Clone)/script/msg_title: --INFO--160", shows[5]);
		Assert.Contains("popup(Clone)/script/msg_info: " + Language.getStr("NET_ERR_16"), shows[5]);
	}

	[Fact]
	public void EscapeClosesThePopupThenTheScreensThenAsksToQuit()
	{
		using var server = new Server();
		Client.Reset("esc");
		string o = Client.Run("esc", NoTutorial + @"call lobby_lobby(Clone)/script btn_Letter
			wait 0.5
			call info_letter(Clone)/script btn_Write
			key Escape
			wait 0.2
			show
			key Escape
			wait 0.2
			show
			key Escape
			wait 0.5
			show
			key Escape
			wait 0.2
			show
			call quit(Clone)/script btn_Yes
			wait 0.3");
		// Each Escape is followed by a `show`: the first closes the letter writer, the second the
		// letter screen, the third the lobby, the fourth opens the quit dialog.
		string[] shows = o.Split("> show");
		Assert.DoesNotContain("info_letter_write", shows[1]);
		Assert.Contains("info_letter(Clone)/script/txt_title: Letter", shows[1]);
		Assert.Contains("lobby_lobby(Clone)/script/txt_name", shows[2]);
		Assert.DoesNotContain("info_letter", shows[2]);
		Assert.Contains("lobby_channel(Clone)/script/txt_title", shows[3]);
		Assert.DoesNotContain("quit(Clone)", shows[3]);
		Assert.Contains("quit(Clone)/script/txt_desc: Exit Game?", shows[4]);
		// shows[4] runs to the end of the output, so the quit printed after btn_Yes is found
		// there.
		Assert.Contains("[Application] Quit", shows[4]);
	}

	[Fact]
	public void ThePushIdFromTheDeviceReachesTheServer()
	{
		using var server = new Server();
		Client.Reset("push");
		// Stops on the channel list; the push id must be sent during sign-in alone.
		string o = Client.Run("push", "wait 3\ncall Menu_Title btn_Kakao\nwait 1\ncall Menu_Title btn_Press\nwait 2");
		const string id = "gcm-push-YOUR_GCM_SENDER_ID";
		Assert.Contains("GCMBridge.Regist(currentActivity, YOUR_GCM_SENDER_ID)", o);
		Assert.Contains("ReciveRegist : " + id, o);
		Assert.Contains("[SEND] PK_PUSH = " + id, o);
		// The number in parentheses is built from id.Length, here 27, so the log line must carry
		// exactly this id's length.
		Assert.Matches(new Regex(@"35000 c\d+ u\d+ <- 5 \(" + id.Length + @"\)"), server.Log);
	}

	[Fact]
	public void AdsAskTheDeviceOnlyWhenTheConfigTurnsThemOn()
	{
		const string key = "ca-app-pub-0000000000000000/0000000000";
		string o;
		// Each server lives only for its own run, so the second server can take the same ports.
		using (var on = new Server(new() { ["GAME_CONFIG_SHOWAD"] = "true", ["GAME_CONFIG_ADKEY"] = "\"" + key + "\"" }))
			o = Client.Run("ad1", NoTutorial + "call lobby_lobby(Clone)/script btn_Info\nwait 0.3");
		const string banner = "CallStatic kr.co.solvilor.unityplugin.admob.AdBannerController.";
		Assert.Contains(banner + "tryCreateBanner(currentActivity, " + key + ", , 85)", o);
		// The search starts at "UI_LOBBY START", so only a banner shown after the lobby started
		// counts; IndexOf gives -1 when absent, which fails the check.
		int shown = o.IndexOf(banner + "SetVisible(currentActivity, 0)", o.IndexOf("UI_LOBBY START"));
		Assert.True(shown > 0);
		// The hide must be printed after btn_Info and after the banner was shown.
		Assert.True(o.IndexOf(banner + "SetVisible(currentActivity, 4)", o.IndexOf("btn_Info")) > shown);
		using (var off = new Server())
			o = Client.Run("ad2", "wait 3\ncall Menu_Title btn_Kakao\nwait 1\ncall Menu_Title btn_Press\nwait 2\nshow");
		Assert.Contains("lobby_channel(Clone)", o);
		// With the default config nothing from the banner controller may be printed at all.
		Assert.DoesNotContain("AdBannerController", o);
	}

	// Rules the jobs rest on.

	[Fact]
	public void EscapeTakesTheNewestPopupHandlerFirst()
	{
		var called = new List<string>();
		UI_Main.initDelegate();
		UI_Main.setExit(() => called.Add("screen"));
		UI_Main.setExitPopUp(() => called.Add("a"));
		UI_Main.setExitPopUp(() => called.Add("b"));
		// After handlers a and b and then a null, the list holds a single entry, and calling it
		// records only "a".
		UI_Main.setExitPopUp(null);
		Assert.Single(UI_Main.ExitPopupView);
		UI_Main.ExitPopupView[0]();
		Assert.Equal(new[] { "a" }, called);
		UI_Main.initDelegate();
		Assert.Empty(UI_Main.ExitPopupView);
		Assert.Null(UI_Main.ExitView);
		UI_Main.setExitPopUp(null);
		Assert.Empty(UI_Main.ExitPopupView);
	}

	[Fact]
	public void TutorialStepsAdvanceOnlyInTheirOrder()
	{
		var t = new GameObject().AddComponent<Tutorial>();
		t.IS_TUTO = true;
		t.TUTO_INDEX = Tutorial.T_THROW;
		// While at T_THROW the calls for later steps leave the index unchanged.
		t.check_Stand(1); t.check_Jump(); t.check_Menu();
		Assert.Equal(Tutorial.T_THROW, t.TUTO_INDEX);
		// The grenade moves on to T_DOWN; check_Stand(0) then keeps it there, and check_Stand(1)
		// moves it to T_UP.
		t.check_Grenade();
		t.check_Stand(0);
		Assert.Equal(Tutorial.T_DOWN, t.TUTO_INDEX);
		t.check_Stand(1);
		Assert.Equal(Tutorial.T_UP, t.TUTO_INDEX);
		t.check_Stand(0);
		t.check_Jump();
		Assert.Equal(Tutorial.T_RUN_MOVE, t.TUTO_INDEX);
		t.TUTO_INDEX = Tutorial.T_QUICK_ROTATE;
		t.check_Menu();
		t.check_QTurn(); t.check_Menu();
		Assert.Equal(Tutorial.T_QUIT, t.TUTO_INDEX);
		t.IS_TUTO = false;
		// With IS_TUTO false a matching check leaves the index where it is.
		t.TUTO_INDEX = Tutorial.T_RELOAD;
		t.check_Reload();
		Assert.Equal(Tutorial.T_RELOAD, t.TUTO_INDEX);
	}

	[Fact]
	public void TheBannerFollowsTheConfiguredPlacesAndShowsOnce()
	{
		var log = new StringWriter();
		TextWriter was = Console.Out;
		// The banner calls are printed to Console.Out; capturing it lets the test count them, and
		// the finally block restores it.
		Console.SetOut(log);
		try
		{
			var config = new SPServiceConfig();
			config.setConfig("{\"AN\":{\"SHOWAD\":true,\"ADKEY\":\"k\",\"AD_VAL\":[\"1\",\"3\"]}}", "AN");
			Constant.SERVERCONFIG = config;
			Constant.SHOWAD = false;
			// With SHOWAD false even a configured place prints nothing.
			Constant.showAd(true, 2);
			Assert.Equal("", log.ToString());
			Constant.SHOWAD = true;
			Constant.showAd(true, 0);
			Constant.showAd(true, 4);
			Assert.Equal("", log.ToString());
			// Place 2 is called twice but only one SetVisible 0 is expected, and showAd(false)
			// adds the SetVisible 4.
			Constant.showAd(true, 2);
			Constant.showAd(true, 2);
			Constant.showAd(false);
			string[] calls = log.ToString().Split('\n').Where(l => l.Contains("SetVisible")).ToArray();
			Assert.Equal(2, calls.Length);
			Assert.EndsWith("SetVisible(currentActivity, 0)", calls[0].TrimEnd());
			Assert.EndsWith("SetVisible(currentActivity, 4)", calls[1].TrimEnd());
		}
		finally
		{
			// Resets the shared static flag so the tests that run after this one start with ads
			// off.
			Constant.SHOWAD = false;
			Console.SetOut(was);
		}
	}

	[Fact]
	public void AnEmptyPushIdKeepsTheLastOne()
	{
		// Clears the static code left by earlier tests so the result depends only on the calls
		// below.
		Constant.GCM_CODE = "";
		new GameObject().AddComponent<SolvilorGCM>().CBgcmRegist("id-1");
		solvilorAndroidPush.ReciveRegist("");
		new GameObject().AddComponent<SolvilorGCM>().CBgcmRegist(null);
		Assert.Equal("id-1", SolvilorGCM.getRegistKey());
		Assert.Equal("id-1", Constant.GCM_CODE);
		// No assertion follows: the test fails only if sending an empty id throws.
		UI_Login.send_Push("");
	}

	[Fact]
	public void AServerErrorTextIsMappedOnlyForItsCodes()
	{
		Assert.Equal(Language.getStr("NET_ERR_16"), Net.get_ErrorMsg("#16"));
		Assert.Equal(Language.getStr("NET_ERR_00"), Net.get_ErrorMsg("#0"));
		// Only some "#" codes have a text; an unmapped code or a plain sentence gives null.
		Assert.Null(Net.get_ErrorMsg("#33"));
		Assert.Null(Net.get_ErrorMsg("The channel is full."));
	}
}
