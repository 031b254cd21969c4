/*
 * Checks the menu reached with and without the API server, and that the info saved by a start with
 * the server is used by a later start without it on the same data directory.
 */
using Xunit;

// The start.
public class StartTests
{
	[Fact]
	public void WithNoServerTheMainMenuShowsTheNetworkTipAndTheLocalChapter()
	{
		using var run = new GameRun(server: false);
		string log = run.Do("wait 1");
		// Without the server the network failure tip is logged, yet the menu still shows chapter
		// card 1 and its buttons.
		Assert.Contains("连接网络失败", log);
		string screen = run.Show();
		Assert.Contains("texture 293,278,1462,1000 frame", screen);
		Assert.Contains("texture 300,297,128,256 objectCard", screen);
		Assert.Contains("texture 394,360,400,400 1", screen);
		Assert.Contains("button 10,12,128,128 about", screen);
		Assert.Contains("button 148,12,128,128 musicOnTV", screen);
		Assert.Contains("button 15,1361,360,160 startgame", screen);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void WithTheServerItsChaptersShowAndTheSavedInfoServesTheNextStartWithout()
	{
		string dataDir;
		using (var run = new GameRun())
		{
			dataDir = run.DataDir;
			string log = run.Do("wait 1");
			Assert.Contains("最新版本 Latest version: 3", run.Show());
			// Closes the version tip; after 0.1 s updateTips is gone and the chapter cards show.
			run.Do("click 1194 978", "wait 0.1");
			string screen = run.Show();
			Assert.Contains("texture 394,360,400,400 1", screen);
			Assert.Contains("texture 824,360,400,400 2", screen);
			Assert.Contains("texture 1390,440,128,128 lock", screen);
			Assert.Contains("texture 530,860,128,128 lock", screen);
			Assert.DoesNotContain("updateTips", screen);
			Assert.Equal(50, run.Get("EarlyLearningHelper.Basics.Points"));
			Assert.DoesNotContain("Exception", log);
		}
		using (var again = new GameRun(server: false, dataDir: dataDir))
		{
			Assert.Contains("连接网络失败", again.Do("wait 1"));
			Assert.Equal(50, again.Get("EarlyLearningHelper.Basics.Points"));
			// A card at y 780, a row below 360, comes from the saved info, as do the five
			// chapters.
			Assert.Contains("texture 394,780,400,400 ", again.Show());
			Assert.Equal(5, again.Get("EarlyLearningHelper.Chapters.Count"));
		}
	}
}
