// Stand-in for the game server's data set: its own small catalogue of weapons, costumes, prices and channels.
namespace GameServer;

static class Catalogue
{
	// UserData.set_Weapon: sorting, id, name, slot (0 primary, 1 secondary, 2 knife, 3 throw), type (0 rifle,
	// 1 MG, 2 sniper, 3 pistol, 4 shotgun, 5 knife, 6 grenade), clip max, clip, total, shot speed, reload,
	// damage min, max, recoil, precision, weight, original name. 1xxxx are SP weapons, 5xxxx cash weapons.
	public static readonly string[] Weapons = {
		"1 10001 Scout 0 0 30 30 120 70 2.0 20 30 30 60 10 Scout",
		"2 10002 Falcon 0 0 30 30 150 75 2.0 24 34 35 65 12 Falcon",
		"3 10003 Bison 0 1 100 100 200 85 4.0 18 28 60 40 30 Bison",
		"4 10004 Hawk 0 2 5 5 25 20 3.0 80 100 80 90 20 Hawk",
		"5 10011 Viper 1 3 12 12 48 60 1.5 15 25 25 60 0 Viper",
		"6 10012 Boar 1 4 8 8 32 30 3.0 12 18 70 30 15 Boar",
		"7 10021 Fang 2 5 1 1 0 50 0.0 40 60 0 100 0 Fang",
		"8 10029 M67_Grenade 3 6 1 1 2 10 0.0 60 100 0 100 0 M67_Grenade",
		"9 50001 Gold 0 0 35 35 175 80 1.8 28 38 30 70 10 Gold",
		"10 50002 Phantom 0 2 7 7 35 25 2.8 90 110 75 95 18 Phantom",
		"11 50011 Eagle 1 3 9 9 45 55 1.5 30 40 40 70 0 Eagle",
		"12 50021 Tiger 2 5 1 1 0 60 0.0 50 70 0 100 0 Tiger",
	};

	// UserData.set_Equip: sorting, id, type (slot in ST_PLAYER.ELIST), name, Korean name, speed, headshot
	// avoidance, defense, three indexes into Data.mesh_list (-1 none). Names use '_' for a space.
	public static readonly string[] Costumes = {
		"1 20001 0 Basic_Head 기본_머리 0 0 0 13 -1 -1",
		"2 20002 1 Basic_Jacket 기본_상의 0 0 1 26 0 -1",
		"3 20003 2 Basic_Pants 기본_하의 0 0 1 19 -1 -1",
		"4 20004 3 Basic_Boots 기본_신발 0 0 0 5 -1 -1",
		"5 20005 4 Basic_Gloves 기본_장갑 0 0 0 12 -1 -1",
		"6 20011 0 Skull_Face 해골_얼굴 0 3 0 25 -1 -1",
		"7 20012 1 Ski_Jacket 스키복 0 0 3 24 23 -1",
		"8 20013 3 Jungle_Boots 정글_신발 1 0 0 7 -1 -1",
		"9 20014 5 Helmet 헬멧 -1 5 5 36 -1 -1",
		"10 20015 5 Cap 모자 0 2 0 32 -1 -1",
		"11 20016 6 Goggles 고글 0 3 0 33 -1 -1",
		"12 20017 7 Backpack 가방 0 0 2 27 -1 -1",
	};

	// Texture (Data.mesh_list[i][1]) of each mesh index above: the resource zip's E_Costume images.
	public static readonly Dictionary<int, string> Textures = new() {
		[0] = "sf_c_forcerecon_arms", [5] = "sf_c_forcerecon_foots", [7] = "sf_c_forcerecon_foot_jungle",
		[12] = "sf_c_forcerecon_hand", [13] = "sf_c_forcerecon_head", [19] = "sf_c_forcerecon_legs",
		[23] = "sf_c_forcerecon_skijacket_arm", [24] = "sf_c_forcerecon_skijacket_upperbody",
		[25] = "sf_c_forcerecon_skullface", [26] = "sf_c_forcerecon_upperbody", [27] = "sf_o_forcerecon_bagpack",
		[32] = "sf_o_forcerecon_cap", [33] = "sf_o_forcerecon_goggle1", [36] = "sf_o_forcerecon_helmet",
	};

	// What a new player owns and wears: four weapon slots and the costume of each type.
	public static readonly int[] StartWeapons = { 10001, 10011, 10021, 10029 };
	public static readonly int[] StartCostumes = { 20001, 20002, 20003, 20004, 20005 };
	public const int StartSp = 10000, StartCash = 300;
	// a new account's score (GAME_START_SCORE lets a test start near a rank)
	public static readonly int StartScore = int.Parse(Environment.GetEnvironmentVariable("GAME_START_SCORE") ?? "0");

	// Price options of an item: price code = id * 10 + option; days and the price factor of option 0.
	public static readonly int[] OptionDays = { 1, 7, 30, 1000 };
	static readonly int[] OptionFactor = { 1, 6, 20, 60 };
	// Base price of an option-0 (one day) rental and the rank needed to buy (Data.grade index).
	static readonly Dictionary<int, (int price, int level)> basePrice = new() {
		[10001] = (50, 0), [10002] = (80, 0), [10003] = (120, 2), [10004] = (150, 5), [10011] = (40, 0),
		[10012] = (90, 0), [10021] = (30, 0), [10029] = (30, 0), [50001] = (10, 0), [50002] = (15, 0),
		[50011] = (8, 0), [50021] = (6, 0),
		[20001] = (20, 0), [20002] = (20, 0), [20003] = (20, 0), [20004] = (20, 0), [20005] = (20, 0),
		[20011] = (60, 0), [20012] = (70, 0), [20013] = (40, 0), [20014] = (90, 0), [20015] = (40, 0),
		[20016] = (50, 0), [20017] = (60, 0),
	};

