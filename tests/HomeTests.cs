/*
 * Checks the home screen and the music player through GameRun: the about and update dialogs, the
 * setting bar, feedback, double Escape to quit, and the music list's paging, download, caching and
 * search. Two runs started on one data directory show that the music switch and the seen update
 * tip are kept across starts. One test starts its own server on edited data so that this build
 * counts as the latest version.
 */
using System.IO;
using System.Linq;
using Xunit;

// The home buttons and the music player.
public class HomeTests
{
	[Fact]
	public void AboutMusicSwitchAndUpdateTipAreKeptAcrossStartsAndEscapeTwiceQuits()
	{
		string dataDir;
		using (var run = new GameRun())
		{
			dataDir = run.DataDir;
			run.Do("wait 1");
			// At the start the tip shows the server's latest version, 3.
			Assert.Contains("最新版本 Latest version: 3", run.Show());
			run.Do("click 1194 978", "click 74 76", "wait 0.1");
			Assert.Contains("版本 Version: EarlyLearning 2", run.Show());
			// Escape closes the about dialog, and the home buttons are drawn again.
			run.Do("key Escape", "wait 0.1");
			Assert.Contains("button 148,12,128,128 musicOnTV", run.Show());
			Assert.True((bool)run.Get("SoundPlayer.Player.musicAudio.isPlaying"));
			run.Do("click 212 76", "wait 0.1");
			Assert.Contains("button 148,12,128,128 musicOffTV", run.Show());
			Assert.False((bool)run.Get("SoundPlayer.Player.musicAudio.isPlaying"));
		}
		// A new run on the first run's data directory loads what that run saved.
		using (var again = new GameRun(dataDir: dataDir))
		{
			again.Do("wait 1");
			string screen = again.Show();
			Assert.Contains("musicOffTV", screen);
			// The update tip shown in the first run is not shown again.
			Assert.DoesNotContain("updateTips", screen);
			Assert.False((bool)again.Get("SoundPlayer.Player.musicAudio.isPlaying"));
			// The first Escape only shows a prompt to press again; the second one quits.
			string log = again.Do("key Escape", "wait 0.1");
			Assert.Contains("再按一次离开", log);
			Assert.DoesNotContain("Application.Quit", log);
			Assert.Contains("Application.Quit", again.Do("key Escape"));
		}
	}

	[Fact]
	public void SettingBarOpensHomePageUpdateDialogAndFeedback()
	{
		using var run = new GameRun();
		// The Menu key opens the setting bar.
		run.Do("wait 1", "click 1194 978", "key Menu");
		string screen = run.Show();
		Assert.Contains("button 286,12,128,128 home", screen);
		Assert.Contains("button 562,12,128,128 feedback", screen);
		Assert.Contains("OpenURL http://home.example/", run.Do("click 350 76"));
		run.Do("click 488 76", "wait 0.1");
		Assert.Contains("发现新版本！", run.Show());
		Assert.Contains("当前版本 Current version: 2", run.Show());
		// The update dialog's button opens the same page, closes the tip and records the tip
		// version 3 in ConfigHelper.
		Assert.Contains("OpenURL http://home.example/", run.Do("click 854 978", "wait 0.1"));
		Assert.DoesNotContain("updateTips", run.Show());
		Assert.Equal("3", run.Call("com.SoltaTra.Model.ConfigHelper", "get_TipsVersion"));

		run.Do("key Menu", "click 626 76", "wait 0.1");
		Assert.Contains("意见反馈 Feedback", run.Show());
		// Submitting empty feedback asks for content to be entered.
		Assert.Contains("请输入反馈内容", run.Do("click 884 1028"));
		run.Do("click 1000 700", "type 很好玩");
		Assert.Contains("field 524,568,1000,340 很好玩", run.Show());
		// Submitting typed text thanks the user and closes the dialog.
		Assert.Contains("谢谢您的反馈", run.Do("click 884 1028", "wait 1"));
		Assert.DoesNotContain("意见反馈", run.Show());
		run.Do("key Menu");
		// A second Menu press closes the bar, so no home button is drawn.
		Assert.DoesNotContain("home", run.Do("key Menu", "show"));
	}

