// The shops and the inventory (issue #9): SP shop, cash shop, special items, inventory; and the rules they rest on.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ShopTests
{
	// From the start to the lobby of the first channel; the first entry's tutorial offer is declined.
	const string Lobby = @"
		wait 4
		call Menu_Title btn_Kakao
		wait 1
		call Menu_Title btn_Press
		wait 3
		press lobby_channel(Clone)/script/list/0
		wait 3
		press popup(Clone)/script/no
		wait 2
		";

	/// <summary>
	/// Each test uses its own udid, reset before the run, and every script starts with the Lobby
	/// steps.
	/// </summary>
	static string Run(string udid, string script)
	{
		Client.Reset(udid);
		return Client.Run(udid, Lobby + script);
	}

	/// <summary>
	/// Regex.Escape makes the text match literally, so characters such as parentheses are not read
	/// as regex syntax.
	/// </summary>
	static int Count(string log, string s) => Regex.Matches(log, Regex.Escape(s)).Count;

	[Fact]
	public void SpShopSellsForSpAndEquips()
	{
		using var server = new Server();
		// The script opens the shop, buys the Helmet and accepts equipping it, tries a Boar
		// purchase it cannot afford, then checks the inventory.
		string o = Run("shop-sp", @"
			call lobby_lobby(Clone)/script btn_Shop
			wait 0.3
			show
			call lobby_shop(Clone)/script btn_Equip_Change
			press lobby_shop(Clone)/script/list_equip/Helmet/btn
			call lobby_shop(Clone)/script btn_Equip
			wait 0.3
			show
			press lobby_itembuy(Clone)/script/3
			press popup(Clone)/script/yes
			wait 1
			show
			press popup(Clone)/script/yes
			call lobby_shop(Clone)/script btn_Weapon_Change
			press lobby_shop(Clone)/script/list_weapon/Boar/btn
			call lobby_shop(Clone)/script btn_Weapon
			press lobby_itembuy(Clone)/script/3
			wait 0.5
			show
			press popup(Clone)/script/btn_ok
			call lobby_itembuy(Clone)/script btn_Exit
			call lobby_shop(Clone)/script btn_Inventory
			call lobby_inventory(Clone)/script btn_Equip_Change
			wait 0.3
			show");
		// the lists with prices, owned items and the sale/hot/new marks
		Assert.Contains("list_weapon/Falcon/new: SALE", o);
		Assert.Contains("list_weapon/Bison/new: HOT", o);
		Assert.Contains("list_weapon/Bison/script/txt_day: Cannot purchase.", o);
		Assert.Contains("list_weapon/Scout/soldout: ON", o);
		Assert.Contains("list_equip/Helmet/new: NEW", o);
		Assert.Contains("lobby_itembuy(Clone)/script/msg_title: Helmet", o);
		Assert.Contains("lobby_itembuy(Clone)/script/1/txt_price: 540", o);
		Assert.Contains("lobby_shop(Clone)/script/label_price: 10000", o);
		// bought for 5400 SP; "equip now?" sends the change (148) and the inventory shows it worn
		Assert.Contains("popup(Clone)/script/msg_info: Want to equip now?", o);
		// Worked example: the balance was 10000 and the Helmet cost 5400, which leaves 4600.
		Assert.Contains("lobby_shop(Clone)/script/label_price: 4600", o);
		Assert.Contains("list_equip/Helmet/soldout: ON", o);
		Assert.Contains("list_equip/Helmet/check: ON", o);
		Assert.Contains("list_equip/Helmet/script/text_day: Unlimited", o);
		Assert.Contains("<- 148 ", server.Log);
		// too little SP: the message, and nothing is bought
		string refused = o.Substring(o.LastIndexOf("> press lobby_itembuy"));
		// With 4600 left, "800 more" means the chosen Boar option costs 5400.
		Assert.Contains("popup(Clone)/script/msg_info: You need 800 more SP.", refused);
		Assert.Contains("lobby_shop(Clone)/script/label_price: 4600", refused);
		// The refused purchase must add no second 227 request to the log.
		Assert.Equal(1, Count(server.Log, "<- 227 "));
	}

	[Fact]
	public void CashShopSellsWeaponBoxAndPack()
	{
		using var server = new Server();
		// The script buys the Gold weapon, then the 700000 box with its effect screen, then the
		// 700100 skill pack.
		string o = Run("shop-cash", @"
			call lobby_lobby(Clone)/script btn_Cash
			press lobby_cash(Clone)/script/list_weapon/Gold/btn
			call lobby_cash(Clone)/script btn_Weapon
			wait 0.3
			show
			press lobby_itembuy_cashitem(Clone)/script/0
			wait 1
			press popup(Clone)/script/yes
			call lobby_cash(Clone)/script btn_Etc_Change
			press lobby_cash(Clone)/script/list_etc/700000/btn
			call lobby_cash(Clone)/script btn_Etc
			call info_shop_bomb(Clone)/script btn_Ok
			wait 1
			show
			press lobby_cash(Clone)/script/list_etc/700100/btn
			call lobby_cash(Clone)/script btn_Etc
			call info_shop_skill(Clone)/script btn_Ok
			wait 1
			show");
		Assert.Contains("lobby_cash(Clone)/script/list_weapon/Gold/script/txt_cash_price: 10", o);
		Assert.Contains("lobby_itembuy_cashitem(Clone)/script/2/txt_price: 200", o);
		// the cash weapon (10), then the box (10) with its effect, then the skill pack (30)
		Assert.Contains("<- 148 ", server.Log);
		Assert.Contains("lobby_cash(Clone)/script/label_price: 280", o);
		Assert.Contains("info_shop_bomb_effect(Clone)/script/txt_item_title: ", o);
		// Worked example: after the weapon and the box the cash shows 280, and the 30 skill pack
		// brings it to 250.
		Assert.Contains("lobby_cash(Clone)/script/label_price: 250", o);
		Assert.Contains("MessageError(Clone)/script/txt: Successfully purchased.", o);
	}

	[Fact]
	public void SpecialItemsChangeNameResetAndGiveSkills()
	{
		using var server = new Server();
		string o = Run("shop-etc", @"
			call lobby_lobby(Clone)/script btn_Shop
			call lobby_shop(Clone)/script btn_Etc_Change
			press lobby_shop(Clone)/script/list_etc/item_sp_etc(Clone)#0/btn
			call lobby_shop(Clone)/script btn_Etc
			type info_shop_codename(Clone)/script/textfiled
			call info_shop_codename(Clone)/script btn_Ok
			wait 0.2
			show
			press popup(Clone)/script/btn_ok
			type info_shop_codename(Clone)/script/textfiled ABCDEFGHIJK
			call info_shop_codename(Clone)/script btn_Ok
			wait 0.2
			show
			press popup(Clone)/script/btn_ok
			type info_shop_codename(Clone)/script/textfiled Ace
			call info_shop_codename(Clone)/script btn_Ok
			wait 1
			show
			press lobby_shop(Clone)/script/list_etc/item_sp_etc(Clone)#1/btn
			call lobby_shop(Clone)/script btn_Etc
			call info_shop_init(Clone)/script btn_Ok
			press popup(Clone)/script/yes
			wait 1
			show
			press lobby_shop(Clone)/script/list_etc/item_sp_etc(Clone)/btn
			call lobby_shop(Clone)/script btn_Etc
			call info_shop_itembuy(Clone)/script btn_Ok
			wait 1
			show
			call lobby_shop(Clone)/script btn_Exit
			wait 0.3
			show");
		// an empty and a too long codename: their messages, and nothing is sent
		Assert.Contains("popup(Clone)/script/msg_info: Enter codename.", o);
		Assert.Contains("popup(Clone)/script/msg_info: The code name is too long.", o);
		// The empty name and the 11-letter name are refused before sending, so only "Ace" produces
		// a 153 request.
		Assert.Equal(1, Count(server.Log, "<- 153 "));
		// free for a player with no record; the lobby shows the new name
		Assert.Contains("MessageError(Clone)/script/txt: Codename changed.", o);
		Assert.Contains("lobby_lobby(Clone)/script/txt_name: Ace", o);
		Assert.Contains("MessageError(Clone)/script/txt: Your record has been reset.", o);
		Assert.Contains("lobby_shop(Clone)/script/label_price: 8000", o);
		Assert.Contains("lobby_shop(Clone)/script/label_price: 7500", o);
		// The slice runs from the info_shop_itembuy call up to the btn_Exit call.
		string items = o.Substring(o.IndexOf("> call info_shop_itembuy"), o.IndexOf("> call lobby_shop(Clone)/script btn_Exit") - o.IndexOf("> call info_shop_itembuy"));
		// The txt_item counts shown in that slice must add up to 20.
		int got = Regex.Matches(items, @"info_shop_item\(Clone\)/script/txt_item\[\d\]: (\d+)").Sum(m => int.Parse(m.Groups[1].Value));
		Assert.Equal(20, got);
	}

	[Fact]
	public void InventoryEquipsEachSlotAndKeepsItOnTheServer()
	{
		using var server = new Server();
		// Falcon option 0 and Helmet option 1 are bought and equipping is declined; the inventory
		// then equips them and Basic Jacket, and leaving and re-entering the channel reloads the
		// player from the server.
		string o = Run("shop-inv", @"
			call lobby_lobby(Clone)/script btn_Shop
			press lobby_shop(Clone)/script/list_weapon/Falcon/btn
			call lobby_shop(Clone)/script btn_Weapon
			press lobby_itembuy(Clone)/script/0
			press popup(Clone)/script/yes
			wait 0.5
			press popup(Clone)/script/no
			call lobby_shop(Clone)/script btn_Equip_Change
			press lobby_shop(Clone)/script/list_equip/Helmet/btn
			call lobby_shop(Clone)/script btn_Equip
			press lobby_itembuy(Clone)/script/1
			press popup(Clone)/script/yes
			wait 0.5
			press popup(Clone)/script/no
			call lobby_shop(Clone)/script btn_Inventory
			wait 0.3
			show
			press lobby_inventory(Clone)/script/list_weapon/Falcon/btn
			call lobby_inventory(Clone)/script btn_Weapon
			call lobby_inventory(Clone)/script btn_Equip_Change
			press lobby_inventory(Clone)/script/list_equip/Helmet/btn
			call lobby_inventory(Clone)/script btn_Equip
			press lobby_inventory(Clone)/script/list_equip/Basic Jacket/btn
			call lobby_inventory(Clone)/script btn_Equip
			call lobby_inventory(Clone)/script btn_Exit
			call lobby_lobby(Clone)/script btn_Exit
			wait 1
			press lobby_channel(Clone)/script/list/0
			wait 4
			call lobby_lobby(Clone)/script btn_Inventory
			wait 0.3
			show");
		// owned items with the days left, the worn ones checked
		Assert.Contains("list_weapon/Scout/script/txt_day: Unlimited", o);
		// 1Days shows the Falcon's bought duration, and it is unchecked because equipping was
		// declined at purchase.
		Assert.Contains("list_weapon/Falcon/script/txt_day: 1Days", o);
		Assert.Contains("list_weapon/Falcon/check: OFF", o);
		Assert.Contains("lobby_inventory(Clone)/script/t_weapon[0]/txt: Scout", o);
		// after entering the channel again, the server's record holds the changes
		string after = o.Substring(o.LastIndexOf("> call lobby_lobby(Clone)/script btn_Inventory"));
		Assert.Contains("lobby_inventory(Clone)/script/t_weapon[0]/txt: Falcon", after);
		Assert.Contains("list_equip/Helmet/script/text_day: 7Days", after);
		Assert.Contains("list_equip/Helmet/check: ON", after);
		Assert.Contains("list_equip/Basic Jacket/check: ON", after);
		Assert.Contains("lobby_inventory(Clone)/script/text_head: 3%", after);
	}

	// Price codes (226, Net.set_ShopCode): a record is level, code, game id, price, seconds, 0.
	[Fact]
	public void PricesComeFromTheShopCodesAndSaleIsAgainstTheFirstOption()
	{
		var k = new List<byte>();
		// Each record is six ints written by BitConverter in the machine's byte order.
		void Rec(params int[] v) { foreach (int x in v) k.AddRange(BitConverter.GetBytes(x)); }
		Rec(0, 190070, 19007, 100, 86400, 0);
		Rec(0, 190071, 19007, 600, 7 * 86400, 0);
		Rec(3, 590070, 59007, 10, 86400, 0);
		Rec(3, 590071, 59007, 80, 7 * 86400, 0);
		Rec(0, 790100, 79010, 30, 86400, 0);
		UserData.instance.net.set_ShopCode(k.ToArray());
		// The codes are loaded twice, and the Single check on 190070 below shows that a second
		// load adds no duplicate price entry.
		UserData.instance.net.set_ShopCode(k.ToArray());

		Assert.Equal(600, Constant.get_DataPrice(190071).sp);
		Assert.Equal(7 * 86400, Constant.get_DataPrice(190071).days);
		Assert.Equal(3, UserData.instance.get_Price(590070).item_level);
		Assert.Equal(30, Constant.get_DataPrice(790100).cash);
		Assert.Single(UserData.instance.price_sp_weapon.GetComponents<ST_PRICE>(), p => p.id == 190070);
		// A code that is not in the list gives null.
		Assert.Null(Constant.get_DataPrice(190079));

		var item = new GameObject().AddComponent<UI_Item>();
		// Worked example: option 0 is 100 for one day and option 1 is 600 for seven, so 600 / 700
		// ≈ 0.857 of the daily rate, or about 14% off; option 0 is the base and shows no sale.
		Assert.Equal("-14%", item.get_Sale(false, 19007, 1));
		Assert.Equal("", item.get_Sale(false, 19007, 0));
	}

	[Fact]
	public void CodenameLengthCountsWideLettersTwice()
	{
		// Empty and null both give EMPTY, and the limit is inclusive: 10 Latin letters are NORMAL,
		// 11 are OVER.
		Assert.Equal(UI_Util.EMPTY, UI_Util.check_StringLen("", 10));
		Assert.Equal(UI_Util.EMPTY, UI_Util.check_StringLen(null, 10));
		Assert.Equal(UI_Util.NORMAL, UI_Util.check_StringLen("ABCDEFGHIJ", 10));
		Assert.Equal(UI_Util.OVER, UI_Util.check_StringLen("ABCDEFGHIJK", 10));
		// Each Hangul letter counts as 2, so five make 10 and one more letter makes 11.
		Assert.Equal(UI_Util.NORMAL, UI_Util.check_StringLen("가나다라마", 10));
		Assert.Equal(UI_Util.OVER, UI_Util.check_StringLen("가나다라마A", 10));
	}

	// The lobby character wears what ELIST holds: the costume's meshes on, the others of its type off.
	[Fact]
	public void CharacterWearsTheEquippedCostumes()
	{
		// The test costumes are type 1, and their mesh ids index Data.mesh_list.
		ST_EQUIP Costume(int id, params int[] mesh)
		{
			var e = new GameObject().AddComponent<ST_EQUIP>();
			e.id = id; e.type = 1; e.mesh_id = mesh;
			return e;
		}
		UserData.instance.sp_equip = new[] { Costume(20902, 26, 0), Costume(20912, 24, 23) };
		var model = new GameObject("model");
		var mesh = new Dictionary<int, SkinnedMeshRenderer>();
		// For each mesh, a child named from mesh_list entry 0 gets a SkinnedMeshRenderer, and a
		// .jpg named from entry 1 is written under E_Costume in persistentDataPath.
		foreach (int m in new[] { 26, 0, 24, 23 })
		{
			var g = new GameObject(Data.mesh_list[m][0]);
			g.transform.parent = model.transform;
			mesh[m] = g.AddComponent<SkinnedMeshRenderer>();
			string file = Path.Combine(Application.persistentDataPath, "E_Costume", Data.mesh_list[m][1] + ".jpg");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
		}
		var ch = model.AddComponent<Character>();
		// The component's Start is sent by hand before anything else uses it.
		ch.SendMessage("Start");

		var elist = new int[ST_PLAYER.MAX_EQUIP];
		elist[1] = 20902;
		// ELIST slot 1 holds the worn costume; setting turns its meshes on and the other costume's
		// meshes off, and switching to 20912 reverses that.
		ch.set_Data_(elist);
		ch.setting();
		Assert.True(mesh[26].enabled && mesh[0].enabled);
		Assert.False(mesh[24].enabled || mesh[23].enabled);

		elist[1] = 20912;
		ch.set_Data_(elist);
		ch.setting();
		Assert.True(mesh[24].enabled && mesh[23].enabled);
		Assert.False(mesh[26].enabled || mesh[0].enabled);
	}
}
