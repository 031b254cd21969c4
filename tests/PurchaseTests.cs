using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;

// Buying chapters and games with points or by phone, getting points.
public class PurchaseTests
{
	/// <summary>
	/// Later dismisses the update tip. Chapter3 taps the locked chapter 3 on the menu.
	/// </summary>
	const string Later = "click 1194 978", Chapter3 = "click 1454 560", Submit = "click 884 1212", Recharge = "click 1551 334";
	const string InView3 = "click 674 593", InView4 = "click 1024 593"; // chapters 3 and 4 in the purchase views
	/// <summary>
	/// Total ends in a space so that an amount can be appended to it.
	/// </summary>
	const string Total = "label 1367,1097,260,40 ", Lock3 = "texture 1390,440,128,128 lock", Lock4 = "texture 530,860,128,128 lock";

	// Auth of an item as the server now gives it to a new start.
	static int ServerAuth(GameRun run, string list, int id)
	{
		// This asks the server afresh rather than the client, so it checks what was stored
		// server-side. Auth 1 means locked and 0 means unlocked.
		var info = JsonNode.Parse(new HttpClient().GetStringAsync(run.Server.Prefix + "/info").Result);
		return (int)info[list].AsArray().First(m => (int)m["Id"] == id)["Auth"];
	}

	static int Points(GameRun run)
	{
		return (int)run.Get("EarlyLearningHelper.Basics.Points");
	}

	// Tapping a locked chapter opens PurchaseChapterView with it selected.
	[Fact]
	public void LockedChaptersAreBoughtWithPoints()
	{
		using var run = new GameRun();
		run.Do("wait 1", Later, "wait 0.5", Chapter3, "wait 1");
		string screen = run.Show();
		Assert.Contains("texture 499,418,350,350 select", screen);
		Assert.Contains(Total + "30", screen);
		// The balance label shows the 50 points a new start has.
		Assert.Contains("label 1259,308,120,48 50", screen);
		// Adding chapter 4 raises the total to 60, which is above 50. The purchase is refused and
		// no points move. Tapping it again drops the total back to 30.
		run.Do(InView4, "wait 0.2");
		Assert.Contains(Total + "60", run.Show());
		Assert.Contains("积分余额不够", run.Do(Submit, "wait 0.5"));
		Assert.Equal(50, Points(run));
		run.Do(InView4, "wait 0.2");
		Assert.Contains(Total + "30", run.Show());
		string log = run.Do(Submit, "wait 1");
		Assert.Contains("您已成功购买了1个单元内容！", log);
		Assert.Contains("AdsPlugin.SpendPoints 30", log);
		screen = run.Show();
		Assert.DoesNotContain("purchaseContent", screen);
		Assert.DoesNotContain(Lock3, screen);
		Assert.Contains(Lock4, screen);
		Assert.Equal(20, Points(run));
		// Client and server agree on the balance: 50 - 30 = 20.
		Assert.Equal(20, run.Server.Points);
		Assert.Equal(0, ServerAuth(run, "Chapters", 3));
		Assert.Equal(1, ServerAuth(run, "Chapters", 4));
		Assert.DoesNotContain("Exception", log);
	}

	// Nothing selected is refused; so is a purchase the server finds too dear though the client
	// thinks it has the points: nothing is unlocked, no points are spent.
	[Theory]
	[InlineData(true, "请选择要购买的内容！")]
	[InlineData(false, "Error 402: 积分余额不够！")]
	public void ARefusedChapterPurchaseUnlocksNothing(bool deselect, string error)
	{
		using var run = new GameRun();
		run.Do("wait 1", Later, "wait 0.5", Chapter3, "wait 1");
		if (deselect)
			run.Do(InView3, "wait 0.2");
		else
			run.Server.Points = 10;
		string log = run.Do(Submit, "wait 1");
		Assert.Contains(error, log);
		Assert.DoesNotContain("您已成功购买", log);
		Assert.Equal(50, Points(run));
		Assert.Equal(1, ServerAuth(run, "Chapters", 3));
	}

