// Rule tests of the project's own types (issue #3): rank, skills, expiry, the 224 parser.
using UnityEngine;
using Xunit;

public class OwnTypesTests
{
	/// <summary>
	/// Each test builds a fresh player on its own GameObject, so no player state carries over
	/// between tests.
	/// </summary>
	static ST_PLAYER NewPlayer() => new GameObject().AddComponent<ST_PLAYER>();

	/// <summary>
	/// Current Unix time in seconds, the unit that the wdate and edate slots hold as absolute
	/// expiry times.
	/// </summary>
	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	// A 224 reply built per the layout comment at ST_PLAYER.set_UserInfo.
	static byte[] UserInfo(int id, string name, int score, int[] items, string clan = "Alpha")
	{
		// The offsets match the asserts in UserInfoParsesTheLayoutAndNullClears: id at 0, name
		// bytes from 4, then score, rank, SP and cash, four counts from 40, clan id at 56, four
		// mark bytes at 60, clan name from 64, wlist from 84, ELIST from 100 and item counts from
		// 164; unwritten bytes stay zero.
		var d = new byte[ST_PLAYER.LEN_USERINFO];
		void I(int o, int v) => BitConverter.GetBytes(v).CopyTo(d, o);
		I(0, id);
		System.Text.Encoding.UTF8.GetBytes(name).CopyTo(d, 4);
		I(24, score); I(28, 7); I(32, 1500); I(36, 30);
		I(40, 3); I(44, 1); I(48, 12); I(52, 4);
		I(56, 77); d[60] = 1; d[61] = 2; d[62] = 3; d[63] = 4;
		System.Text.Encoding.UTF8.GetBytes(clan).CopyTo(d, 64);
		for (int i = 0; i < 4; i++) I(84 + i * 4, 10001 + i);
		// ELIST slot 5 sits at 100 + 5 * 4 = 120, and the parse test reads it back as ELIST[5].
		I(100 + 5 * 4, 20005);
		for (int i = 0; i < items.Length; i++) I(164 + i * 4, items[i]);
		return d;
	}

	[Fact]
	public void RankFollowsTheGradeTable()
	{
		var p = NewPlayer();
		// get_Rank(score) gives the last grade index whose threshold the score reaches:
		// grade[1].score - 1 is still 0, while grade[1].score exactly is 1.
		Assert.Equal(0, p.get_Rank(0));
		Assert.Equal(0, p.get_Rank(Data.grade[1].score - 1));
		Assert.Equal(1, p.get_Rank(Data.grade[1].score));
		Assert.Equal(30, p.get_Rank(Data.grade[31].score - 1));
		// There is no upper cap, so a score past the last threshold stays at the last index.
		Assert.Equal(Data.grade.Length - 1, p.get_Rank(int.MaxValue));
		p.score = Data.grade[12].score + 5;
		// Without an argument, get_Rank uses the score field; five past the 12th threshold still
		// ranks 12.
		Assert.Equal(12, p.get_Rank());
	}

	[Fact]
	public void SkillsComeFromOwnedSkillItems()
	{
		var p = NewPlayer();
		Assert.False(p.is_Special(Constant.SS_HP_UP));
		Assert.Equal(0f, p.get_SpecialAbility(Constant.SS_HP_UP));
		// Before the parse every skill is off and its ability is 0; after it, the skills follow
		// the item counts in the reply.
		p.set_UserInfo(UserInfo(5, "Kim", 0, new[] { 0, 0, 2, 0, 0, 3, 0, 1, 0 }));
		Assert.True(p.is_Special(Constant.SS_HP_UP));
		Assert.Equal(0.2f, p.get_SpecialAbility(Constant.SS_HP_UP));
		Assert.True(p.get_SpecialAbility(Constant.SS_FAST_RESPAWN) < 1f);
		Assert.True(p.get_SpecialAbility(Constant.SS_POINT_UP) > 0f);
		Assert.False(p.is_Special(Constant.SS_KNIFE_POWER_UP));
		// get_Item returns the raw count from the same array, which is 3 here.
		Assert.Equal(3, p.get_Item(UserData.ITEM_HP));
	}

