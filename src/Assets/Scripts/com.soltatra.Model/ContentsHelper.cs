/*
 * Builds the content catalogue once, in the static constructor, from EarlyLearningHelper's lists
 * and locally saved id lists, then serves filtered views of it. Chapters and games take their
 * Cache flag from ids saved under "chapters" and "games". Cartoons are the server list with three
 * fixed entries appended. Unlock calls set Auth on both this catalogue and EarlyLearningHelper's
 * lists, then save once.
 */
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;
using LitJson;
using Object = UnityEngine.Object;

namespace com.SoltaTra.Model
{
	public class ContentsHelper
	{
		/// <summary>
		/// StorageHelper.Read falls back to a new list when the file is missing or unreadable, so
		/// the loops below need no null check.
		/// </summary>
		static List<CacheContentId> cacheChapterIds;
		static List<Chapter> chapters;
		static List<Chapter> cartoons;
		static List<CacheContentId> cacheGameIds;
		static List<Game> games;

		static ContentsHelper() 
		{
			cacheChapterIds = StorageHelper.Read<List<CacheContentId>>("chapters");
			chapters = new List<Chapter>();
			chapters.AddRange(EarlyLearningHelper.Chapters);
			
			// With no chapters from EarlyLearningHelper, one built-in chapter with Id 1 is added.
			// Otherwise the chapter of that name, if present, is pointed at the same local path
			// and marked cached.
			if(chapters.Count == 0)
			{
				chapters.Add(new Chapter{
						Id = 1,
						Name = "水果乐园",
						Thumb = "Contents/Chapters/1",
						Path = "Contents/Chapters/1",
						Cache = true,
						Auth = 0,
						Type = "1"
					});
			}
			else
			{
				var chapter = chapters.Find(m=>m.Name=="水果乐园");
				if(chapter != null)
				{
					chapter.Thumb = "Contents/Chapters/1";
					chapter.Path = "Contents/Chapters/1";
					chapter.Cache = true;
				}
			}
			
			foreach (var chapterId in cacheChapterIds) 
			{
				// Saved ids with no matching chapter are skipped.
				int index = chapters.FindIndex(m => m.Id == chapterId.Id);
				if(index >= 0)
				{
					chapters[index].Cache = true;
				}
			}
			
			// The copy lets the fixed entries below be appended without adding them to
			// EarlyLearningHelper's own list.
			cartoons = EarlyLearningHelper.Cartoons==null?new List<Chapter>():new List<Chapter>(EarlyLearningHelper.Cartoons);
	       
			cartoons.Add(new Chapter{
					Id = 0,
					Name = "大熊的新朋友",
					Thumb = "http://media.example/01.png?attname=&e=1422371947&token=YOUR_ACCESS_KEY:YOUR_SIGNATURE",
					Path = "http://media.example/newfriend.ogv",
					Cache = true,
					Summary = "0"
				});
			cartoons.Add(new Chapter{
					Id = 1,
					Name = "小猫爱玩的游戏",
					Thumb = "http://media.example/02.png?attname=&e=1422371947&token=YOUR_ACCESS_KEY:YOUR_SIGNATURE",
					Path = "http://media.example/favoritegames.ogv",
					Cache = true,
					Summary = "0"
				});
			cartoons.Add(new Chapter{
					Id = 2,
					Name = "更多内容即将更新",
					Thumb = "http://media.example/more.png?attname=&e=1422371947&token=YOUR_ACCESS_KEY:YOUR_SIGNATURE",
					Path = string.Empty,
					Cache = true,
					Summary = "0"
				});
			
			cacheGameIds = StorageHelper.Read<List<CacheContentId>>("games");
			games = new List<Game>();
			foreach (var item in EarlyLearningHelper.Games) 
				if(ConfigHelper.Games.Contains(item.Module)) games.Add(item);
			
			foreach (var gameId in cacheGameIds) 
			{
				int index = games.FindIndex(m => m.Id == gameId.Id);
				if(index >= 0)
				{
					games[index].Cache = true;
				}
			}
		}
		
		/// <summary>
		/// Auth 1 marks a locked entry; the unlock methods below set it to 0.
		/// </summary>
		public static List<Chapter> LockedChapters
		{
			get { return chapters.FindAll(m => m.Auth == 1); }
		}

		/// <summary>
		/// Ids arrive as strings and are matched against Id.ToString(), so "7" matches Id 7. An
		/// empty list returns before anything is saved.
		/// </summary>
		public static void UnLockChapters(List<string> unLockIds)
		{
			if (unLockIds.Count == 0)
				return;
			foreach(var id in unLockIds)
			{
				chapters.Find(m => m.Id.ToString() == id).Auth = 0;
				EarlyLearningHelper.Chapters.Find(m => m.Id.ToString() == id).Auth = 0;
			}
			EarlyLearningHelper.Save();
		}

		public static List<Chapter> ObjectCards
		{
			get
			{
				return chapters.FindAll(m => m.Type == "1");
			}
		}

		public static List<Chapter> WordCards
		{
			get
			{
				return chapters.FindAll(m => m.Type == "2");
			}
		}

		public static List<Chapter> Cartoons
		{
			get { return cartoons; }
		}
		
		public static List<Game> ChapterGames
		{
			get 
			{ 
				return games.FindAll(m => m.Type == "12");
			}
		}

		public static List<Game> PuzzleGames
		{
			get 
			{ 
				return games.FindAll(m => m.Type == "11");
			}
		}
		
		public static void UnLockGames(List<string> unLockIds)
		{
			if (unLockIds.Count == 0)
				return;
			foreach(var id in unLockIds)
			{
				games.Find(m => m.Id.ToString() == id).Auth = 0;
				EarlyLearningHelper.Games.Find(m => m.Id.ToString() == id).Auth = 0;
			}
			EarlyLearningHelper.Save();
		}

		/// <summary>
		/// Adds and saves only an id not yet present, so repeated calls with id 3 save once. The
		/// in-memory chapter's Cache flag is not changed here; it comes from the saved list at the
		/// next static construction.
		/// </summary>
		public static void UpdateChapterIds(int chapterId)
		{
			if (!cacheChapterIds.Exists(m => m.Id == chapterId))
			{
				cacheChapterIds.Add(new CacheContentId{Id = chapterId});
				StorageHelper.Save(cacheChapterIds, "chapters");
			}
		}
		
		public static void UpdateGameIds(int gameId)
		{
			if (!cacheGameIds.Exists(m => m.Id == gameId))
			{
				cacheGameIds.Add(new CacheContentId{Id = gameId});
				StorageHelper.Save(cacheGameIds, "games");
			}
		}
	}
}

/// <summary>
/// Entry of the JSON id lists saved under "chapters" and "games".
/// </summary>
public class CacheContentId
{
	public int Id;
}
