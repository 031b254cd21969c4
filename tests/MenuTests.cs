using Xunit;

// The main menu's tabs, pages, swipe and remote, and a cartoon.
public class MenuTests
{
	/// <summary>
	/// The selected page dot moves 80 to the right per page.
	/// </summary>
	const string Page1 = "texture 976,1195,64,64 dotSelect", Page2 = "texture 1056,1195,64,64 dotSelect";

	[Fact]
	public void TabsPagesSwipeAndTheRemoteMoveThroughTheCardViews()
	{
		using var run = new GameRun();
		// 1979 777 and 64 777 are the tab arrows. Each one moves between word cards, object cards
		// and cartoons.
		run.Do("wait 1", "click 1194 978", "click 1979 777", "wait 1");
		Assert.Contains("texture 300,297,128,256 wordCard", run.Show());
		run.Do("click 64 777", "wait 1");
		Assert.Contains("texture 300,297,128,256 objectCard", run.Show());
		run.Do("click 64 777", "wait 1");
		string screen = run.Show();
		Assert.Contains("texture 300,297,128,256 cartoon", screen);
		Assert.Contains(Page1, screen);
		// the button, a swipe back, a swipe on
		run.Do("click 1832 764", "wait 1");
		Assert.Contains(Page2, run.Show());
		// Dragging to the right goes back a page, and dragging to the left goes on.
		run.Do("drag 900 700 1300 700", "wait 1");
		Assert.Contains(Page1, run.Show());
		run.Do("drag 1300 700 900 700", "wait 1");
		Assert.Contains(Page2, run.Show());
		// the remote: right past the empty places to "next", left to "previous", Enter; up to "about"
		run.Do("key RightArrow");
		Assert.Contains("texture 1768,764,128,128 simulateclick", run.Show());
		run.Do("key LeftArrow", "key LeftArrow", "key Return", "wait 1");
		screen = run.Show();
		Assert.Contains(Page1, screen);
		Assert.Contains("texture 152,764,128,128 simulateclick", screen);
		run.Do("key UpArrow");
		Assert.Contains("texture 10,76,128,128 simulateclick", run.Show());
	}

	[Fact]
	public void ACartoonIsPlayedFromTheAddressTheServerGives()
	{
		using var run = new GameRun();
		run.Do("wait 1", "click 1194 978", "click 64 777", "wait 1");
		string log = run.Do("click 594 560", "wait 0.5");
		// The movie address is built from the server's prefix, so it follows whatever port the
		// server got.
		Assert.Contains("PlayFullScreenMovie " + run.Server.Prefix + "/files/movies/bear.mp4", log);
		Assert.DoesNotContain("Exception", log);
	}
}
