/*
 * Tests single engine components directly through Host, which sets the screen, sends clicks, drags
 * and keys, advances frames and time, and records draws in DrawLog. Each test but the last calls
 * Start to boot the engine on the game's Resources folder with a new temporary directory, builds
 * one component, runs simulated time and checks its callbacks, draws or files. The last test
 * starts two GameRun instances on one data directory and checks what the second reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the start, the menu, the flash cards and the cartoons rest on, called in the default load context ("Host": tests that drive the engine there run one at a time).
[Collection("Host")]
public class RuleTests
{
	/// <summary>
	/// Restores the 2048x1536, 160 dpi screen before each boot and passes one new temporary
	/// directory as both of Start's last two arguments; it is returned so a test can look at the
	/// files written there.
	/// </summary>
	static string Start()
	{
		string dir = Directory.CreateTempSubdirectory("rules").FullName;
		Host.SetScreen(2048, 1536, 160);
		Host.Start(Path.Combine(GameRun.Root, "src", "Assets", "Resources"), dir, dir);
		return dir;
	}

	// draws a pager's three pages as labels, or moves a remote, in OnGUI
	class GuiHost : MonoBehaviour
	{
		/// <summary>
		/// When left null, OnGUI draws only Remote.
		/// </summary>
		public PageScroller Pager;
		public TVRemoteControl Remote;
		public int Outside;
		void OnGUI()
		{
			if (Pager == null) { Remote.OnDraw(1f); return; }
			// This button lies inside the pager's area (250..350 by 150..250) and is drawn before
			// the pager, so in the "button" case it takes the press and release.
			GUI.Button(new Rect(250, 150, 100, 100), "over");
			Pager.OnDraw(new Rect(100, 100, 1000, 500));
			// In the "button" case this click must count once here, while the pager reports no tap
			// and turns no page.
			if (GUI.Button(new Rect(1150, 100, 100, 100), "outside")) Outside++;
		}
	}

	/// <summary>
	/// On the 16:9 TV, Scale is 1080/1536 = 0.703125, and Width is 1920/0.703125 = 2730.67, kept as
	/// 2730; the design is centred, so card x is (1920 − 1440)/2 + 394 × 0.703125 = 240 + 277.03 =
	/// 517.03.
	/// </summary>
	[Theory]
	[InlineData(2048, 1536, 160f, false, 2048, 1f, 394f)]		// a 4:3 tablet: the design as it is
	[InlineData(1920, 1080, 160f, false, 2730, 0.703125f, 517.03f)]	// a 16:9 TV: the design centred
	[InlineData(1280, 800, 320f, true, 1536, 0.8333333f, 311.88f)]	// a phone (4.7 inches): Height 960
	public void ScreenRectsScaleTheDesignToTheScreen(int w, int h, float dpi, bool phone, int width, float scale, float cardX)
	{
		Host.SetScreen(w, h, dpi);
		var screen = new CHScreen();
		// Height is set from IsPhone before Width and Scale are read; Scale comes out as screen
		// height over Height, so on the phone it is 800/960 = 0.8333 and Width is 1280/0.8333 =
		// 1536.
		screen.Height = screen.IsPhone ? 960 : 1536;
		Assert.Equal(phone, screen.IsPhone);
		Assert.Equal(width, screen.Width);
		Assert.Equal(scale, screen.Scale, 4);
		// CanvasRect multiplies each coordinate by Scale and adds no offset.
		Assert.Equal(new Rect(10 * scale, 12 * scale, 128 * scale, 128 * scale), screen.CanvasRect(10, 12, 128, 128));
		Rect card = screen.DesignRect(394, 360, 400, 400);
		// DesignRect scales by screen height over 1536 even when Height is 960: on the phone
		// 800/1536 = 0.5208, offset (1280 − 2048 × 0.5208)/2 = 106.67, plus 394 × 0.5208 = 205.21,
		// gives 311.88.
		Assert.Equal(cardX, card.x, 1);
		Assert.Equal(400f * h / 1536, card.width, 3);
		Assert.Equal(screen.CanvasRectNonScale(394, 360, 400, 400).y, card.y);
		// Integer arithmetic: on the TV 60 × 1080 / 1536 is 42.
		Assert.Equal(60 * h / 1536, screen.FontSizeNonScale(60));
		// Puts the tablet screen back so later tests don't inherit this case's size.
		Host.SetScreen(2048, 1536, 160);
	}

	/// <summary>
	/// The pager spans 1000 pixels per page from x 100, so a swipe of 300 is 0.3 page.
	/// </summary>
	[Theory]
	[InlineData("tap", 0, 1)]
	[InlineData("1000 400 700 400", 1, 0)]		// a swipe of 0.3 page turns it
	[InlineData("1000 400 900 400", 0, 0)]		// a small one goes back
	[InlineData("500 400 1400 400", 0, 0)]		// before the first page nothing turns
	[InlineData("button", 0, 0)]				// a button over the pages takes the release: no drag later
	public void PagesTurnOnSwipesAndReportTaps(string gesture, int page, int taps)
	{
		Start();
		var pager = new PageScroller(ORIENTATION.HORIZONTAL, 3);
		int shown = 0, clicks = 0;
		Vector2 at = default;
		pager.OnFinishSwitch += i => shown = i;
		pager.OnClick += () => { clicks++; at = Event.current.mousePosition; };
		pager.OnViewPage += () => GUI.Label(new Rect(1000, 0, 10, 10), "page 2");
		var host = new GameObject("pager").AddComponent<GuiHost>();
		host.Pager = pager;
		// A tap at (600, 300) is reported at (500, 200), relative to the pager's corner (100,
		// 100).
		if (gesture == "tap") Host.Click(600, 300);
		else if (gesture == "button") { Host.Click(300, 200); Host.Click(1200, 150); Assert.Equal(1, host.Outside); }
		else { var p = gesture.Split(' ').Select(float.Parse).ToArray(); Host.Drag(p[0], p[1], p[2], p[3]); }
		Host.Wait(1);
		Assert.Equal(page, shown);
		Assert.Equal(taps, clicks);
		if (taps > 0) Assert.Equal(new Vector2(500, 200), at);
		// The label from OnViewPage sits at 1100 on page 0 and one page width further left per
		// turn, so 100 on page 1.
		Assert.Equal(1100 - 1000 * page, Host.DrawLog.Single(d => d.Name == "page 2").Rect.x, 1);
		// Each call steps one page on and stops at the last: from page 0 or 1, three calls end on
		// 2.
		pager.AutoMotion(true);
		pager.AutoMotion(true);
		pager.AutoMotion(true);
		Host.Wait(1);
		Assert.Equal(2, shown);
		// A target before the first page ends on page 0.
		pager.MotionTo(-4);
		Host.Wait(1);
		Assert.Equal(0, shown);
	}

	[Fact]
	public void TheRemoteSkipsDisabledAndSamePlacesStopsAtEdgesAndSelects()
	{
		Start();
		TVRemoteControl.KeyUpTime = -1;
		// Each hotspot's rect starts at x = 100 × id, so a drawn position tells which one is
		// current.
		Func<int, bool, Hotspot> h = (id, on) => new Hotspot(id, new Rect(100 * id, 0, 10, 10), on);
		// The cursor starts on id 4, the second row's first cell: the first right press lands on
		// 7.
		var remote = new TVRemoteControl(new Hotspot[,] {
			{ h(1, true), h(1, true), h(2, true), h(3, true) },
			{ h(4, true), h(5, false), h(6, false), h(7, true) } }, 1, 0);
		var chosen = new List<int>();
		remote.OnSelect += chosen.Add;
		new GameObject("remote").AddComponent<GuiHost>().Remote = remote;
		Host.Frame();
		var moves = new List<int>();
		foreach (var key in new[] { KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.Return })
		{
			Host.Key(key);
			moves.Add(remote.CurrentId);
		}
		// right past the two disabled to 7, up to 3, right stays, down to 7 and stays, left past the disabled to 4 and stays
		Assert.Equal(new[] { 7, 3, 3, 7, 7, 4, 4, 4 }, moves);
		Assert.Equal(new[] { 4 }, chosen);
		// The last draw is the highlight on hotspot 4, whose rect spans 400..410: its centre 405
		// less 64.
		Assert.Equal(405 - 64, Host.DrawLog.Last().Rect.x);
	}

	/// <summary>
	/// Each update moves progress on by step and passes 2 + 8 × ease(progress), with progress held
	/// at 1: linear 0.25 gives 4, 6, 8, 10; easeOutCubic at 0.5 gives 1 − 0.5³ = 0.875, so 9;
	/// bounce reaches 1.2 on its fourth step, which yields 10.
	/// </summary>
	[Theory]
	[InlineData(EaseType.linear, 1f, new[] { 10f })]
	[InlineData(EaseType.linear, 0.25f, new[] { 4f, 6f, 8f, 10f })]
	[InlineData(EaseType.easeOutCubic, 0.5f, new[] { 9f, 10f })]
	[InlineData(EaseType.bounce, 0.3f, new[] { 7.445f, 8.18f, 9.905f, 10f })]
	public void EasingsEndOnTheirTargetThenCallTheEnd(EaseType type, float step, float[] values)
	{
		Start();
		var seen = new List<float>();
		int ends = 0;
		// The end callback checks as it runs that every value has already come, so it must follow
		// the last update.
		EvaluateAnimation.StartEasing(type, 2, 10, step, v => seen.Add(v), () => { ends++; Assert.Equal(values.Length, seen.Count); });
		Host.Wait(1);
		Assert.Equal(values, seen.Select(v => (float)Math.Round(v, 4)));
		Assert.Equal(1, ends);
		Rect end = default;
		EvaluateAnimation.StartEasingRect(type, new Rect(0, 160, 1216, 1216), new Rect(256, 0, 1536, 1536), step, r => end = r);
		Host.Wait(1);
		Assert.Equal(new Rect(256, 0, 1536, 1536), end);
	}

	[Theory]
	[InlineData("Interface/Menu/lock.png", 4)]
	[InlineData("Interface/Menu/none.png", 1)]
	public void TexturesLoadBehindAClearPlaceholder(string file, int width)
	{
		Start();
		var loader = new TextureLoader();
		// The indexer returns a 1-pixel clear texture at once and hands the loaded one to the
		// callback later; for the missing file the width is still 1 after the wait.
		Texture2D shown = loader["file://" + Path.Combine(GameRun.Root, "src", "Assets", "Resources", file), t => shown = t, Priority.Normal];
		Assert.Equal(1, shown.width);
		Assert.Equal(0f, shown.GetPixelBilinear(0.5f, 0.5f).a);
		Host.Wait(0.2f);
		Assert.Equal(width, shown.width);
		loader.DestroyTexture();
		Host.Frame();
		// Unity's bool conversion is false for a destroyed object: DestroyTexture destroys the
		// loaded texture, while the placeholder left for the missing file survives.
		Assert.Equal(width == 1, (bool)shown);
	}

	[Fact]
	public void BundlesDownloadWithProgressAreKeptAndCanBeCancelled()
	{
		string dir = Start();
		var server = new ApiServer.Server(Path.Combine(GameRun.Root, "stubs", "ApiServer", "data"), 0);
		server.Start();
		try
		{
			var manager = new MJAssetsManager();
			AssetBundle bundle = null;
			manager.isDoneEvent += e => bundle = e.assetBundle;
			string url = server.Prefix + "/bundles/chapter2";
			// Progress is −1 while nothing loads, and again after a cancel or a finished load.
			Assert.Equal(-1f, manager.Progress);
			// cancelled halfway: nothing comes, nothing is kept
			EngineBehaviour.Runner.StartCoroutine(manager.DownLoadAsset(url, true, true));
			Host.Wait(0.2f);
			Assert.InRange(manager.Progress, 0.2f, 0.6f);
			manager.DisposeAssets();
			Assert.Equal(-1f, manager.Progress);
			Host.Wait(1);
			Assert.Null(bundle);
			// A cancelled download leaves no file in the directory Start gave.
			Assert.Empty(Directory.GetFiles(dir));
			// in full: the bundle, a kept copy that the next load reads at once
			EngineBehaviour.Runner.StartCoroutine(manager.DownLoadAsset(url, true, true));
			Host.Wait(1);
			Assert.Equal(-1f, manager.Progress);
			Assert.NotNull(bundle.LoadAsset<TextAsset>("List"));
			// The kept copy is named by the MD5 hash of the URL.
			Assert.Equal(Md5Hash.GetMd5Hash(url), Path.GetFileName(Directory.GetFiles(dir).Single()));
			bundle = null;
			manager.DisposeAssets();
			server.Stop();
			// With the server stopped a bundle still arrives within two frames, so it comes from
			// the kept copy.
			EngineBehaviour.Runner.StartCoroutine(manager.DownLoadAsset(url, true, true));
			Host.Frames(2);
			Assert.NotNull(bundle);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void ChapterReportsAndTodaysHistoryAddUpAndAreKept()
	{
		string dataDir;
		using (var run = new GameRun(server: false))
		{
			dataDir = run.DataDir;
			// Find returns the same object for an id, so the Duration changed on it is what Update
			// saves; the reload shows 2.5, so a new report starts at 0.
			dynamic report = run.Call("ChapterReportHelper", "Find", 7);
			report.Duration += 2.5f;
			Assert.Same(report, run.Call("ChapterReportHelper", "Find", 7));
			dynamic today = run.Get("HistoryReportHelper.Today");
			// Entries for one chapter add up: 2.5 + 1 = 3.5 in one entry and chapter 8 in another,
			// two in all.
			today.AddChapterHistory(7, 2.5f);
			today.AddChapterHistory(7, 1f);
			today.AddChapterHistory(8, 1f);
			run.Call("ChapterReportHelper", "Update");
			run.Call("HistoryReportHelper", "Update");
		}
		using (var again = new GameRun(server: false, dataDir: dataDir))
		{
			Assert.Equal(2.5f, (float)((dynamic)again.Call("ChapterReportHelper", "Find", 7)).Duration);
			dynamic chapters = again.Get("HistoryReportHelper.Today.Chapter");
			Assert.Equal(2, chapters.Count);
			Assert.Equal(3.5f, (float)chapters[0].Duration);
			Assert.Equal(DateTime.Today.ToString("d"), again.Get("HistoryReportHelper.Today.Date"));
		}
	}
}