	// The locked game "动物拼图" on the game list's second page, bought for 50 points, or refused
	// after a chapter bought first has left 20.
	[Theory]
	[InlineData(false, "您已成功购买了 动物拼图 游戏！", 0)]
	[InlineData(true, "积分余额不够", 20)]
	public void ALockedGameIsBoughtWithPoints(bool chapterFirst, string answer, int points)
	{
		using var run = new GameRun();
		run.Do("wait 1", Later, "wait 0.5");
		if (chapterFirst)
			run.Do(Chapter3, "wait 1", Submit, "wait 1");
		// This presses the start-game button, goes to the next page, then taps the locked game.
		run.Do("click 195 1441", "wait 1", "click 1912 764", "wait 1", "click 1415 736", "wait 1");
		string screen = run.Show();
		Assert.Contains("texture 674,448,700,700 game4", screen);
		Assert.Contains(Total + "50", screen);
		string log = run.Do(Submit, "wait 1");
		Assert.Contains(answer, log);
		screen = run.Show();
		Assert.Equal(chapterFirst, screen.Contains("texture 1351,672,128,128 lock"));
		Assert.Equal(chapterFirst, screen.Contains("purchaseContent"));
		Assert.Equal(chapterFirst ? 1 : 0, ServerAuth(run, "Games", 4));
		Assert.Equal(points, Points(run));
		Assert.Equal(points, run.Server.Points);
		Assert.DoesNotContain("Exception", log);
	}

	// PurchaseViewByPhone, added to the scene by the Player: an SMS code instead of points.
	[Fact]
	public void ChaptersAreBoughtByPhone()
	{
		using var run = new GameRun();
		run.Do("wait 1", Later, "wait 0.5");
		// An unknown view type is rejected by name and nothing is added.
		Assert.Contains("add TYPE", run.Do("add NoSuchView"));
		run.Do("add PurchaseViewByPhone", "wait 0.5", InView3, "wait 0.2");
		Assert.Contains("label 1367,1097.5,260,40 30", run.Show()); // this view centres at half pixels
		const string phone = "click 701 1209", sms = "click 947 1209", code = "click 1257 1209", submit = "click 1428 1209";
		Assert.Contains("请输入手机号！", run.Do(sms, "wait 0.2"));
		Assert.Contains("请输入手机号！", run.Do(submit, "wait 0.2"));
		// The SMS code is sent only once a phone number has been typed.
		Assert.Contains("验证码已发送", run.Do(phone, "type 13800138000", sms, "wait 1"));
		Assert.Contains("请输入验证码！", run.Do(submit, "wait 0.2"));
		Assert.Contains("Error 403: 验证码错误！", run.Do(code, "type 99999", submit, "wait 1"));
		Assert.Equal(1, ServerAuth(run, "Chapters", 3));
		// This clears the wrong five-digit code before typing the one the server last sent.
		run.Do(code);
		for (int i = 0; i < 5; i++)
			run.Do("key Backspace");
		string log = run.Do("type " + run.Server.LastSmsCode, submit, "wait 1");
		Assert.Contains("您已成功购买了1个单元内容！", log);
		Assert.DoesNotContain("phoneNumLabel", run.Show());
		Assert.DoesNotContain(Lock3, run.Show());
		Assert.Equal(0, ServerAuth(run, "Chapters", 3));
		// Paying by phone leaves the point balances untouched.
		Assert.Equal(50, Points(run));
		Assert.Equal(50, run.Server.Points);
	}

	// The recharge button's dialog: the offers wall, and points from the App Store,
	// which fails unless the test itself sets the stand-in to paid.
	[Theory]
	[InlineData(false, "交易失败！", 50)]
	[InlineData(true, "交易完成，已成功冲值100个积分！", 150)]
	public void RechargeGivesTheOffersWallAndBuysPoints(bool paid, string answer, int points)
	{
		using var run = new GameRun();
		run.Do("wait 1", Later, "wait 0.5", Chapter3, "wait 1", Recharge, "wait 0.5");
		run.Set("AppStore", "Paid", paid); // the stand-in's assembly is loaded once the dialog is shown
		Assert.Contains("当前积分 Points: 50", run.Show());
		Assert.Contains("AdsPlugin.ShowOffersWall", run.Do("click 704 998", "wait 0.2"));
		string log = run.Do("click 1024 998", "wait 1");
		Assert.Contains("AppStore.Buy 100", log);
		Assert.Contains(answer, log);
		Assert.Equal(points, Points(run));
		Assert.Equal(points, run.Server.Points);
		string screen = run.Show();
		Assert.DoesNotContain("buyPoints", screen);
		// A successful top-up takes 50 to 150, and the purchase view's balance label follows it.
		Assert.Contains("label 1259,308,120,48 " + points, screen);
		// the purchase view is modal again: a purchase goes on
		Assert.Contains("您已成功购买了1个单元内容！", run.Do(Submit, "wait 1"));
		Assert.Equal(points - 30, run.Server.Points);
	}
}
