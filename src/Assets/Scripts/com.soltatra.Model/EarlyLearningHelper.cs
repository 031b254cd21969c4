/*
 * Holds the downloaded learning catalogue and the song library state. EarlyLearningHelper loads
 * the last saved catalogue at startup. When Query's callback gets a result, it replaces and saves
 * the catalogue, then works out version flags and raises EventHelper's init event, whether or not
 * the query succeeded. SongsHelper keeps song pages per category, keyed by the category id string
 * and fetched through APIQueryHelper, plus a list of downloaded songs. Changes set a dirty flag
 * and reach storage only when CachingSongs runs.
 */
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;
public class EarlyLearningHelper
{
	private static EarlyLearningInfo info;
	/// <summary>
	/// Starts true, so callers see the latest version until the query callback has run.
	/// </summary>
	static bool isLatestVersion = true;
	static bool needUpdateTips;
	
	static EarlyLearningHelper()
	{
		info = StorageHelper.Read<EarlyLearningInfo>("info2_2");
	}
	
	public static void Query()
	{
		APIQueryHelper.QueryEarlyLearningInfo(delegate(EarlyLearningInfo result)
		{
            if (result != null)
            {
				info = result;
				Save();
			}
			// Raised even when result is null, so startup continues on the saved catalogue.
			EventHelper.InitFinished();
			// A failed TryParse leaves 0. Example: LatestVersion "2.1" with MajorVersion "2.0"
			// gives 2.1 <= 2.0, false, so not latest.
			float latestVersion;
			float.TryParse(Basics.LatestVersion, out latestVersion);
			float majorVersion;
			float.TryParse(ConfigHelper.MajorVersion, out majorVersion);
			float tipsVersion;
			float.TryParse(ConfigHelper.TipsVersion, out tipsVersion);
			isLatestVersion =  latestVersion <= majorVersion;
			needUpdateTips = tipsVersion != latestVersion;
        }, Basics.Flag);
		//清空当前状态用于判断是否为点击启动
		ConfigHelper.Clicks = string.Empty;
    }

    /// <summary>
    /// Uses the same key the static constructor reads from, and is also called by ContentsHelper's
    /// unlock methods.
    /// </summary>
    public static void Save()
    {
        StorageHelper.Save(info, "info2_2");
    }
	
	internal static bool IsLatestVersion
	{
		get
		{
			return isLatestVersion;
		}
	}

	internal static bool NeedUpdateTips
	{
		get
		{
			return needUpdateTips;
		}
	}
	
	public static Basics Basics
	{
		get
		{
			return info.Basics;
		}
	}

	public static List<Chapter> Chapters
	{
		get
		{
			return info.Chapters;
		}
	}

	public static List<Chapter> Cartoons
	{
		get
		{
			return info.Cartoons;
		}
	}

	public static List<Game> Games
	{
		get
		{
			return info.Games;
		}
	}

	public static List<SongCategory> SongCategory
	{
		get
		{
			return info.SongCategory;
		}
	}
}

public class EventHelper
{
	public static event System.Action OnInitFinished;
	
	public static void InitFinished()
	{
		// Raising an event with no subscribers would throw, hence the null check.
		if(OnInitFinished != null)
		{
			OnInitFinished();
		}
	}
}

public class SongsHelper
{
	/// <summary>
	/// MaxPageIndex -1 means no page has been fetched yet. HasNextPage false also marks a request
	/// in flight.
	/// </summary>
	public class SongCategoryInfo
	{
		public int CurrentPageIndex;
		public int MaxPageIndex = -1;
		public bool HasNextPage = true;
		public List<Song> Songs;
	}

	static List<Song> cacheSongs;
	static bool contentIsChanged;
	public static Song Song;
	/// <summary>
	/// Keyed by category Id as a string.
	/// </summary>
	static Dictionary<string, SongCategoryInfo> categorys;
	static int categoryId = -1;
	static int playingCategoryId = -1;

	/// <summary>
	/// Search results; while non-null they replace the category list in Songs.
	/// </summary>
	static List<Song> querySongs;

	public static event Action<bool> QueryMusicFinished;

