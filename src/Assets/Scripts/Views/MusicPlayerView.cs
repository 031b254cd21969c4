/*
 * Lists the songs of one category, or of a name search, sixteen to a page, and passes a clicked
 * song to the MusicPlayer component on the same object. The song list itself lives in SongsHelper;
 * this view keeps only the selected category, the page index and whether a search is active.
 * Paging past the loaded songs asks SongsHelper for more and sets waitingNextPage. The
 * QueryMusicFinished handler turns that flag into a page step once the songs arrive. Return or
 * Escape re-enables the view that opened this one and destroys the whole object.
 */
using UnityEngine;
using System.Collections.Generic;
using com.SoltaTra.Model;

// The songs of a category, 16 a page, played by the MusicPlayer beside it (the "MusicPlayer" prefab).
public class MusicPlayerView : MonoBehaviour
{
	const int numPerPage = 16;

	public MonoBehaviour PreviousView;

	CHScreen screen;
	Texture backgroundTex;
	Texture[] sonicTexs;
	GUIStyle returnStyle;
	GUIStyle previousStyle;
	GUIStyle nextStyle;
	GUIStyle searchStyle;
	GUIStyle clearStyle;
	GUIStyle fieldStyle;
	GUIStyle itemStyle;
	GUIStyle tabStyle;
	GUIStyle tabSelectStyle;
	GUIStyle labelStyle;

	/// <summary>
	/// This stays -1 until Awake selects the first category, and it remains -1 when
	/// EarlyLearningHelper has no categories.
	/// </summary>
	int categoryId = -1;
	int pageIndex;
	/// <summary>
	/// NextPage sets this when the next page is not loaded yet, and QueryMusicFinished clears it
	/// whatever the query returned.
	/// </summary>
	bool waitingNextPage;
	bool searching;
	string searchText = string.Empty;
	Song playingSong;

	void Awake()
	{
		screen = new CHScreen();
		CHResources resources = new LocalResources("MusicPlayer");
		backgroundTex = resources.GetTexture("background");
		sonicTexs = resources.LoadAll<Texture>("Sonic");
		searchStyle = new GUIStyle();
		searchStyle.normal.background = resources.GetTexture2D("search");
		clearStyle = new GUIStyle();
		clearStyle.normal.background = resources.GetTexture2D("clear");
		Texture2D itemTex = resources.GetTexture2D("item");
		itemStyle = ItemStyle(itemTex, TextAnchor.MiddleLeft, Color.white);
		tabStyle = ItemStyle(itemTex, TextAnchor.MiddleCenter, Color.white);
		tabSelectStyle = ItemStyle(itemTex, TextAnchor.MiddleCenter, new Color32(180, 215, 58, 255));
		tabSelectStyle.fontStyle = FontStyle.Bold;
		labelStyle = new GUIStyle();
		labelStyle.normal.textColor = Color.white;
		labelStyle.alignment = TextAnchor.MiddleCenter;

		returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
		resources = new LocalResources("Interface/Menu");
		previousStyle = new GUIStyle();
		previousStyle.normal.background = resources.GetTexture2D("previous");
		nextStyle = new GUIStyle();
		nextStyle.normal.background = resources.GetTexture2D("next");
		fieldStyle = new GUIStyle();
		fieldStyle.alignment = TextAnchor.MiddleLeft;
		fieldStyle.clipping = TextClipping.Clip;
		fieldStyle.padding = new RectOffset(10, 10, 0, 0);
		fieldStyle.normal.background = new LocalResources("Interface/Purchase").GetTexture2D("phoneNumField");

		// This subscription to the static event is paired with the removal in OnDestroy.
		SongsHelper.QueryMusicFinished += QueryMusicFinished;
		if (EarlyLearningHelper.SongCategory.Count > 0)
		{
			SwitchCategory(EarlyLearningHelper.SongCategory[0].Id);
		}
	}

	GUIStyle ItemStyle(Texture2D background, TextAnchor alignment, Color textColor)
	{
		GUIStyle style = new GUIStyle();
		style.normal.background = background;
		style.normal.textColor = textColor;
		style.alignment = alignment;
		style.padding = new RectOffset(40, 40, 0, 0);
		return style;
	}

	void SwitchCategory(int id)
	{
		if (searching)
		{
			ClearSearch();
		}
		categoryId = id;
		pageIndex = 0;
		SongsHelper.SwitchCategory(id);
	}

	void QueryMusicFinished(bool hasNextPage)
	{
		// The page advances only if the query really added songs past the current page. For
		// example, on page index 0 with 16 songs loaded, a query that brings the count to 30 gives
		// (0+1)*16 = 16 < 30, so the page steps to index 1. If the count stays at 16, the page
		// stays put.
		if (waitingNextPage && (pageIndex + 1) * numPerPage < SongsHelper.Songs.Count)
		{
			pageIndex++;
		}
		waitingNextPage = false;
	}

	bool HasNextPage(List<Song> songs)
	{
		// The result is true when more loaded songs follow this page, or, outside a search, when
		// the category reports more songs on the server.
		return (pageIndex + 1) * numPerPage < songs.Count || (!searching && SongsHelper.Category != null && SongsHelper.Category.HasNextPage);
	}

	void NextPage()
	{
		SoundPlayer.Player.Click();
		if ((pageIndex + 1) * numPerPage < SongsHelper.Songs.Count)
		{
			pageIndex++;
		}
		else
		{
			waitingNextPage = true;
			SongsHelper.QueryMusic(categoryId);
		}
	}

