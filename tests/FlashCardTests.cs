using System.IO;
using Xunit;

// The flash cards (local, downloaded, word cards) and the cartoon guide on them.
public class FlashCardTests
{
	/// <summary>
	/// The clip last given to the sound player; tests compare it by reference to tell which voice
	/// spoke.
	/// </summary>
	const string Voice = "SoundPlayer.player.soundAudio.clip";

	/// <summary>
	/// tab is a command run after entering, before the chapter tap; wait is how long the chapter
	/// gets to load after that tap.
	/// </summary>
	static string Open(GameRun run, string tab, string card, float wait)
	{
		return run.Do("wait 1", "click 1194 978", tab, "wait 1", "click " + card, "wait " + wait);
	}

	[Fact]
	public void TheLocalChapterShowsItsCardsAndItsReportGetsTheTimeSpent()
	{
		using var run = new GameRun();
		Open(run, "", "594 560", 1);
		string screen = run.Show();
		Assert.Contains("label 1312,402,128,128 píng guǒ", screen);
		Assert.Contains("label 1445,680,128,128 苹果", screen);
		Assert.Contains("label 1445,955,128,128 Apple", screen);
		Assert.Contains("label 145,350,128,64 1/3", screen);
		// the speakers: English, then Chinese again (the card began with it)
		object chinese = run.Get(Voice);
		run.Do("click 1376 934");
		// The English speaker replaces the clip.
		Assert.NotSame(chinese, run.Get(Voice));
		run.Do("click 1376 664");
		// The Chinese speaker brings back the very clip the card began with.
		Assert.Same(chinese, run.Get(Voice));
		run.Do("click 1152 768", "wait 1");
		Assert.Contains("label 1445,680,128,128 香蕉", run.Show());
		run.Do("click 64 768", "wait 1");
		Assert.Contains("label 145,350,128,64 1/3", run.Show());
		// automatic change: a countdown from 5, then the next card
		run.Do("click 1024 1144", "wait 2.5");
		// 2.5 s into the countdown from 5 the label reads 3.
		Assert.Contains("label 970,1090,100,100 3", run.Show());
		run.Do("wait 3");
		// Another 3 s is past the 5 s countdown, so the page moves from 1/3 to 2/3.
		Assert.Contains("label 145,350,128,64 2/3", run.Show());
		run.Do("click 1024 1144");
		// the enlarged showcase hides the words; the cross makes it small again
		run.Do("click 995 420", "wait 1");
		screen = run.Show();
		Assert.Contains("crosses", screen);
		Assert.DoesNotContain("香蕉", screen);
		run.Do("click 1512 328", "wait 1");
		Assert.Contains("texture 990,350,80,80 plus", run.Show());
		// the card strip from the page label: a tap on the third card
		run.Do("click 209 382", "wait 0.5");
		Assert.Contains("texture 1065,589,330,330 3", run.Show());
		run.Do("click 1230 754", "wait 1");
		screen = run.Show();
		Assert.Contains("label 145,350,128,64 3/3", screen);
		Assert.DoesNotContain("border", screen);
		// past the last card: the end overlay, gone on a tap
		run.Do("click 1152 768");
		Assert.Contains("finish", run.Show());
		run.Do("click 1000 200");
		Assert.DoesNotContain("finish", run.Show());
		string log = run.Do("click 109 84", "wait 0.5");
		Assert.Contains("texture 300,297,128,256 objectCard", run.Show());
		Assert.DoesNotContain("Exception", log);
		dynamic report = run.Call("ChapterReportHelper", "Find", 1);
		dynamic history = run.Get("HistoryReportHelper.Today.Chapter");
		// The waits while the chapter is open add up to 12.5 s; the range leaves room around that.
		Assert.InRange((float)report.Duration, 9f, 30f);
		// The chapter report and today's history entry get the same duration.
		Assert.Equal((float)report.Duration, (float)history[0].Duration);
	}