	static SongsHelper()
	{
		cacheSongs = StorageHelper.Read<List<Song>>("cachesongs");

		// A changed server flag drops the saved song state so it is rebuilt from SongCategory
		// below.
		if (ConfigHelper.LocalMusicFlag != EarlyLearningHelper.Basics.MusicFlag)
		{
			StorageHelper.Delete("songsinfo");
		}

		categorys = StorageHelper.Read<Dictionary<string, SongCategoryInfo>>("songsinfo");
		if(categorys.Count == 0)
		{
			for (int i = 0; i < EarlyLearningHelper.SongCategory.Count; i++)
			{
				categorys.Add(EarlyLearningHelper.SongCategory[i].Id.ToString(), new SongCategoryInfo{Songs = cacheSongs.FindAll(m => m.CategoryId == EarlyLearningHelper.SongCategory[i].Id)});
			}
		}
		else
		{
			// Moves cached songs (Cache 1) ahead of the rest, keeping order within each group:
			// [A0,B1,C0,D1] becomes [B,D,A,C].
			foreach(var category in categorys)
			{
				category.Value.CurrentPageIndex = 0;
				if (category.Value.Songs != null)
				{
					var remainSongs = category.Value.Songs.FindAll(m => m.Cache != 1);
					category.Value.Songs = category.Value.Songs.FindAll(m => m.Cache == 1);
					category.Value.Songs.AddRange(remainSongs);
				}

			}
		}
	}

	/// <summary>
	/// Fetches the first page only for a category that has none yet.
	/// </summary>
	public static void SwitchCategory(int categoryId)
	{
		SongsHelper.categoryId = categoryId;
		if (categorys[categoryId.ToString()].MaxPageIndex == -1)
			QueryMusic(categoryId);
	}

	public static int PlayingCategoryId
	{
		set { playingCategoryId = value; }
		get { return playingCategoryId; }
	}

	public static List<Song> PlayingSongs
	{
		get { return categorys[playingCategoryId.ToString()].Songs; }
	}

	public static SongCategoryInfo Category
	{
		get { return categoryId == -1 ? null : categorys[categoryId.ToString()]; }
	}

	public static List<Song> Songs
	{
		get { return querySongs == null ? categoryId == -1 ? new List<Song>() : categorys[categoryId.ToString()].Songs : querySongs; }
	}

	public static void ClearQuerySongs()
	{
		APIQueryHelper.CancelRequest();
		querySongs = null;
	}

	/// <summary>
	/// Only the first category containing the song is updated. The file removed is the temporary
	/// cache path built from the MD5 of the file name plus its extension.
	/// </summary>
	public static void DeleteCacheSong(Song song)
	{
		contentIsChanged = true;
		//查找最新查询着的歌曲如果最新查询中存在被删除的歌曲，则把最新查询中的歌曲的Cache值设为0（删除状态）
		foreach (var category in categorys)
		{
			var s = category.Value.Songs.Find(m => m.Id == song.Id);
			if(s != null)
			{
				s.Cache = 0;
				break;
			}
		}
		//删除缓存中的歌曲
		cacheSongs.Remove(cacheSongs.Find(m => m.Id == song.Id));
		string path = CHPath.TemporaryCacheFilePath + Md5Hash.GetMd5Hash(IOHandle.GetFileName(song.Path)) + IOHandle.GetExtension(song.Path);
		if (IOHandle.Exists(path)) IOHandle.Delete(path);
	}

	public static void CachingSongs()
	{
		if (contentIsChanged)
		{
			StorageHelper.Save(cacheSongs, "cachesongs");
			StorageHelper.Save(categorys, "songsinfo");
			// Syncing the flag keeps the static constructor from discarding the songsinfo just
			// written.
			if(ConfigHelper.LocalMusicFlag != EarlyLearningHelper.Basics.MusicFlag)
			{
				ConfigHelper.LocalMusicFlag = EarlyLearningHelper.Basics.MusicFlag;
			}
			contentIsChanged = false;
		}
	}