	void Search()
	{
		SoundPlayer.Player.Click();
		if (searchText.Trim().Length == 0)
		{
			ClearSearch();
			return;
		}
		searching = true;
		SongsHelper.QueryMusicByName(searchText.Trim(), categoryId, delegate {
			// The callback only resets the page; OnGUI reads the results from SongsHelper.Songs.
			pageIndex = 0;
		});
	}

	void ClearSearch()
	{
		searchText = string.Empty;
		searching = false;
		pageIndex = 0;
		SongsHelper.ClearQuerySongs();
	}

	void Play(Song song)
	{
		SoundPlayer.Player.Click();
		SoundPlayer.Player.Pause();
		playingSong = song;
		GetComponent<MusicPlayer>().Play(song);
	}

	void OnGUI()
	{
		GUI.depth = 10;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		screen.Height = screen.IsPhone ? 960 : 1536;

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);

		// Escape is tested together with the return button, so both leave the view the same way,
		// clearing any search first.
		if (GUI.Button(screen.CanvasRect(0f, 0f, 218f, 168f), string.Empty, returnStyle)
			|| (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
		{
			SoundPlayer.Player.Click();
			Event.current.Use();
			if (searching)
			{
				ClearSearch();
			}
			if (PreviousView)
			{
				PreviousView.enabled = true;
			}
			Destroy(gameObject);
			return;
		}

		itemStyle.fontSize = screen.FontSizeNonScale(44);
		tabStyle.fontSize = itemStyle.fontSize;
		tabSelectStyle.fontSize = itemStyle.fontSize;
		labelStyle.fontSize = screen.FontSizeNonScale(40);
		fieldStyle.fontSize = itemStyle.fontSize;

		//categories
		List<SongCategory> categories = EarlyLearningHelper.SongCategory;
		for (int i = 0; i < categories.Count; i++)
		{
			if (GUI.Button(screen.DesignRect(260f + 250f * i, 30f, 230f, 110f), categories[i].Name, categories[i].Id == categoryId ? tabSelectStyle : tabStyle))
			{
				SoundPlayer.Player.Click();
				SwitchCategory(categories[i].Id);
			}
		}

		//search by name
		searchText = GUI.TextField(screen.DesignRect(1100f, 40f, 560f, 90f), searchText, 20, fieldStyle);
		if (GUI.Button(screen.DesignRect(1680f, 35f, 100f, 100f), string.Empty, searchStyle))
		{
			Search();
		}
		if (GUI.Button(screen.DesignRect(1800f, 35f, 100f, 100f), string.Empty, clearStyle))
		{
			SoundPlayer.Player.Click();
			ClearSearch();
		}

		//the songs of the page: two columns of eight
		List<Song> songs = SongsHelper.Songs;
		// The bound stops at whichever comes first, the sixteenth slot or the end of the list, so
		// the last page may be partly empty.
		for (int i = 0; i < numPerPage && pageIndex * numPerPage + i < songs.Count; i++)
		{
			Song song = songs[pageIndex * numPerPage + i];
			// i / 8 picks the column and i % 8 the row. Item 10 of a page, for example, goes to
			// column 1 (x = 224 + 820) and row 2 (y = 190 + 290).
			Rect rect = screen.DesignRect(224f + 820f * (i / 8), 190f + 145f * (i % 8), 780f, 125f);
			if (GUI.Button(rect, song.Name, itemStyle))
			{
				Play(song);
			}
			// The state box sits inside the right end of the song button: it is 1.2 button heights
			// wide and ends 0.4 heights before the button's right edge.
			Rect stateRect = new Rect(rect.xMax - rect.height * 1.6f, rect.y, rect.height * 1.2f, rect.height);
			// A cache fraction strictly between 0 and 1 shows as a percentage; 0.374, for example,
			// gives "37%". Otherwise the playing song shows an animation whose frame advances
			// every 0.1 s and wraps over the loaded frames.
			if (song.Cache > 0 && song.Cache < 1)
			{
				GUI.Label(stateRect, (song.Cache * 100).ToString("f0") + "%", labelStyle);
			}
			else if (song == playingSong && sonicTexs.Length > 0 && GetComponent<MusicPlayer>().IsPlaying)
			{
				GUI.DrawTexture(stateRect, sonicTexs[(int)(Time.time / 0.1f) % sonicTexs.Length]);
			}
		}

		if (pageIndex > 0 && GUI.Button(screen.DesignRect(72f, 700f, 128f, 128f), string.Empty, previousStyle))
		{
			SoundPlayer.Player.Click();
			pageIndex--;
		}
		if (HasNextPage(songs) && GUI.Button(screen.DesignRect(1848f, 700f, 128f, 128f), string.Empty, nextStyle))
		{
			NextPage();
		}
		// The page total is the number of loaded pages, but at least one more than the current
		// page while more songs can be fetched. With 20 songs on page index 1 of a category that
		// has more on the server, this gives max(19/16 + 1, 1 + 2) = 3, so the label reads "2/3".
		GUI.Label(screen.DesignRect(874f, 1370f, 300f, 80f), songs.Count == 0 ? "没有歌曲 No songs" : string.Format("{0}/{1}", pageIndex + 1, Mathf.Max((songs.Count - 1) / numPerPage + 1, HasNextPage(songs) ? pageIndex + 2 : 1)), labelStyle);
	}

	void OnDestroy()
	{
		SongsHelper.QueryMusicFinished -= QueryMusicFinished;
		SongsHelper.CachingSongs();
	}
}