	[Fact]
	public void AServerChapterIsDownloadedWithTheBulbCancelledOnTheThirdTapAndKept()
	{
		string dataDir;
		using (var run = new GameRun())
		{
			dataDir = run.DataDir;
			// A wait of only 0.1 s catches the download still running, with the bulb off.
			Open(run, "", "1024 560", 0.1f);
			Assert.Contains("texture 949,440,150,150 lightBulbOff", run.Show());
			// The second tap only warns; the third cancels.
			Assert.Contains("再点击一次取消下载", run.Do("click 1024 560"));
			run.Do("click 1024 560", "wait 1");
			Assert.DoesNotContain("lightBulb", run.Show());
			// A cancelled download leaves nothing in the cache folder.
			Assert.Empty(Directory.GetFiles(Path.Combine(dataDir, "cache")));
			run.Do("click 1024 560", "wait 0.3");
			Assert.Contains("label 949,410,150,30 ", run.Show());
			run.Do("wait 1");
			Assert.Contains("label 1445,680,128,128 猫", run.Show());
			run.Do("click 109 84");
			Assert.True((bool)((dynamic)run.Call("com.SoltaTra.Model.ContentsHelper", "get_ObjectCards"))[1].Cache);
		}
		// the next start, without the server, opens it from the kept copy at once
		using (var run = new GameRun(server: false, dataDir: dataDir))
		{
			// The second start reuses the first run's data folder, so the chapter is still marked
			// as kept.
			Assert.True((bool)((dynamic)run.Call("com.SoltaTra.Model.ContentsHelper", "get_ObjectCards"))[1].Cache);
			run.Do("wait 1", "click 1024 560", "wait 0.1");
			Assert.Contains("label 1445,680,128,128 猫", run.Show());
		}
	}

	[Fact]
	public void WordCardsShowTheCiRowWithItsSpeakerAndTheStrokeAnimation()
	{
		using var run = new GameRun();
		Open(run, "click 1979 777", "594 560", 1.5f);
		string screen = run.Show();
		Assert.Contains("label 1445,530,128,128 人", screen);
		Assert.Contains("label 1312,850,128,128 组词:", screen);
		Assert.Contains("label 1445,805,128,128 大人", screen);
		object chinese = run.Get(Voice);
		run.Do("click 1362 800");
		Assert.NotSame(chinese, run.Get(Voice));
		// a tap on the card turns it to its strokes
		dynamic strokes = run.Call("UnityEngine.GameObject", "Find", "bihua");
		// The stroke animation idles until the card is tapped.
		Assert.False((bool)strokes.GetComponent("Animation").isPlaying);
		run.Do("click 600 700", "wait 0.1");
		Assert.True((bool)strokes.GetComponent("Animation").isPlaying);
	}

	[Fact]
	public void TheCartoonGuideGreetsDrinksGoesHomeAndSpeaks()
	{
		using var run = new GameRun();
		Open(run, "", "594 560", 1);
		run.Do("click 1197 1052");
		Assert.Contains("texture 1314,990,332.8,130 1", run.Show());
		run.Do("click 1480 1055", "wait 1");
		// The drink voice plays 1 s after the tap, and "thanks" follows 3 s later.
		Assert.Equal("drink", ((dynamic)run.Get(Voice)).name);
		run.Do("wait 3");
		Assert.Equal("thanks", ((dynamic)run.Get(Voice)).name);
		// speaking with the voice: the mouth moves
		string mouths = "";
		run.Do("click 1376 664");
		for (int i = 0; i < 3; i++)
		{
			mouths += run.Show();
			run.Do("wait 0.1");
		}
		// Three frames 0.1 s apart are joined; at least one of them ends with mouth texture 1 or 2
		// at 48x48.
		Assert.Matches(@",48,48 [12]\n", mouths);
		// home: small at the corner, silent there; a tap brings it back
		run.Do("click 1197 1052", "click 1480 925", "wait 1.5");
		// At home the guide is drawn 204.8 square; back out it is 384 square.
		Assert.Contains(",204.8,204.8 ", run.Show());
		run.Do("click 1700 1400", "wait 1.5");
		Assert.Contains(",384,384 ", run.Show());
	}
}