	// Cash goods (table 7): random boxes (Info_Shop_Bomb) and skill packs (Info_Shop_Skill), by price code:
	// cash price; box: SP range and skill count; pack: skill count each and SP.
	public static readonly Dictionary<int, (int cash, int a, int b)> Boxes = new() {
		[700000] = (10, 500, 20000), [700010] = (20, 1000, 40000), [700020] = (50, 2500, 100000) };
	public static readonly Dictionary<int, (int cash, int skills, int sp)> Packs = new() {
		[700100] = (30, 10, 1000), [700110] = (150, 50, 7000), [700120] = (400, 100, 20000) };
	public static readonly int[] BoxSkills = { 10, 20, 50 };
	// Cash charge (table 9, Popup_Cash 900000..900005): cash received and the money price in cents.
	public static readonly (int cash, int cents)[] Charges = { (100, 99), (550, 499), (1200, 999), (2500, 1999), (6500, 4999), (14000, 9999) };

	// SP prices of the game data keys (Constant.SC_*), and the rest of the game data.
	public static readonly Dictionary<string, string> Prices = new() {
		["SC_CODENAME"] = "1000", ["SC_INIT"] = "2000", ["SC_ITEM"] = "500", ["SC_CLAN_USERADD"] = "1000",
		["SC_CLAN_CREAT"] = "3000", ["SC_MARK"] = "500", ["SC_CLANNAME"] = "1000", ["KAKAO_GIFT_REWORD_SP"] = "100",
		["KAKAO_MESSAGE"] = "Come and play with me!",
		// open maps, new maps (ST_ROOM.MAP_*)
		["GAME_CONFIG"] = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14\n13,14",
	};
	// Shop lists: SP weapons, cash weapons, SP costumes, then the ids marked sale, hot, new.
	public const string ShopConfig = "10001,10002,10003,10004,10011,10012,10021,10029\n50001,50002,50011,50021\n" +
		"20001,20002,20003,20004,20005,20011,20012,20013,20014,20015,20016,20017\n10002,20012\n10003,50001\n10004,20014";

	public static readonly (string name, int port)[] Channels = { ("Channel1", 35001), ("Channel2", 35002) };
	public static readonly int ChannelMax = int.TryParse(Environment.GetEnvironmentVariable("GAME_CHANNEL_MAX"), out int m) ? m : 50;
	public const string Notice = "Welcome to the test server.";

	public static string[] Fields(string rec) => rec.Split(' ').Select(f => f.Replace('_', ' ')).ToArray();
	public static IEnumerable<int> Ids => Weapons.Concat(Costumes).Select(r => int.Parse(r.Split(' ')[1]));
	public static string WeaponName(int id) => Weapons.Select(r => r.Split(' ')).Where(f => f[1] == "" + id).Select(f => f[2]).FirstOrDefault();
	public static int WeaponSlot(int id) => Weapons.Select(r => r.Split(' ')).Where(f => f[1] == "" + id).Select(f => int.Parse(f[3])).FirstOrDefault(-1);
	public static int CostumeType(int id) => Costumes.Select(r => r.Split(' ')).Where(f => f[1] == "" + id).Select(f => int.Parse(f[2])).FirstOrDefault(-1);

	/// Price records (Net.set_ShopCode): item level, price code, game id, price, seconds, 0.
	public static IEnumerable<int[]> PriceList()
	{
		foreach (var (id, p) in basePrice)
			for (int k = 0; k < OptionDays.Length; k++)
				yield return new[] { p.level, id * 10 + k, id, p.price * OptionFactor[k], OptionDays[k] * 86400, 0 };
		foreach (var (code, b) in Boxes) yield return new[] { 0, code, code / 10, b.cash, 86400, 0 };
		foreach (var (code, b) in Packs) yield return new[] { 0, code, code / 10, b.cash, 86400, 0 };
		for (int i = 0; i < Charges.Length; i++) yield return new[] { 0, 900000 + i, 90000 + i, Charges[i].cash, Charges[i].cents, 0 };
	}

	public static int[] Price(int code) => PriceList().FirstOrDefault(p => p[1] == code);

	// Data.grade scores: the rank of a score (ST_PLAYER.get_Rank).
	static readonly int[] grade = { 0, 1140, 2440, 3921, 5610, 7536, 9730, 12233, 15085, 18337, 22045, 26271, 31089,
		36581, 42842, 49980, 58118, 67394, 77969, 90025, 103768, 119436, 137297, 157659, 180871, 207333, 237499,
		271889, 311094, 355787, 406737, 464820, 531035, 606520, 692573, 790673, 902507, 1029998, 1175338, 1341025,
		1529909, 1745236, 1990709, 2270548, 2589565, 2953244, 3367838, 3840475, 4379282, 4993521, 5693754, 6492020,
		7402043, 8439469, 9622134, 10970373, 12507365, 14259537, 16257012, 18534133, 21130052, 24089399, 27463055,
		31309023, 35693426, 40691646, 46389616, 52885302, 60290385, 68732178, 78355823, 89326779, 101833668,
		116091521, 132345474 };
	public static int Rank(int score) => Array.FindLastIndex(grade, g => score >= g);
}