	[Fact]
	public void BonusesAddUpTheEquippedCostumes()
	{
		var a = new GameObject().AddComponent<ST_EQUIP>();
		a.id = 20005; a.type = 5; a.speed = 0.3f; a.defense = 6; a.head_decrease = 9;
		var b = new GameObject().AddComponent<ST_EQUIP>();
		b.id = 20102; b.type = 1; b.speed = 0.1f; b.defense = 3; b.head_decrease = 0;
		// sp_equip is shared singleton state, and the sums below come from these registered
		// entries.
		UserData.instance.sp_equip = new[] { a, b };
		var p = NewPlayer();
		p.set_Elist(5, 20005);
		// Only the type-5 costume is worn, giving defense 6; adding b gives 6 + 3 = 9, speed 0.3 +
		// 0.1 = 0.4 (checked to four decimals because float sums are inexact) and headshot 9 + 0 =
		// 9.
		Assert.Equal(6f, p.get_DefenseAdd());
		p.set_Elist(1, 20102);
		Assert.Equal(9f, p.get_DefenseAdd());
		Assert.Equal(0.4f, p.get_SpeedAdd(), 4);
		Assert.Equal(9f, p.get_HeadshotAdd());
	}

	[Fact]
	public void ExpiryIsTheTimeLeftAndBuyingExtendsIt()
	{
		var p = NewPlayer();
		p.wbuy[0] = 10003; p.wdate[0] = (int)(Now + 3600);
		p.ebuy[0] = 20001; p.edate[0] = (int)(Now - 10);
		// The result is seconds left, not days, and the range allows a second or two to pass; an
		// expired item and an unowned item both give 0.
		Assert.InRange(p.get_ExpireDay(true, 10003), 3598, 3600);
		Assert.Equal(0, p.get_ExpireDay(false, 20001));
		Assert.Equal(0, p.get_ExpireDay(true, 10004));

		var price = new GameObject().AddComponent<ST_PRICE>();
		// The fourth argument, 86400, is the time in seconds that each purchase adds.
		price.set(100040, 10004, 500, 86400, 0, 0);
		p.add_BuyList(price);
		// The first buy takes the next free weapon slot, index 1, because slot 0 already holds
		// 10003.
		Assert.Equal(10004, p.wbuy[1]);
		Assert.InRange(p.get_ExpireDay(true, 10004), 86398, 86400);
		// Buying the same item again extends its date by another 86400 instead of taking a new
		// slot, so wbuy[2] stays 0.
		p.add_BuyList(price);
		Assert.InRange(p.get_ExpireDay(true, 10004), 2 * 86400 - 2, 2 * 86400);
		Assert.Equal(0, p.wbuy[2]);
	}

	[Fact]
	public void UserInfoParsesTheLayoutAndNullClears()
	{
		var p = NewPlayer();
		p.set_UserInfo(UserInfo(4242, "Lee", 5610, new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }));
		Assert.Equal(4242, p.id);
		Assert.Equal("Lee", p.codename);
		// The rank comes from score 5610, not from the rank field, which the reply sets to 7.
		Assert.Equal(4, p.get_Rank());
		Assert.Equal((7, 1500, 30), (p.rank, p.sp, p.cash));
		Assert.Equal((3, 1, 12, 4), (p.cnt_win, p.cnt_lose, p.cnt_kill, p.cnt_death));
		Assert.Equal((77, "Alpha"), (p.guild_id, p.guild_name));
		Assert.Equal(new[] { 1, 2, 3, 4 }, p.guild_mark);
		Assert.Equal(new[] { 10001, 10002, 10003, 10004 }, p.wlist);
		Assert.Equal(10003, p.get_Wlist(2));
		Assert.Equal(20005, p.ELIST[5]);
		Assert.Equal(9, p.get_Item(UserData.ITEM_TEAMKILL));
		Assert.False(p.is_FirstUser());
		Assert.False(p.is_NameChange());

		// A name and clan that differ from the previous parse raise the change flags; the same
		// reply parsed again clears both.
		p.set_UserInfo(UserInfo(4242, "Park", 5610, new int[9], "Beta"));
		Assert.True(p.is_NameChange());
		Assert.True(p.is_ClanChange());
		p.set_UserInfo(UserInfo(4242, "Park", 5610, new int[9], "Beta"));
		Assert.False(p.is_NameChange());
		Assert.False(p.is_ClanChange());

		// A null reply resets the player: id and score go to 0, the codename is empty, wlist is
		// zeroed and no skill is left.
		p.set_UserInfo(null);
		Assert.Equal(0, p.id);
		Assert.Equal(string.Empty, p.codename);
		Assert.Equal(0, p.score);
		Assert.Equal(new int[4], p.wlist);
		Assert.False(p.is_Special(Constant.SS_AVOID_TEAMKILL));
	}
}
