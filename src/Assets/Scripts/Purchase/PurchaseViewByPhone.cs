/*
 * Runs a modal purchase dialog in which the user picks locked chapters from a paged grid, requests
 * an SMS code for a phone number, and submits the selection with that code. Start loads textures
 * and styles, sizes the pager from the locked-chapter count and wires the PageScroller callbacks.
 * Those callbacks drive paging: OnFinishSwitch moves currentPage and rebuilds the subviews,
 * OnViewPage draws them, and OnClick toggles the chapter under the pointer. OnGUI lays everything
 * out in a fixed design space each frame. A successful purchase unlocks the returned chapters and
 * removes this component, and so does the cancel button.
 */
using com.SoltaTra.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PurchaseViewByPhone : MonoBehaviour
{
	private CHScreen screen;
	private Texture background;
	private Rect bgRect;
	private GUIStyle cancelStyle;
	private Texture integral;
	private Texture phoneNumLabel;
	private GUIStyle phoneNumField;
	private Texture purchaseContent;
	private GUIStyle rechargeStyle;
	private GUIStyle sendSMSStyle;
	private GUIStyle submitStyle;
	private Texture verifyCodeLabel;
	private GUIStyle verifyCodeField;
	private Texture bottom;
	private int currentPage;
	private int pageCount;
	private Texture[] dotTexture;
	private Rect[] dotsRect;
	private GUIStyle previousStyle;
	private Rect previousRect;
	private List<PurchaseSubView> chapterSubViewList;
	private GUIStyle nextStyle;
	private Rect nextRect;
	private PageScroller pageScroller;
	private Rect groupRect;
	private GUIStyle integralStyle;
	/// <summary>
	/// Static, so the 60-second SMS cooldown is shared by every instance and still holds after the
	/// dialog is closed and reopened.
	/// </summary>
	private static float nextSendTime;
	private GUIStyle remainingTimeStyle;
	private string phoneNum = string.Empty;
	private string verifyCode = string.Empty;
	/// <summary>
	/// Chapters shown per page; the page count, the slicing in InitChapterSubView and the index
	/// math in OnClick all depend on it.
	/// </summary>
	private int numPerPage = 6;
	/// <summary>
	/// Running total shown in the dialog: selected chapter count times the chapter price,
	/// recomputed in Start and after every click.
	/// </summary>
	private string integralValue = "0";
	/// <summary>
	/// Coroutine: only the backdrop texture is loaded before the one-frame yield, and OnGUI draws
	/// just that backdrop while screen is still null.
	/// </summary>
	private IEnumerator Start()
	{
		this.bottom = new LocalResources("Interface").GetTexture("bottom");
		yield return null;
		this.screen = new CHScreen();
		LocalResources resources = new LocalResources("Interface/Purchase");
		this.background = resources.GetTexture("background");
		this.cancelStyle = new GUIStyle();
		this.cancelStyle.normal.background = resources.GetTexture2D("cancel");
		this.integral = resources.GetTexture("integral");
		this.phoneNumLabel = resources.GetTexture("phoneNumLabel");
		this.phoneNumField = new GUIStyle();
		this.phoneNumField.alignment = TextAnchor.MiddleLeft;
		this.phoneNumField.clipping = TextClipping.Clip;
		this.phoneNumField.padding = new RectOffset(5, 5, 0, 0);
		this.phoneNumField.normal.background = resources.GetTexture2D("phoneNumField");
		this.purchaseContent = resources.GetTexture("purchaseContent");
		this.rechargeStyle = new GUIStyle();
		this.rechargeStyle.normal.background = resources.GetTexture2D("recharge");
		this.sendSMSStyle = new GUIStyle();
		this.sendSMSStyle.normal.background = resources.GetTexture2D("sendSMS");
		this.submitStyle = new GUIStyle();
		this.submitStyle.normal.background = resources.GetTexture2D("submit");
		this.verifyCodeLabel = resources.GetTexture("verifyCodeLabel");
		this.verifyCodeField = new GUIStyle();
		this.verifyCodeField.alignment = TextAnchor.MiddleLeft;
		this.verifyCodeField.clipping = TextClipping.Clip;
		this.verifyCodeField.padding = new RectOffset(5, 5, 0, 0);
		this.verifyCodeField.normal.background = resources.GetTexture2D("verifyCodeField");
		this.integralStyle = new GUIStyle();
		this.integralStyle.alignment = TextAnchor.MiddleCenter;
		this.remainingTimeStyle = new GUIStyle();
		this.remainingTimeStyle.normal.textColor = Color.white;
		this.remainingTimeStyle.fontStyle = FontStyle.BoldAndItalic;
		this.remainingTimeStyle.alignment = TextAnchor.MiddleCenter;
		resources = new LocalResources("Interface/Menu");
		this.previousStyle = new GUIStyle();
		this.previousStyle.normal.background = resources.GetTexture2D("previous");
		this.nextStyle = new GUIStyle();
		this.nextStyle.normal.background = resources.GetTexture2D("next");
		this.chapterSubViewList = new List<PurchaseSubView>(3);
		this.dotTexture = new Texture[2];
		this.dotTexture[0] = resources.GetTexture("dotNormal");
		this.dotTexture[1] = resources.GetTexture("dotSelect");
		// Ceiling division: 13 locked chapters gives 12/6+1 = 3 pages; with none, integer division
		// truncates -1/6 to 0, so there is still one page.
		this.pageCount = (ContentsHelper.LockedChapters.Count - 1) / this.numPerPage + 1;
		this.dotsRect = new Rect[this.pageCount];
		this.pageScroller = new PageScroller(ORIENTATION.HORIZONTAL, this.pageCount);
		this.pageScroller.OnViewPage += new Action(this.OnViewPage);
		this.pageScroller.OnFinishSwitch += new Action<int>(this.OnFinishSwitch);
		this.pageScroller.OnClick += new Action(this.OnClick);
		this.InitChapterSubView();
		// Chapters can arrive already selected, so the total is computed here rather than starting
		// at zero.
		this.integralValue = (ContentsHelper.LockedChapters.FindAll((Chapter m) => m.Selected).Count * EarlyLearningHelper.Basics.ChapterPriceInt).ToString();
		yield break;
	}
	/// <summary>
	/// Keeps subviews only for the current page and its two neighbours, so at most three pages of
	/// chapter views exist at once.
	/// </summary>
	private void InitChapterSubView()
	{
		List<int> pages = new List<int>
		{
			this.currentPage - 1,
			this.currentPage,
			this.currentPage + 1
		};
		// Only the first subview outside the window is destroyed. One page step leaves exactly one
		// such view.
		PurchaseSubView purchaseSubView = this.chapterSubViewList.Find((PurchaseSubView m) => !pages.Contains(m.PageIndex));
		if (purchaseSubView != null)
		{
			purchaseSubView.Destroy();
			this.chapterSubViewList.Remove(purchaseSubView);
		}
		for (int i = 0; i < pages.Count; i++)
		{
			int pageIndex = pages[i];
			// Skips neighbours before page 0 or past the last page, and pages that already have a
			// subview.
			if (pageIndex >= 0 && pageIndex < this.pageCount && this.chapterSubViewList.FindIndex((PurchaseSubView m) => m.PageIndex == pageIndex) == -1)
			{
				// Slices the chapters for one page. On the last page a shorter remainder is taken:
				// 13 chapters, page 2 gives 13 < 18, so 13 % 6 = 1 chapter. On 12 chapters, page 1
				// gives 12 < 12 false, so a full 6 are taken.
				this.chapterSubViewList.Add(new PurchaseSubView(ContentsHelper.LockedChapters.GetRange(pageIndex * this.numPerPage, (ContentsHelper.LockedChapters.Count < (pageIndex + 1) * this.numPerPage) ? (ContentsHelper.LockedChapters.Count % this.numPerPage) : this.numPerPage), this.screen, pageIndex));
			}
		}
		// Orders subviews by page index so that they are displayed left to right.
		this.chapterSubViewList.Sort(delegate(PurchaseSubView x, PurchaseSubView y)
		{
			if (x.PageIndex > y.PageIndex)
			{
				return 1;
			}
			if (x.PageIndex < y.PageIndex)
			{
				return -1;
			}
			return 0;
		});
	}
	/// <summary>
	/// Hit-tests every live subview's chapter rectangles against the pointer. The flat chapter
	/// index is page times numPerPage plus slot, e.g. page 1, slot 2 gives chapter 8.
	/// </summary>
	private void OnClick()
	{
		for (int i = 0; i < this.chapterSubViewList.Count; i++)
		{
			for (int j = 0; j < this.chapterSubViewList[i].ChapterRects.Length; j++)
			{
				if (this.chapterSubViewList[i].ChapterRects[j].Contains(Event.current.mousePosition))
				{
					Chapter chapter = ContentsHelper.LockedChapters[this.chapterSubViewList[i].PageIndex * this.numPerPage + j];
					chapter.Selected = !chapter.Selected;
					break;
				}
			}
		}
		this.integralValue = (ContentsHelper.LockedChapters.FindAll((Chapter m) => m.Selected).Count * EarlyLearningHelper.Basics.ChapterPriceInt).ToString();
	}
	/// <summary>
	/// Called when a scroll settles; ignoring the same index avoids rebuilding subviews for a swipe
	/// that snapped back.
	/// </summary>
	private void OnFinishSwitch(int index)
	{
		if (this.currentPage == index)
		{
			return;
		}
		this.currentPage = index;
		this.InitChapterSubView();
	}
	private void OnViewPage()
	{
		for (int i = 0; i < this.chapterSubViewList.Count; i++)
		{
			this.chapterSubViewList[i].Display();
		}
	}
	/// <summary>
	/// Lays everything out in a design space whose height is 1200 on phones and 1536 otherwise,
	/// converting each rectangle through CanvasRect; font sizes are refreshed every frame to follow
	/// that scale.
	/// </summary>
	public void OnGUI()
	{
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), this.bottom);
		if (this.screen == null)
		{
			return;
		}
		GUI.depth = 0;
		this.screen.Recalc();
		this.screen.Height = (this.screen.IsPhone ? 1200 : 1536);
		this.phoneNumField.fontSize = this.screen.FontSize(35);
		this.verifyCodeField.fontSize = this.screen.FontSize(35);
		this.integralStyle.fontSize = this.screen.FontSize(40);
		this.remainingTimeStyle.fontSize = this.screen.FontSize(40);
		// Centres the 1330×1039 dialog; later offsets inside the window are relative to its
		// top-left corner.
		this.bgRect = new Rect((this.screen.Width - 1330f) / 2f, (this.screen.Height - 1039f) / 2f, 1330f, 1039f);
		GUI.ModalWindow(101, this.screen.CanvasRect(this.bgRect), delegate(int windowID)
		{
			GUI.DrawTexture(this.screen.CanvasRect(0f, 0f, this.bgRect.width, this.bgRect.height), this.background);
			GUI.DrawTexture(this.screen.CanvasRect((this.bgRect.width - 212f) / 2f, 50f, 212f, 76f), this.purchaseContent);
			if (GUI.Button(this.screen.CanvasRect(this.bgRect.width - 250f, 40f, 224f, 92f), string.Empty, this.rechargeStyle))
			{
				AdsPlugin.ShowOffersWall();
			}
			GUI.DrawTexture(this.screen.CanvasRect(this.bgRect.width - 300f, this.bgRect.height - 190f, 260f, 40f), this.integral);
			GUI.Label(this.screen.CanvasRect(this.bgRect.width - 322f, this.bgRect.height - 190f, 260f, 40f), this.integralValue, this.integralStyle);
			GUI.DrawTexture(this.screen.CanvasRect(30f, this.bgRect.height - 110f, 152f, 64f), this.phoneNumLabel);
			this.phoneNum = GUI.TextField(this.screen.CanvasRect(190f, this.bgRect.height - 108f, 304f, 60f), this.phoneNum, 16, this.phoneNumField);
			// Disables the send button during the cooldown. GUI.enabled is switched back on right
			// after the button, so the rest of the dialog stays interactive.
			if (Time.time < PurchaseViewByPhone.nextSendTime)
			{
				GUI.enabled = false;
			}
			if (GUI.Button(this.screen.CanvasRect(500f, this.bgRect.height - 112f, 176f, 68f), string.Empty, this.sendSMSStyle))
			{
				if (string.IsNullOrEmpty(this.phoneNum))
				{
					SDKEvents.ErrorHandle(-1, "请输入手机号！\nPlease enter the phone number!");
					return;
				}
				APIQueryHelper.SengSMS(this.phoneNum, delegate(string result)
				{
					if (!string.IsNullOrEmpty(result))
					{
						// The cooldown starts only when the request reports a non-empty result.
						PurchaseViewByPhone.nextSendTime = Time.time + 60f;
						SDKEvents.InfoTipsHandle(result);
					}
				});
			}
			if (Time.time < PurchaseViewByPhone.nextSendTime)
			{
				GUI.enabled = true;
				// Draws the countdown over the disabled button. The +1 with F0 rounding shows 60
				// just after sending and reaches 1 just before the cooldown ends; 59.4 seconds
				// left displays as "60".
				GUI.Label(this.screen.CanvasRect(500f, this.bgRect.height - 112f, 176f, 68f), (PurchaseViewByPhone.nextSendTime - Time.time + 1f).ToString("F0"), this.remainingTimeStyle);
			}
			GUI.DrawTexture(this.screen.CanvasRect(690f, this.bgRect.height - 110f, 108f, 64f), this.verifyCodeLabel);
			this.verifyCode = GUI.TextField(this.screen.CanvasRect(810f, this.bgRect.height - 108f, 176f, 60f), this.verifyCode, 10, this.phoneNumField);
			if (GUI.Button(this.screen.CanvasRect(995f, this.bgRect.height - 112f, 148f, 68f), string.Empty, this.submitStyle))
			{
				// Joins the selected chapter ids with underscores; ids 3 and 7 build "_3_7", which
				// the trim reduces to "3_7".
				string text = string.Empty;
				foreach (Chapter chapter in ContentsHelper.LockedChapters)
				{
					if (chapter.Selected)
					{
						text = text + "_" + chapter.Id;
					}
				}
				text = text.Trim(new char[]
				{
					'_'
				});
				// Validation order: selection first, then phone number, then verification code.
				// Only the first failing check is reported.
				if (string.IsNullOrEmpty(text))
				{
					SDKEvents.ErrorHandle(-1, "请选择要购买的内容！\nPlease select the content you want to buy!");
					return;
				}
				if (string.IsNullOrEmpty(this.phoneNum))
				{
					SDKEvents.ErrorHandle(-1, "请输入手机号！\nPlease enter the phone number!");
					return;
				}
				if (string.IsNullOrEmpty(this.verifyCode))
				{
					SDKEvents.ErrorHandle(-1, "请输入验证码！\nPlease enter the verification code!");
					return;
				}
				APIQueryHelper.ContentPurchase(this.phoneNum, this.verifyCode, text, 1, delegate(List<string> result)
				{
					// A null result leaves the selection and dialog untouched so the user can
					// retry. On success, selections are cleared before the returned chapter ids
					// are unlocked and the dialog is removed.
					if (result != null)
					{
						SDKEvents.InfoTipsHandle(string.Format("您已成功购买了{0}个单元内容！", result.Count));
						foreach (Chapter chapter in ContentsHelper.LockedChapters)
						{
							chapter.Selected = false;
						}
						ContentsHelper.UnLockChapters(result);
						UnityEngine.Object.Destroy(this);
					}
				});
			}
			if (GUI.Button(this.screen.CanvasRect(1148f, this.bgRect.height - 112f, 148f, 68f), string.Empty, this.cancelStyle))
			{
				UnityEngine.Object.Destroy(this);
			}
			if (this.pageScroller != null)
			{
				// The pager occupies a 700-high band; the dots below it and the arrows beside it
				// are positioned from the same window-relative design coordinates.
				this.groupRect = this.screen.CanvasRect(35f, 170f, this.bgRect.width - 70f, 700f);
				this.pageScroller.OnDraw(this.groupRect);
				for (int i = 0; i < this.pageCount; i++)
				{
					// Centres one 80-wide slot per page with a 64-wide dot in each. With 3 pages
					// the row starts at (1330 − 240)/2 = 545, so the dots sit at 577, 657 and 737.
					this.dotsRect[i] = this.screen.CanvasRect((this.bgRect.width - 80 * this.dotsRect.Length) / 2f + i * 80 + 32f, this.bgRect.height - 200f, 64f, 64f);
					GUI.DrawTexture(this.dotsRect[i], (i == this.currentPage) ? this.dotTexture[1] : this.dotTexture[0]);
				}
				this.previousRect = this.screen.CanvasRect(50f, 480f, 100f, 100f);
				this.nextRect = this.screen.CanvasRect(this.bgRect.width - 150f, 480f, 100f, 100f);
				if (GUI.Button(this.previousRect, string.Empty, this.previousStyle))
				{
					this.pageScroller.AutoMotion(false);
				}
				if (GUI.Button(this.nextRect, string.Empty, this.nextStyle))
				{
					this.pageScroller.AutoMotion(true);
				}
			}
		}, string.Empty, GUIStyle.none);
	}
}
