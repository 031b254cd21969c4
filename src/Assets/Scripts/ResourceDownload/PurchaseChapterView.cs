/*
 * Chapter purchase dialog: locked chapters are split into pages of six and shown through a
 * horizontal PageScroller with page dots and previous/next buttons, and tapping a chapter toggles
 * its Selected flag. Only the current page and its neighbours keep a PurchaseSubView, and these
 * are rebuilt whenever the scroller finishes a switch. The total cost is the selected count times
 * ChapterPriceInt. Submit checks that total against the points balance, sends the selected ids
 * joined by underscores to ContentPurchase, and on a non-null result deducts points, unlocks the
 * returned chapters and destroys the component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class PurchaseChapterView : PurchaseView {
	private CHScreen screen;

	private int currentPage = 0;

	private int pageCount = 0;

	private Texture background;

	private Texture[] dotTexture;

	private Texture integral;

	private Texture purchaseContent;

	private Rect bgRect;

	private Rect[] dotsRect;

	private Rect previousRect;

	private Rect nextRect;

	private int numPerPage = 6;

	private List<PurchaseSubView> chapterSubViewList;

	private GUIStyle cancelStyle;

	private GUIStyle nextStyle;

	private GUIStyle previousStyle;

	private GUIStyle rechargeStyle;

	private PageScroller pageScroller;

	private GUIStyle submitStyle;

	private Rect groupRect;

	private string integralValue = "0";

	private GUIStyle integralStyle;

	private GUIStyle pointsTipsStyle;

	private Texture pointsTips;

	private Texture bottom;

	private Rect rechargeRect;

	private Color myColor = Color.white;

	void Start () {
		screen = new CHScreen ();

		var iR = new LocalResources("Interface");
		bottom = iR.GetTexture("bottom");

		cancelStyle = new GUIStyle ();
		cancelStyle.normal.background = iR.GetTexture2D("Menu/laterDate");

		submitStyle = new GUIStyle ();
		submitStyle.normal.background = iR.GetTexture2D("Menu/submit");

		pointsTipsStyle = new GUIStyle ();
		pointsTipsStyle.alignment = TextAnchor.MiddleRight;
		pointsTipsStyle.fontStyle = FontStyle.Bold;
		pointsTipsStyle.normal.textColor = new Color (220f/255f, 96f/255f, 0);

		pointsTips = iR.GetTexture2D ("Home/pointsTips");

		var resources = new LocalResources ("Interface/Purchase");

		background = resources.GetTexture ("background");

		integral = resources.GetTexture ("integral");

		purchaseContent = resources.GetTexture ("purchaseContent");

		rechargeStyle = new GUIStyle ();
		rechargeStyle.normal.background = resources.GetTexture2D ("recharge");

		integralStyle = new GUIStyle ();
		integralStyle.alignment = TextAnchor.MiddleCenter;

		resources = new LocalResources ("Interface/Menu");

		previousStyle = new GUIStyle ();
		previousStyle.normal.background = resources.GetTexture2D ("previous");

		nextStyle = new GUIStyle ();
		nextStyle.normal.background = resources.GetTexture2D ("next");

		rechargeRect = new Rect (1080, 40, 224, 92);

		// The capacity of three matches the at most three cached pages: previous, current and
		// next.
		chapterSubViewList = new List<PurchaseSubView>(3);

		dotTexture = new Texture[2];
		dotTexture [0] = resources.GetTexture ("dotNormal");
		dotTexture [1] = resources.GetTexture ("dotSelect");

		// Ceiling division: 13 chapters give (13 - 1) / 6 + 1 = 3 pages. Zero chapters still give
		// one page, because -1 / 6 truncates to 0.
		pageCount = (ContentsHelper.LockedChapters.Count - 1) / numPerPage + 1;

		dotsRect = new Rect[pageCount];

		pageScroller = new PageScroller (ORIENTATION.HORIZONTAL, pageCount);

		// The scroller drives the page: OnViewPage draws the cached pages, OnFinishSwitch changes
		// currentPage, and OnClick toggles selections.
		pageScroller.OnViewPage += OnViewPage;

		pageScroller.OnFinishSwitch += OnFinishSwitch;

		pageScroller.OnClick += OnClick;

		InitChapterSubView ();

		// The starting total counts chapters that were already Selected before the dialog opened.
		integralValue = (ContentsHelper.LockedChapters.FindAll (m => m.Selected).Count * EarlyLearningHelper.Basics.ChapterPriceInt).ToString();

		// Fades the dialog in by driving the alpha of myColor from 0 to 1; WindowFunc applies it
		// through GUI.color.
		EvaluateAnimation.StartEasing (EaseType.linear, 0, 1, 0.1f, delegate(float myValue) {
			myColor.a = myValue;
		});
	}

	/// <summary>
	/// Keeps the cache limited to pages currentPage-1 to currentPage+1 that exist. It removes and
	/// destroys the first cached view outside that range, then adds any missing in-range page.
	/// </summary>
	private void InitChapterSubView(){
		List<int> pages = new List<int>{ currentPage - 1, currentPage, currentPage + 1 };

		var view = chapterSubViewList.Find (p => !pages.Contains (p.PageIndex));
		if (view != null) {
			view.Destroy ();
			chapterSubViewList.Remove (view);
		}
		for (int i = 0; i < pages.Count; i++) {
			int pageIndex = pages [i];
			if (pageIndex >= 0 && pageIndex < pageCount && chapterSubViewList.FindIndex (m => m.PageIndex == pageIndex) == -1) {
				// A page gets six chapters when the list reaches past its end, otherwise the
				// remainder; with 13 chapters, page 2 gets GetRange(12, 13 % 6 = 1). With zero
				// chapters, page 0 gets an empty range.
				chapterSubViewList.Add (new PurchaseSubView (ContentsHelper.LockedChapters.GetRange (pageIndex * numPerPage, ContentsHelper.LockedChapters.Count >= (pageIndex + 1) * numPerPage ? numPerPage : ContentsHelper.LockedChapters.Count % numPerPage), screen, pageIndex));
			}
		}
		// Sorted by PageIndex so drawing and click scanning run from left to right.
		chapterSubViewList.Sort (delegate(PurchaseSubView x, PurchaseSubView y) {
			if(x.PageIndex > y.PageIndex)
				return 1;
			if(x.PageIndex < y.PageIndex)
				return -1;
			return 0;
		});
	}

	private void OnClick(){
		for (int i = 0; i < chapterSubViewList.Count; i++) {
			for (int j = 0; j < chapterSubViewList [i].ChapterRects.Length; j++) {
				if (chapterSubViewList [i].ChapterRects [j].Contains (Event.current.mousePosition)) {
					// The slot maps back into the full list: page 1, slot 2 is LockedChapters[1 *
					// 6 + 2 = 8]. The break stops only the scan of this sub view's rects.
					var chapter = ContentsHelper.LockedChapters[chapterSubViewList [i].PageIndex * numPerPage + j];
					chapter.Selected = !chapter.Selected;
					break;
				}
			}
		}
		// Recomputed after every click, even when no chapter was hit.
		integralValue = (ContentsHelper.LockedChapters.FindAll (m => m.Selected).Count * EarlyLearningHelper.Basics.ChapterPriceInt).ToString();
	}

	private void OnFinishSwitch(int index){
		// Repeated notifications for the same page are ignored, so the cache is rebuilt only on a
		// real page change.
		if (currentPage == index) {
			return;
		}
		currentPage = index;
		InitChapterSubView ();
	}

	private void OnViewPage(){
		for (int i = 0; i < chapterSubViewList.Count; i++) {
			chapterSubViewList [i].Display ();
		}
	}

	public void OnGUI(){
		GUI.depth = 0;

		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), bottom);

		screen.Recalc ();
		// The canvas height is fixed per device class, and the 1330x1039 dialog is centred in it.
		screen.Height = screen.IsPhone ? 1200 : 1536;

		integralStyle.fontSize = screen.FontSize (40);

		bgRect = new Rect ((screen.Width - 1330) / 2, (screen.Height - 1039) / 2, 1330, 1039);
		// modalWindow is false while the recharge dialog is open, and a plain window lets that
		// dialog take input.
		if (modalWindow) {
			GUI.ModalWindow (101, screen.CanvasRect(bgRect), WindowFunc, string.Empty, GUIStyle.none);
		} else {
			GUI.Window (102, screen.CanvasRect(bgRect), WindowFunc, string.Empty, GUIStyle.none);
		}
	}

	private void WindowFunc(int windowID){
		GUI.color = myColor;

		GUI.DrawTexture (screen.CanvasRect(0, 0, bgRect.width, bgRect.height), background);

		GUI.DrawTexture (screen.CanvasRect((bgRect.width - 212) / 2, 50, 212, 76), purchaseContent);

		if (GUI.Button (screen.CanvasRect(rechargeRect), string.Empty, rechargeStyle)) {
			StartCoroutine (YieldShowDialog ());
		}

		pointsTipsStyle.fontSize = screen.FontSize (40);
		GUI.Label (screen.CanvasRect (900, 60, 120, 48) , EarlyLearningHelper.Basics.Points.ToString () ,pointsTipsStyle);
		GUI.DrawTexture (screen.CanvasRect (1020, 58, 48, 48), pointsTips);

		GUI.DrawTexture (screen.CanvasRect(bgRect.width - 300, bgRect.height - 190, 260, 40), integral);

		GUI.Label (screen.CanvasRect(bgRect.width - 322, bgRect.height - 190, 260, 40), integralValue, integralStyle);

		if (GUI.Button (screen.CanvasRect(395, bgRect.height - 125, 260, 100), string.Empty, submitStyle)) {
			// integralValue always holds a number string built from an integer product, so
			// int.Parse does not throw here.
			if (EarlyLearningHelper.Basics.Points < int.Parse (integralValue)) {
				// Plays an elastic ease on the recharge button from a rect 22 by 9 units larger on
				// each side back to its normal rect.
				EvaluateAnimation.StartEasingRect (EaseType.elastic, new Rect (1080 - 22, 40 - 9, 224 + 44, 92 + 18), new Rect (1080, 40, 224, 92), 0.02f, delegate(Rect myValue) {
					rechargeRect = myValue;
				});
				SDKEvents.ErrorHandle (-1, "积分余额不够，请先获取积分！\nPoints balance is not enough, please get points!");
				return;
			}

			// Selections are cleared while the ids are collected, before the request is sent, so
			// they stay cleared whether or not the purchase succeeds.
			string chapters = string.Empty;

			foreach (var c in ContentsHelper.LockedChapters) {
				if (c.Selected) {
					chapters += "_" + c.Id;
					c.Selected = false;
				}
			}

			integralValue = "0";

			// Removes the leading separator, so "_4_9" becomes "4_9".
			chapters = chapters.Trim (new char[]{'_'});

			// With nothing selected the cost is 0, so the balance check above passes and this
			// check reports the empty selection.
			if (string.IsNullOrEmpty(chapters)) {
				SDKEvents.ErrorHandle (-1, "请选择要购买的内容！\nPlease select the content you want to buy!");
				return;
			}

			APIQueryHelper.ContentPurchase(chapters, 1, delegate(List<string> result) {
				if(result != null) {
					SDKEvents.InfoTipsHandle (string.Format ("您已成功购买了{0}个单元内容！", result.Count));
					foreach(var c in ContentsHelper.LockedChapters)
					{
						c.Selected = false;
					}
                    // Only the number of chapters the server returned is charged, not the number
                    // that was selected.
                    EarlyLearningHelper.Basics.Points -= result.Count * EarlyLearningHelper.Basics.ChapterPriceInt;
                    AdsPlugin.SpendPoints(result.Count * EarlyLearningHelper.Basics.ChapterPriceInt);
                    ContentsHelper.UnLockChapters(result);
					Destroy(this);
				}
			});
		}

		if (GUI.Button (screen.CanvasRect(675, bgRect.height - 125, 260, 100), string.Empty, cancelStyle)) {
			Destroy(this);
		}

		if (pageScroller != null) {
			groupRect = screen.CanvasRect (35, 170, bgRect.width - 70, 700);
			pageScroller.OnDraw (groupRect);
			for (int i = 0; i < pageCount; i++) {
				// Dots are spaced 80 units apart and centred; with 3 pages in a 1330-wide dialog,
				// the first dot sits at x = (1330 - 240) / 2 + 32 = 577.
				dotsRect [i] = screen.CanvasRect((bgRect.width - 80 * dotsRect.Length) / 2 + i * 80 + 32, bgRect.height - 200, 64, 64);
				GUI.DrawTexture (dotsRect [i], i == currentPage ? dotTexture [1] : dotTexture [0]);
			}

			previousRect = screen.CanvasRect (50, 480, 100, 100);
			nextRect = screen.CanvasRect (bgRect.width - 150, 480, 100, 100);

			if (GUI.Button (previousRect, string.Empty, previousStyle)) {
				pageScroller.AutoMotion (false);
			}
			if (GUI.Button (nextRect, string.Empty, nextStyle)) {
				pageScroller.AutoMotion (true);
			}
		}

		GUI.color = Color.white;
	}
}
