using Xunit;

// Job 1: the start.
public class StartTests
{
	[Fact]
	public void WithNoServerTheMainMenuShowsTheNetworkTipAndTheLocalChapter()
	{
		using var run = new GameRun(server: false);
		string log = run.Do("wait 1");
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
}
