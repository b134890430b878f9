// Buying game cash (issue #7): the charge list, an unpaid and a paid purchase, the kept bill.
using Xunit;
using static Client;

// Run in the game's process when a test starts it with DOTNET_STARTUP_HOOKS = this assembly: the billing stand-in answers paid.
internal class StartupHook
{
	public static void Initialize() { GoogleIAB.testPurchaseSucceeds = true; }
}

public class CashTests
{
	// From the start to the lobby, the cash shop, its charge list and the popup of the 4.99 pack.
	const string ToLobby = Client.ToLobby;
	const string ToPack = ToLobby + @"press popup(Clone)/script/no
		call lobby_lobby(Clone)/script btn_Cash
		wait 1
		press lobby_cash(Clone)/script/list_weapon/CASH/btn
		call lobby_cash(Clone)/script btn_Weapon
		wait 1
		press lobby_itembuy_cash(Clone)/script/btn[1]
		wait 1
		show
		call popup_cash(Clone)/script btn_Ok
		wait 2
		show";

	[Fact]
	public void AnUnpaidPurchaseEndsWithTheFailureMessageAndNoCash()
	{
		using var server = new Server();
		Client.Reset("cash1");
		string o = Client.Run("cash1", ToPack);
		foreach (string price in new[] { "0.99", "4.99", "9.99", "19.99", "49.99", "99.99" })
			Assert.Contains("/txt_price: " + price + "\n", o);
		Assert.Contains("popup_cash(Clone)/script/txt_title: 550 Cash", o);
		Assert.Contains("purchaseFailedEvent: unpaid: cash_1", o);
		string end = Last(o);
		Assert.Contains("popup(Clone)/script/msg_info: Purchase failed.", end);
		Assert.Contains("lobby_cash(Clone)/script/label_price: 300\n", end);
		Assert.DoesNotContain("popup_cash", end);
		Assert.DoesNotContain("<- 227", server.Log);
	}

	[Fact]
	public void APaidPurchaseSendsTheBillAndTheServerAddsTheCash()
	{
		using var server = new Server();
		Client.Reset("cash2");
		string o = Client.Run("cash2", ToPack,
			new Dictionary<string, string> { ["DOTNET_STARTUP_HOOKS"] = typeof(StartupHook).Assembly.Location });
		Assert.Contains("[SEND] send_Buy_Item item = 900001 bill = {\"Result\":\"1\"", o);
		Assert.Contains("delete_BillCheck 0,,cash_1", o);
		Assert.Contains("consumePurchaseSucceededEvent", o);
		string end = Last(o);
		Assert.Contains("popup(Clone)/script/msg_info: Successfully purchased.", end);
		Assert.Contains("lobby_cash(Clone)/script/label_price: 850\n", end);
		Assert.Contains("<- 227", server.Log);
	}

	// A bill is kept until the server confirms it; one kept from an earlier start is sent again at the next.
	[Fact]
	public void AKeptBillIsSentAgainAtTheNextStartAndClearedOnConfirmation()
	{
		string dir = Path.Combine(Path.GetTempPath(), "cash-bill-" + Environment.ProcessId), old = Environment.GetEnvironmentVariable("GAME_DATA");
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Environment.SetEnvironmentVariable("GAME_DATA", dir);
		try
		{
			const string bill = "{\"Result\":\"1\",\"Pname\":\"cash_2\",\"payload\":\"1001\"}";
			Popup_Cash.setSaveBillJson("cash_2", bill);
			Assert.Equal("cash_2", Popup_Cash.isSavedBillCheck());
			Assert.Equal(bill, Popup_Cash.getSavedBillJson("cash_2"));

			using (var server = new Server())
			{
				string o = Client.Run("bill", ToLobby + "wait 2\nshow", new Dictionary<string, string> { ["GAME_DATA"] = dir });
				Assert.Contains("[SEND] send_Buy_Item item = 900002 bill = " + bill, o);
				Assert.Contains("delete_BillCheck 0,,cash_2", o);
				Assert.Contains("popup(Clone)/script/msg_info: Successfully purchased.", Last(o));
				Assert.Contains("<- 227", server.Log);
			}
			Assert.DoesNotContain("Pname", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));

			Popup_Cash.setSaveBillJson("cash_2", bill);
			Popup_Cash.delete_BillCheck(227, "#0");
			Assert.Null(Popup_Cash.isSavedBillCheck());
			Assert.Equal("", Popup_Cash.getSavedBillJson("cash_2"));
		}
		finally { Environment.SetEnvironmentVariable("GAME_DATA", old); }
	}
}