	// A server naming this build's version: no tip at the start, and the update button says it is the latest.
	[Fact]
	public void TheUpdateDialogSaysWhenThisIsTheLatestVersion()
	{
		string serverData = Directory.CreateTempSubdirectory("server").FullName;
		string data = File.ReadAllText(Path.Combine(GameRun.Root, "stubs", "ApiServer", "data", "data.json"));
		// The shipped server data, copied with LatestVersion set to 2, the build's own version.
		File.WriteAllText(Path.Combine(serverData, "data.json"), data.Replace("\"LatestVersion\": \"3\"", "\"LatestVersion\": \"2\""));
		// Port 0 lets the server take a free port.
		var server = new ApiServer.Server(serverData, 0);
		server.Start();
		using var run = new GameRun(sharedServer: server);
		run.Do("wait 1");
		Assert.DoesNotContain("updateTips", run.Show());
		run.Do("key Menu", "click 488 76", "wait 0.1");
		Assert.Contains("已是最新版本！", run.Show());
		// A shared server is not stopped by the run's Dispose, so the test stops it here.
		server.Stop();
	}

	[Fact]
	public void MusicPlayerPagesPlaysCachesAndSearches()
	{
		using var run = new GameRun();
		run.Do("wait 1", "click 1194 978", "click 195 1441", "wait 0.5");
		// a category whose query failed is asked again from its tab
		run.Server.Stop();
		// With the server stopped, the category's query fails and no songs are listed.
		run.Do("click 1900 76", "wait 1");
		Assert.Contains("没有歌曲 No songs", run.Show());
		run.Server.Start();
		// Once the server is running again, the category's tab sends its query again.
		run.Do("click 375 85", "wait 1");
		string screen = run.Show();
		Assert.Contains("button 224,190,780,125 小星星", screen);
		Assert.Contains("button 1044,1205,780,125 采蘑菇的小姑娘", screen);
		Assert.Contains("button 1848,700,128,128 next", screen);
		Assert.Contains("label 874,1370,300,80 1/2", screen);
		// The next page shows the second page of songs, and it has no next button.
		run.Do("click 1912 764", "wait 1");
		screen = run.Show();
		Assert.Contains("button 224,190,780,125 外婆的澎湖湾", screen);
		Assert.Contains("label 874,1370,300,80 2/2", screen);
		Assert.DoesNotContain(" next", screen);

		// back to page 1, the first song: downloaded with its progress, cached, then played
		run.Do("click 136 764", "click 614 252", "wait 0.2");
		// During the download the song's row shows its progress, here 40%, before a texture
		// replaces it.
		Assert.Contains("label 804,190,150,125 40%", run.Show());
		run.Do("wait 0.4");
		Assert.Contains("texture 804,190,150,125 ", run.Show());
		// The song is cached as one wav file and is listed in cacheSongs with Cache 1.
		Assert.Single(Directory.GetFiles(Path.Combine(run.DataDir, "cache"), "*.wav"));
		var cached = (System.Collections.IList)run.Get("SongsHelper.cacheSongs");
		dynamic song = Assert.Single(cached.Cast<object>());
		Assert.Equal("小星星", (string)song.Name);
		Assert.Equal(1f, (float)song.Cache);

		run.Do("click 1300 85", "type 小", "click 1730 85", "wait 1");
		var found = run.Show().Split('\n').Where(l => l.StartsWith("button 224,") || l.StartsWith("button 1044,")).ToList();
		// Searching for "小" lists more than two songs, and each contains it.
		Assert.True(found.Count > 2);
		Assert.All(found, l => Assert.Contains("小", l));
	}
}
