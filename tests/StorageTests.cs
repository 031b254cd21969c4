/*
 * Checks the game's storage: each stored name maps to a file under persistent whose name is the
 * lower-case hex MD5 of the name and whose text is XXTEA-encrypted with Key, which FilePath and
 * Stored reproduce to read what the game wrote. Most tests drive or call into one GameRun, then
 * start a second on the same data directory to see what is read back. Config defaults, song paging
 * and cache, damaged files and usage time are covered the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Storage (XXTEA, MD5 file names, damaged files), usage time, and the rules of ConfigHelper and SongsHelper.
public class StorageTests
{
	/// <summary>
	/// The key the stored files are encrypted with; decrypting with any other makes NetDecrypt
	/// throw.
	/// </summary>
	const string Key = "SoltaTraEarlyLearning";
	/// <summary>
	/// ConfigHelper is called by its full name; the other helpers are called by bare name.
	/// </summary>
	const string Config = "com.SoltaTra.Model.ConfigHelper";

	static string FilePath(string dataDir, string name)
	{
		return Path.Combine(dataDir, "persistent", Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(name))));
	}

	static string Stored(GameRun run, string name)
	{
		return XXTEA.NetDecrypt(File.ReadAllText(FilePath(run.DataDir, name)), Key);
	}

	[Theory]
	[InlineData("")]
	[InlineData("{\"Key\":\"BGMusicSwitch\",\"Value\":\"0\"}")]
	[InlineData("水果乐园 Fruits 1234567")]
	public void XxteaRoundTripNeedsTheKey(string text)
	{
		string secret = XXTEA.NetEncrypt(text, Key);
		Assert.Equal(text, XXTEA.NetDecrypt(secret, Key));
		// An empty text is skipped because every string contains the empty string.
		if (text.Length > 0)
		{
			Assert.DoesNotContain(text, Encoding.UTF8.GetString(Convert.FromBase64String(secret)));
		}
		Assert.ThrowsAny<Exception>(() => XXTEA.NetDecrypt(secret, "AnotherKey"));
	}

	[Fact]
	public void SettingsReportsAndInfoAreSavedEncryptedAndReadBackOnTheNextStart()
	{
		string dataDir;
		using (var run = new GameRun())
		{
			dataDir = run.DataDir;
			// The second click falls inside the music button (148..276 by 12..140), switching
			// background music off before the purchase.
			run.Do("wait 1", "click 1194 978", "click 212 76", "click 1454 560", "wait 1", "click 884 1212", "wait 1", "pause"); // a purchase saves the info
			// The raw file doesn't show the setting, so it is stored encrypted.
			Assert.DoesNotContain("BGMusicSwitch", File.ReadAllText(FilePath(run.DataDir, "config")));
			Assert.Contains("{\"Key\":\"BGMusicSwitch\",\"Value\":\"0\"}", Stored(run, "config"));
			Assert.Contains("\"Date\":\"" + DateTime.Today.ToString("d") + "\"", Stored(run, "historyReport"));
			Assert.Contains("动物乐园", Stored(run, "info2_2"));

			run.Call("StorageHelper", "Save", new List<string> { "a", "中" }, "roundtrip");
			Assert.Equal("[\"a\",\"中\"]", Stored(run, "roundtrip"));
			// Read is generic, so it is found by reflection in the game's assembly, reached
			// through the type of a loaded object.
			var read = run.Get("EarlyLearningHelper.Basics").GetType().Assembly.GetType("StorageHelper").GetMethod("Read").MakeGenericMethod(typeof(List<string>));
			Assert.Equal(new List<string> { "a", "中" }, read.Invoke(null, new object[] { "roundtrip" }));
		}
		using (var again = new GameRun(server: false, dataDir: dataDir))
		{
			again.Do("wait 1");
			Assert.Equal("0", again.Call(Config, "get_BackgroundMusicSwitch"));
			Assert.Contains(((IList)again.Get("EarlyLearningHelper.Chapters")).Cast<dynamic>(), c => (string)c.Name == "动物乐园");
			Assert.Contains("button 148,12,128,128 musicOffTV", again.Show());
			var cartoons = ((IList)again.Call("com.SoltaTra.Model.ContentsHelper", "get_Cartoons")).Cast<dynamic>().Select(c => (string)c.Name).ToList();
			Assert.Equal(cartoons.Distinct(), cartoons); // the built-in cartoons once, though the saved list came with them
		}
	}

	[Theory]
	[InlineData("config")]
	[InlineData("historyReport")]
	[InlineData("info2_2")]
	public void ADamagedFileIsReportedAndCleared(string name)
	{
		string dataDir = Directory.CreateTempSubdirectory("game").FullName;
		Directory.CreateDirectory(Path.Combine(dataDir, "persistent"));
		File.WriteAllText(FilePath(dataDir, name), "not XXTEA at all");
		using var run = new GameRun(server: false, dataDir: dataDir);
		Assert.Contains("Error -1: 对象转换出错，执行清理操作！", run.Do("wait 1"));
		// Either the damaged file was deleted or it was rewritten so that it decrypts with Key;
		// Stored would throw on the old text.
		Assert.True(!File.Exists(FilePath(dataDir, name)) || Stored(run, name).Length > 0);
		Assert.Contains("button 148,12,128,128 musicOnTV", run.Show());
	}

	[Theory]
	[InlineData("BackgroundMusicSwitch", "1", "0")]
	[InlineData("TipsVersion", "0", "3")]
	[InlineData("Volume", "1", "0.5")]
	[InlineData("FamilyAlbumMusicSwitch", "1", "0")]
	[InlineData("PuzzleMusicSwitch", "1", "0")]
	[InlineData("LocalMusicFlag", "", "2")]
	public void ConfigHelperGivesDefaultsThenTheSavedValue(string setting, string fallback, string value)
	{
		string dataDir;
		using (var run = new GameRun(server: false))
		{
			dataDir = run.DataDir;
			// Properties are called through their accessor names; LocalMusicFlag defaults to an
			// empty string.
			Assert.Equal(fallback, run.Call(Config, "get_" + setting));
			run.Call(Config, "set_" + setting, value);
		}
		using var again = new GameRun(server: false, dataDir: dataDir);
		Assert.Equal(value, again.Call(Config, "get_" + setting));
	}

	[Fact]
	public void SongsComeSixteenAPageAndTheCacheIsKept()
	{
		string dataDir;
		using (var run = new GameRun())
		{
			dataDir = run.DataDir;
			run.Do("wait 1");
			run.Call("SongsHelper", "SwitchCategory", 2);
			run.Do("wait 1");
			// Category 2 has three songs, all on one page.
			Assert.Equal(3, ((IList)run.Get("SongsHelper.Songs")).Count);
			Assert.False((bool)run.Get("SongsHelper.Category.HasNextPage"));

			run.Call("SongsHelper", "SwitchCategory", 1);
			run.Do("wait 1");
			// This is the list QueryMusic appends to, so its Count grows without reading it again:
			// 16, then 20 with the last four, then still 20 once no page is left.
			var songs = (IList)run.Get("SongsHelper.Songs");
			Assert.Equal(16, songs.Count);
			Assert.True((bool)run.Get("SongsHelper.Category.HasNextPage"));
			run.Call("SongsHelper", "QueryMusic", 1);
			run.Do("wait 1");
			Assert.Equal(20, songs.Count);
			Assert.False((bool)run.Get("SongsHelper.Category.HasNextPage"));
			run.Call("SongsHelper", "QueryMusic", 1);
			run.Do("wait 1");
			Assert.Equal(20, songs.Count);

			dynamic song = songs[3];
			// Marking a song cached sets Cache to 1 and adds it to cacheSongs; CachingSongs keeps
			// that list for the next start.
			run.Call("SongsHelper", "UpdateCacheSong", (object)song);
			Assert.Equal(1f, (float)song.Cache);
			Assert.Single((IList)run.Get("SongsHelper.cacheSongs"));
			run.Call("SongsHelper", "CachingSongs");
		}
		using (var again = new GameRun(dataDir: dataDir))
		{
			again.Do("wait 1");
			// With no wait, SwitchCategory fills all 20 songs from what the first run kept.
			again.Call("SongsHelper", "SwitchCategory", 1);
			var songs = (IList)again.Get("SongsHelper.Songs");
			Assert.Equal(20, songs.Count);
			dynamic first = songs[0];
			Assert.Equal("找朋友", (string)first.Name);
			Assert.Equal(1f, (float)first.Cache);
			Assert.Single((IList)again.Get("SongsHelper.cacheSongs"));

			// Deleting the cache sets Cache back to 0 and empties cacheSongs.
			again.Call("SongsHelper", "DeleteCacheSong", (object)first);
			Assert.Equal(0f, (float)first.Cache);
			Assert.Empty((IList)again.Get("SongsHelper.cacheSongs"));
		}
	}

	[Fact]
	public void TapsAddUsageTimeUnderTheSixtySecondRuleSavedOnPauseAndQuit()
	{
		string dataDir;
		float duration;
		using (var run = new GameRun(server: false))
		{
			dataDir = run.DataDir;
			// The first tap only starts the count; a tap 10 s later adds 10.
			run.Do("wait 1", "click 1000 1450");
			float start = (float)run.Get("StarterHelper.Duration");
			run.Do("wait 10", "click 1000 1450");
			Assert.InRange((float)run.Get("StarterHelper.Duration") - start, 10f, 10.1f);
			duration = (float)run.Get("StarterHelper.Duration");
			// A gap of 61 s adds nothing to Duration.
			run.Do("wait 61", "click 1000 1450");
			Assert.Equal(duration, (float)run.Get("StarterHelper.Duration"));
			// Nothing is written before the pause.
			Assert.False(File.Exists(FilePath(dataDir, "historyReport")));
			run.Do("pause");
			string saved = Regex.Match(Stored(run, "historyReport"), "\"Duration\":([0-9.]+)").Groups[1].Value;
			Assert.Equal(duration, float.Parse(saved, CultureInfo.InvariantCulture), 3);
			run.Do("resume", "wait 1", "click 1000 1450");
			duration = (float)run.Get("StarterHelper.Duration");
		}
		using var again = new GameRun(server: false, dataDir: dataDir);
		Assert.Equal(duration, (float)again.Get("HistoryReportHelper.Today.Duration"));
		// UsageTime, unlike Duration, counts the 61-second gap too: the waits of 1 + 10 + 61 + 1
		// make 73, with slack for the rest.
		Assert.InRange(float.Parse((string)again.Call(Config, "get_UsageTime"), CultureInfo.InvariantCulture), 73f, 75f);
	}
}