	/// <summary>
	/// A new song is marked cached in the first category holding it and added to cacheSongs. It is
	/// appended to the current category list only when it belongs to that category and is missing.
	/// A known song just gets its category, name and path refreshed.
	/// </summary>
	public static void UpdateCacheSong(Song song)
	{
		Song cacheSong = cacheSongs.Find(m => m.Id == song.Id);
		

		if (cacheSong == null)
		{
			//查找最新查询着的歌曲如果最新查询中存在下载的歌曲，则把最新查询中的歌曲的Cache值设为1（下载成功状态）
			foreach (var category in categorys)
			{
				var s = category.Value.Songs.Find(m => m.Id == song.Id);
				if(s != null)
				{
					s.Cache = 1;
					break;
				}
			}
			song.Cache = 1;
			cacheSongs.Add(song);
			var currentSong = categorys[categoryId.ToString()].Songs.Find(m => m.Id == song.Id);
			if (currentSong == null && categoryId == song.CategoryId)
			{
				categorys[categoryId.ToString()].Songs.Add(song);
			}
		}
		else
		{
			if (cacheSong.CategoryId != song.CategoryId
				|| cacheSong.Name != song.Name
				|| cacheSong.Path!= song.Path)
			{
				cacheSong.CategoryId = song.CategoryId;
				cacheSong.Name = song.Name;
				cacheSong.Path = song.Path;
			}
		}
		contentIsChanged = true;
	}

	/// <summary>
	/// Inside the callback, categoryId is this parameter; the static field is always written as
	/// SongsHelper.categoryId.
	/// </summary>
	public static void QueryMusic(int categoryId)
	{
		SongsHelper.categoryId = categoryId;
		if (!categorys[categoryId.ToString()].HasNextPage)
			return;

		// Set before the request so repeated calls return early until the callback resets it.
		categorys[categoryId.ToString()].HasNextPage = false;

		APIQueryHelper.QueryMusic(categorys[categoryId.ToString()].MaxPageIndex + 1, categoryId, delegate(List<Song> result)
		{
			if (result != null)
			{
				categorys[categoryId.ToString()].MaxPageIndex++;

				// More than 16 results means another page exists and only the first 16 are merged.
				// With 17 results, HasNextPage becomes true and 16 are merged; with 10, it stays
				// false and 10 are merged.
				if (result.Count > 16)
					categorys[categoryId.ToString()].HasNextPage = true;

                int count = categorys[categoryId.ToString()].HasNextPage ? 16 : result.Count;

				for (int i = 0; i < count; i++)
                {
					Song song = result[i];
					// Songs matched by Id are updated here and in cacheSongs; unmatched ones are
					// appended, stamped with this category.
					Song cacheSong = categorys[categoryId.ToString()].Songs.Find(m => m.Id == song.Id);
					if (cacheSong != null)
					{
						if (cacheSong.CategoryId != categoryId
								|| cacheSong.Name != song.Name
								|| cacheSong.Path!= song.Path)
						{
							cacheSong.CategoryId = categoryId;
							cacheSong.Name = song.Name;
							cacheSong.Path = song.Path;
							
							var song0 = cacheSongs.Find(m => m.Id == song.Id);
							if(song0 != null)
							{
								song0.CategoryId = categoryId;
								song0.Name = song.Name;
								song0.Path = song.Path;
							}
						}
					}
					else
					{
                        song.CategoryId = categoryId;
						categorys[categoryId.ToString()].Songs.Add(song);
					}
				}
                
				contentIsChanged = true;
			}
			else
				categorys[categoryId.ToString()].HasNextPage = true;
			// Fired only if the user has not switched categories meanwhile.
			if (QueryMusicFinished != null && SongsHelper.categoryId == categoryId)
				QueryMusicFinished(categorys[categoryId.ToString()].HasNextPage);
		});
	}

	public static void QueryMusicByName(string where, int categoryId, Action callback)
	{
		APIQueryHelper.QueryMusicByName(where, categoryId, delegate(List<Song> songs)
		{
			querySongs = songs;
			if(querySongs != null)
			{
				foreach (var song in querySongs)
				{
					if (cacheSongs.Exists(m => m.Id == song.Id))
					{
						song.Cache = 1;
					}
				}
			}
			// Runs even when the search returned null.
			callback();
		});
	}
}
