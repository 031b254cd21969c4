/*
 * Plays BeatHamster, Puzzle and FourOperations through GameRun and checks stars, medals, scores
 * and saved reports, as well as the paging and filtering of the game list. Helpers parse the draw
 * log with regular expressions, find scene objects by path and project their world positions into
 * the screen coordinates the run's click, drag and key commands use, so a test can hit a chosen
 * target by click or by the remote. The last two theories call the report helpers and the question
 * generator directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// BeatHamster, the game list, Puzzle, FourOperations.
public class GameTests
{
	// A field (private too) of a game object in a run's context.
	internal static dynamic Field(object o, string name)
	{
		// Looks the field up on the object's own runtime type, so private fields of types loaded
		// in the run's context can be read; a wrong name makes GetField return null, and the call
		// then throws.
		return o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	// Where a world point shows on screen (GUI coordinates) through the camera at that path.
	internal static string OnScreen(GameRun run, string camera, dynamic world)
	{
		// WorldToScreenPoint measures y from the bottom; subtracting it from 1536, the screen
		// height, gives the top-down coordinates used by the draw log and the click command, and
		// the invariant format keeps a dot decimal.
		dynamic cam = ((dynamic)run.Call("UnityEngine.GameObject", "Find", camera)).GetComponent("Camera");
		dynamic p = cam.WorldToScreenPoint(world);
		return FormattableString.Invariant($"{(float)p.x} {1536 - (float)p.y}");
	}

	/// <summary>
	/// The draw log writes numbers with a dot, so parsing is culture-invariant.
	/// </summary>
	static float F(string number) => float.Parse(number, System.Globalization.CultureInfo.InvariantCulture);

	static float CursorX(GameRun run)
	{
		// The cursor is a 128 square texture, so its left edge plus 64 is its center x.
		return F(Regex.Match(run.Show(), @"texture ([\d.]+),[\d.]+,128,128 simulateclick").Groups[1].Value) + 64;
	}

	// One BeatHamster round: a click hits the hamster showing the board's picture; the remote's cursor goes onto it or (a miss) another.
	static void Whack(GameRun run, bool hit, bool remote)
	{
		// The board's picture is the 280x280 texture, and its name is the id of the matching
		// "intent" object.
		string id = Regex.Match(run.Show(), @",280,280 (\d+)").Groups[1].Value;
		dynamic intent = run.Call("UnityEngine.GameObject", "Find", "intent" + id);
		string point = OnScreen(run, "BeatHamster(Clone)/Camera", intent.transform.position);
		if (!remote)
		{
			run.Do("click " + point);
		}
		else
		{
			// Two LeftArrows move the cursor to the leftmost place. Then RightArrow steps at most
			// twice: for a hit, until the cursor is within 1 of the target; for a miss, until it
			// leaves the target. For a target in the first place, a hit steps zero times and a
			// miss steps once.
			float x = F(point.Split(' ')[0]);
			run.Do("key LeftArrow", "key LeftArrow");
			for (int i = 0; i < 2 && (Math.Abs(CursorX(run) - x) < 1) != hit; i++) run.Do("key RightArrow");
			run.Do("key Return");
		}
		// The wait lets the round finish before the next call reads the screen.
		run.Do("wait 3");
	}

	[Fact]
	public void BeatHamsterPlaysTenRoundsByClicksAndRemoteThenGivesTheMedalAndSavesTheScore()
	{
		using var run = new GameRun();
		run.Do("wait 1", "click 1194 978", "wait 1", "click 594 560", "wait 2", "click 195 1441", "wait 2", "click 1341 76", "wait 2");
		for (int i = 0; i < 10; i++)
		{
			// Rounds 1, 3 and 7 miss, and odd rounds use the remote, so both kinds of input are
			// tried for hits and misses; 7 hits give 7 stars and a score of 70.
			Whack(run, i != 1 && i != 3 && i != 7, i % 2 == 1);
		}
		string screen = run.Show();
		Assert.Equal(7, Regex.Matches(screen, "xingxing").Count);
		Assert.Contains("texture 910,490,240,340 yinpai", screen);
		Assert.Contains("texture 1120,810,128,128 70", screen);
		// The saved report has Id 1, and its difficulty key "2" holds only this game's 70.
		dynamic report = ((IList)run.Get("BeatHamsterReportHelper.beatHamsterReports"))[0];
		Assert.Equal(1, report.Id);
		Assert.Equal(new[] { 70 }, report.Scores["2"]);
		// Restarting from the score screen shows the ready prompt again and removes the medal.
		run.Do("click 885 1019", "wait 0.1");
		screen = run.Show();
		Assert.Contains("readygo", screen);
		Assert.DoesNotContain("yinpai", screen);
		run.Do("click 109 84", "wait 0.5");
		Assert.Contains("label 1445,680,128,128 苹果", run.Show());
		// Escape leaves the game only: the flash cards under it, enabled by it, don't take the same key
		run.Do("click 195 1441", "wait 2", "click 1341 76", "wait 2", "key Escape", "wait 0.5");
		Assert.Contains("label 1445,680,128,128 苹果", run.Show());
	}

	// The puzzle's pieces and their places on screen.
	static List<(string at, string place)> Pieces(GameRun run)
	{
		// Pairs each piece's current screen point with the screen point of its home place, both
		// taken through the puzzle camera, so each pair can be used as the two ends of a drag.
		dynamic module = ((dynamic)run.Call("UnityEngine.GameObject", "Find", "Puzzle(Clone)")).GetComponent("PuzzleModule");
		var pieces = new List<(string, string)>();
		foreach (var m in (IEnumerable)Field(module, "originalPositionList"))
		{
			pieces.Add((OnScreen(run, "Puzzle(Clone)/Camera", Field(m, "Transform").position), OnScreen(run, "Puzzle(Clone)/Camera", Field(m, "OriginalPosition"))));
		}
		return pieces;
	}

	[Fact]
	public void PuzzlePiecesDraggedToTheirPlacesCountAsASuccessThenSkipsEndTheTenRounds()
	{
		using var run = new GameRun();
		run.Do("wait 1", "click 1194 978", "click 195 1441", "wait 1", "click 632 736", "wait 2", "click 1121 76", "wait 6");
		var pieces = Pieces(run);
		foreach (var (at, place) in pieces)
		{
			run.Do($"drag {at} {place}");
		}
		// After the drags, every piece lies on its own place.
		Assert.Equal(pieces.Select(p => p.place), Pieces(run).Select(p => p.at));
		run.Do($"click {pieces[0].place}", "click 1876 1436", "wait 2.5"); // a tap or a skip while the success is being counted takes no round
		Assert.Single(Regex.Matches(run.Show(), "xingxing"));
		Assert.Single(Regex.Matches(run.Show(), ",212,70,70 "));
		// The wait lets the next round's pieces appear before they are read again.
		run.Do("wait 4");
		pieces = Pieces(run);
		// Two pieces are dropped on the second piece's place; the label there counts 2, and no new
		// star is given.
		run.Do($"drag {pieces[0].at} {pieces[1].place}", $"drag {pieces[2].at} {pieces[1].place}", "wait 1.5");
		string screen = run.Show();
		Assert.Contains($"label {pieces[1].place.Replace(' ', ',')},1,1 2", screen);
		Assert.Single(Regex.Matches(screen, "xingxing"));
		// Nine skips use up the remaining rounds: one success in ten gives a score of 10 and the
		// "tongpai" medal.
		for (int i = 0; i < 9; i++)
		{
			run.Do("click 1876 1436");
		}
		screen = run.Show();
		Assert.Contains("texture 910,490,240,340 tongpai", screen);
		Assert.Contains("texture 1120,810,128,128 10", screen);
		// This report is stored under Id -1 with difficulty key "1".
		dynamic report = ((IList)run.Get("JigsawReportHelper.jigsawReports"))[0];
		Assert.Equal(-1, report.Id);
		Assert.Equal(new[] { 10 }, report.Scores["1"]);
		Assert.True((bool)run.Get("SoundPlayer.Player.musicAudio.isPlaying"));
		// The music button stops the music and stores "0" in the puzzle's own switch.
		run.Do("click 1966 69");
		Assert.False((bool)run.Get("SoundPlayer.Player.musicAudio.isPlaying"));
		Assert.Equal("0", run.Call("com.SoltaTra.Model.ConfigHelper", "get_PuzzleMusicSwitch"));
		// a game restarted while a success is being counted keeps no star of it
		run.Do("click 885 1019", "wait 6");
		foreach (var (at, place) in Pieces(run))
		{
			run.Do($"drag {at} {place}");
		}
		// The puzzle button, clicked while the success is being counted, restarts the game.
		run.Do("click 1121 76", "wait 5");
		Assert.DoesNotContain("xingxing", run.Show());
		run.Do("click 109 84", "wait 0.1");
		Assert.Contains("texture 282,386,700,700 game1", run.Show());
	}

	// One FourOperations question read from the screen and answered right or wrong, by a click or the remote.
	static void Answer(GameRun run, bool right, bool remote)
	{
		// Rebuilds the question from the log. Textures at y 550 are its tokens. A texture whose
		// name starts with B opens an option, stored at its center x. Single-character textures
		// below y 1024 append digits to the last option opened.
		var topic = new List<string>();
		var options = new List<(string value, float x)>();
		foreach (Match m in Regex.Matches(run.Show(), @"texture ([\d.]+),(\d+),([\d.]+),[\d.]+ (\w+)"))
		{
			string name = m.Groups[4].Value;
			if (m.Groups[2].Value == "550") topic.Add(name);
			else if (name.StartsWith("B")) options.Add(("", F(m.Groups[1].Value) + F(m.Groups[3].Value) / 2));
			else if (name.Length == 1 && int.Parse(m.Groups[2].Value) > 1024) options[^1] = (options[^1].value + name, options[^1].x);
		}
		// The operator is the first token longer than one character. Digits before it form a, and
		// digits after it, up to the next long token, form b; for example, 1, 2, Plus, 3 gives 12
		// + 3.
		int op = topic.FindIndex(t => t.Length > 1);
		int a = int.Parse(string.Concat(topic.Take(op))), b = int.Parse(string.Concat(topic.Skip(op + 1).TakeWhile(t => t.Length == 1)));
		// Any operator other than Plus, Minus or Multiple is taken as integer division.
		int result = topic[op] == "Plus" ? a + b : topic[op] == "Minus" ? a - b : topic[op] == "Multiple" ? a * b : a / b;
		// Picks the first option whose match with the result equals the right flag, which is the
		// correct answer or the first wrong one.
		int k = options.FindIndex(o => (o.value == result.ToString()) == right);
		// The remote goes to the leftmost option and then steps right k times; a click lands on
		// the option's center x at y 1224.
		run.Do(remote ? new[] { "key LeftArrow", "key LeftArrow" }.Concat(Enumerable.Repeat("key RightArrow", k)).Append("key Return").ToArray() : new[] { $"click {options[k].x} 1224" });
		Assert.Contains(right ? "512,512 tick" : "512,512 cross", run.Show());
		run.Do("wait 5.5");
	}

	[Fact]
	public void FourOperationsIsDownloadedAndAnsweredByClicksAndRemoteInEitherVoiceForAScoreAndReport()
	{
		using var run = new GameRun();
		run.Do("wait 1", "click 1194 978", "click 195 1441", "wait 1", "click 1415 736", "wait 0.2");
		// Right after the click the bulb is on while the game downloads.
		Assert.Contains("lightBulbOn", run.Show());
		run.Do("wait 2", "click 1028 76", "wait 0.1");
		Assert.Contains("label 896,896,256,256 1到10的加减乘除", run.Show());
		run.Do("wait 5.5");
		for (int i = 0; i < 10; i++)
		{
			// Question 4 is answered wrong and odd questions use the remote, so 9 right answers
			// give 90 and the "jinpai" medal.
			Answer(run, i != 4, i % 2 == 1);
		}
		// This button selects the other voice: the selection marker is drawn and the module's
		// Chinese flag turns false.
		run.Do("click 1960 365");
		string screen = run.Show();
		Assert.Contains("texture 1896,315,128,100 xuanzhong", screen);
		Assert.False(((dynamic)run.Call("UnityEngine.GameObject", "Find", "FourOperations(Clone)")).GetComponent("FourOperationsModule").Chinese);
		Assert.Contains("texture 910,490,240,340 jinpai", screen);
		Assert.Contains("texture 1120,810,128,128 90", screen);
		Assert.Equal(new[] { 90 }, ((dynamic)run.Get("FourOperationsReportHelper.fourOperationsReport"))["1"]);
		// After the download, the game with Id 2 is marked as cached in the content list.
		Assert.Contains((IEnumerable<dynamic>)run.Call("com.SoltaTra.Model.ContentsHelper", "get_PuzzleGames"), g => g.Id == 2 && g.Cache);
		// restarted by a click on the score screen, the new game is answered by the remote
		run.Do("click 885 1019", "wait 5.5");
		for (int i = 0; i < 10; i++)
		{
			Answer(run, true, true);
		}
		Assert.Contains("texture 1120,810,128,128 100", run.Show());
		// The other score-screen button leaves for the game list.
		run.Do("click 1162 1019", "wait 0.1");
		Assert.Contains("texture 1065,386,700,700 game2", run.Show());
	}

	[Fact]
	public void GameListPagesOpensALockedGamesPurchaseByClickOrRemoteAndLeavesOutGamesThisVersionCannotRun()
	{
		using var run = new GameRun();
		run.Do("wait 1", "click 1194 978", "click 195 1441", "wait 0.5", "click 1912 764", "wait 1");
		string screen = run.Show();
		// The list's second page shows game3 with a lock drawn over it.
		Assert.Contains("texture 282,386,700,700 game3", screen);
		Assert.Contains("texture 1351,672,128,128 lock", screen);
		// Clicking the locked game shows its purchase screen with game4. After it is closed, the
		// remote's RightArrow and Return open the same screen again.
		run.Do("click 1415 736", "wait 1");
		Assert.Contains("texture 674,448,700,700 game4", run.Show());
		run.Do("click 1164 1212", "key RightArrow", "key Return", "wait 1");
		Assert.Contains("texture 674,448,700,700 game4", run.Show());
		run.Do("click 1164 1212", "click 136 764", "wait 1");
		Assert.Contains("texture 282,386,700,700 game1", run.Show());
		var games = ((IEnumerable<dynamic>)run.Call("com.SoltaTra.Model.ContentsHelper", "get_PuzzleGames")).Select(g => (string)g.Module);
		// The content list holds four games in this order, including two Puzzle entries.
		Assert.Equal(new[] { "Puzzle", "FourOperations", "FamilyAlbum", "Puzzle" }, games);
		run.Do("click 109 84", "wait 0.1");
		Assert.Contains("button 15,1361,360,160 startgame", run.Show());

		// a build that runs three of the games: the last page holds one, and the remote's second place there takes nothing
		using var odd = new GameRun(sharedServer: run.Server);
		// The list of runnable modules is replaced before any screen of this run is opened.
		odd.Set("com.SoltaTra.Model.ConfigHelper", "Games", new List<string> { "BeatHamster", "Puzzle", "FourOperations" });
		string log = odd.Do("wait 1", "click 1194 978", "click 195 1441", "wait 0.5", "click 1912 764", "wait 1", "key RightArrow", "key Return", "wait 0.5");
		Assert.DoesNotContain("Exception", log);
		Assert.Contains("texture 282,386,700,700 game4", odd.Show());
	}

	[Theory]
	[InlineData("BeatHamsterReportHelper", "beatHamsterReports")]
	[InlineData("JigsawReportHelper", "jigsawReports")]
	[InlineData("FourOperationsReportHelper", "fourOperationsReport")]
	public void AReportKeepsTheLastTenScoresOfADifficulty(string helper, string field)
	{
		// No server is needed, because Update is called directly: twelve scores for one game and
		// difficulty.
		using var run = new GameRun(server: false);
		for (int score = 1; score <= 12; score++)
		{
			// Helpers whose field ends in "s" take an id and a difficulty before the score; the
			// other takes only a difficulty.
			run.Call(helper, "Update", field.EndsWith("s") ? new object[] { 1, 2, score } : new object[] { 2, score });
		}
		dynamic report = run.Get(helper + "." + field);
		// The first two scores are dropped, leaving 3 to 12 in order.
		Assert.Equal(Enumerable.Range(3, 10), field.EndsWith("s") ? report[0].Scores["2"] : report["2"]);
	}

	[Theory]
	[InlineData(0, 10, "Plus Minus")]
	[InlineData(1, 10, "Plus Minus Multiple Division")]
	[InlineData(3, 100, "Plus Minus Multiple Division")]
	public void FourOperationsGivesTenDifferentQuestionsWithTheRightAnswerAmongThreeOptions(int difficulty, int max, string operators)
	{
		// The module is created in the test's own context, with no GameRun, and filled by
		// OutOfQuestions.
		var module = new UnityEngine.GameObject("questions").AddComponent<FourOperationsModule>();
		module.OutOfQuestions(difficulty);
		var questions = (List<Question>)typeof(FourOperationsModule).GetField("Questions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
		// The default comparer must find all ten questions different.
		Assert.Equal(10, questions.Distinct(EqualityComparer<Question>.Default).Count());
		foreach (var q in questions)
		{
			Assert.Contains(q.Sign.ToString(), operators);
			// Both operands lie between 1 and max − 1, a division leaves no remainder, and the
			// result is among three different options with the same number of digits.
			Assert.InRange(q.RightOperand, 1, max - 1);
			Assert.InRange(q.LeftOperand, 1, max - 1);
			int result = q.Sign == Operator.Plus ? q.LeftOperand + q.RightOperand : q.Sign == Operator.Minus ? q.LeftOperand - q.RightOperand
				: q.Sign == Operator.Multiple ? q.LeftOperand * q.RightOperand : q.LeftOperand / q.RightOperand;
			Assert.Equal(result, q.Result);
			Assert.True(q.Sign != Operator.Division || q.LeftOperand % q.RightOperand == 0);
			Assert.Contains(result, q.Options);
			Assert.Equal(3, q.Options.Distinct().Count());
			Assert.All(q.Options, o => Assert.Equal(result.ToString().Length, o.ToString().Length));
		}
	}
}
