/*
 * Shows a full-screen overlay strip of numbered chapter thumbnails that scrolls horizontally and
 * jumps the ShowPageView on the same object to the tapped chapter. InitItems must run before the
 * first OnGUI: it reads the chapter list from JSON, builds each card's rectangles and textures,
 * and sets up the Scroller at the requested chapter. Each frame OnGUI handles the arrow buttons
 * and mouse wheel, recomputes the group rectangles, and scrolls the content by offsetting the
 * inner group. Drag gestures are routed to OnDrag, and a tap on a card or a click outside the
 * strip removes the overlay.
 */
using com.SoltaTra.Model;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
public class ShowPageNav : MonoBehaviour
{
	private CHScreen screen;
	private CHResources resources;
	private Texture backgroundTex;
	private Texture borderTex;
	private GUIStyle previousStyle;
	private GUIStyle nextStyle;
	private Texture2D underlayTex;
	private Rect itemsGroup;
	private Rect subgroundPosition;
	private Rect[] itemsRect;
	private Rect[] itemsBgRect;
	private Rect[] itemsIndexRect;
	private GUIStyle itemLabelStyle;
	private Texture[] itemsTex;
	private List<ChapterCard> items;
	private Scroller myscroller;
	private GUIEvent mouseDrag;
	/// <summary>
	/// Only resources and the drag handler are prepared here; the items and the scroller come from
	/// InitItems.
	/// </summary>
	private void Awake()
	{
		this.screen = new CHScreen();
		this.backgroundTex = new LocalResources("Interface").GetTexture("bottom");
		this.resources = new LocalResources("Interface/ShowPage/Nav");
		this.borderTex = this.resources.GetTexture("border");
		this.previousStyle = new GUIStyle();
		this.previousStyle.normal.background = this.resources.GetTexture2D("previous");
		this.nextStyle = new GUIStyle();
		this.nextStyle.normal.background = this.resources.GetTexture2D("next");
		this.underlayTex = this.resources.GetTexture2D("underlay");
		this.itemLabelStyle = new GUIStyle();
		this.itemLabelStyle.normal.textColor = Color.white;
		this.itemLabelStyle.alignment = TextAnchor.MiddleCenter;
		this.mouseDrag = new GUIEvent();
		this.mouseDrag.OnDrag += new Action<GestureDirection>(this.OnDrag);
	}
	/// <summary>
	/// Acts only on gestures with no direction, i.e. taps. Because Drag is called inside both GUI
	/// groups, the pointer position is group-local and can be compared directly with the card
	/// rectangles.
	/// </summary>
	private void OnDrag(GestureDirection obj)
	{
		Event.current.Use();
		if (obj != GestureDirection.None)
		{
			return;
		}
		for (int i = 0; i < this.items.Count; i++)
		{
			if (this.screen.CanvasRect(this.itemsRect[i]).Contains(Event.current.mousePosition))
			{
				gameObject.GetComponent<ShowPageView>().Switch(i);
				UnityEngine.Object.Destroy(this);
				break;
			}
		}
	}
	/// <summary>
	/// Cards sit on a 440-unit pitch: a 400×392 frame, a 64-high number label below it, and a
	/// 330-square thumbnail inset by 35. Thumbnails are looked up as picture/ followed by the item
	/// ID.
	/// </summary>
	public void InitItems(CHResources chapterRes, int index)
	{
		this.items = JsonMapper.ToObject<List<ChapterCard>>(chapterRes.GetObject<TextAsset>("List").text);
		this.itemsBgRect = new Rect[this.items.Count];
		this.itemsIndexRect = new Rect[this.items.Count];
		this.itemsRect = new Rect[this.items.Count];
		this.itemsTex = new Texture[this.items.Count];
		for (int i = 0; i < this.items.Count; i++)
		{
			this.itemsBgRect[i] = new Rect(440 * i, 0f, 400f, 392f);
			this.itemsIndexRect[i] = new Rect(440 * i, 395f, 400f, 64f);
			this.itemsRect[i] = new Rect(440 * i + 35, 35f, 330f, 330f);
			this.itemsTex[i] = chapterRes.GetTexture("picture/" + this.items[i].ID);
		}
		this.itemsGroup = this.screen.CanvasRect(150f, (this.screen.Height - 428f) / 2f, this.screen.Width - 300f, 463f);
		this.subgroundPosition = this.screen.CanvasRect(0f, 0f, 440 * this.items.Count, 463f);
		this.myscroller = new Scroller();
		this.myscroller.ReInit(this.subgroundPosition.width, this.itemsGroup.width, this.itemsGroup, this.itemsGroup.width / Screen.width, ORIENTATION.HORIZONTAL);
		// Starts scrolled to the requested chapter as a 0-to-1 fraction of the track; index 2 of 5
		// items gives 2/4 = 0.5.
		this.myscroller.ScrollListTo_Smooth(index * 1f / (this.items.Count - 1), 1f, EaseType.easeInOutQuint);
		this.myscroller.ResponseArea = this.itemsGroup;
		this.myscroller.VisibleFactor = this.itemsGroup.width / Screen.width;
	}
	private void CalcScreen()
	{
		this.screen.Recalc();
		// Unlike the purchase dialog, phones use a 960-high design space here.
		this.screen.Height = (this.screen.IsPhone ? 960 : 1536);
	}
	private void OnGUI()
	{
		GUI.depth = 5;
		this.CalcScreen();
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), this.backgroundTex);
		GUI.DrawTexture(this.screen.CanvasRect(0f, (this.screen.Height - 498f) / 2f, this.screen.Width, 498f), this.underlayTex);
		if (GUI.Button(this.screen.CanvasRect(6f, (this.screen.Height - 128f) / 2f, 128f, 128f), string.Empty, this.previousStyle) || (Event.current.type == EventType.ScrollWheel && Event.current.delta.y < 0f))
		{
			// Steps back by one viewport's share of the content, clamped at 0. A 1000-wide
			// viewport over 4400 of content steps by about 0.227.
			this.myscroller.ScrollListTo_Smooth((this.myscroller.Position - this.itemsGroup.width / this.subgroundPosition.width >= 0f) ? (this.myscroller.Position - this.itemsGroup.width / this.subgroundPosition.width) : 0f, 0.001f, EaseType.easeOutExpo);
		}
		if (GUI.Button(this.screen.CanvasRect(this.screen.Width - 134f, (this.screen.Height - 128f) / 2f, 128f, 128f), string.Empty, this.nextStyle) || (Event.current.type == EventType.ScrollWheel && Event.current.delta.y > 0f))
		{
			// The forward step is the mirror of the back step, clamped at 1.
			this.myscroller.ScrollListTo_Smooth((this.myscroller.Position + this.itemsGroup.width / this.subgroundPosition.width <= 1f) ? (this.myscroller.Position + this.itemsGroup.width / this.subgroundPosition.width) : 1f, 0.001f, EaseType.easeOutExpo);
		}
		this.myscroller.ReInit(this.subgroundPosition.width, this.itemsGroup.width, this.itemsGroup, this.itemsGroup.width / Screen.width, ORIENTATION.HORIZONTAL);
		this.itemsGroup = this.screen.CanvasRect(150f, (this.screen.Height - 428f) / 2f, this.screen.Width - 300f, 463f);
		this.subgroundPosition = this.screen.CanvasRect(0f, 0f, 440 * this.items.Count - 40, 463f);
		// Converts the 0-to-1 scroll position into a leftward pixel offset of the content inside
		// the viewport group.
		this.subgroundPosition.x = (this.myscroller.ContentExtents - this.myscroller.ViewableArea) * -this.myscroller.Position;
		// A mouse release outside the strip consumes the event and closes the overlay.
		if (Event.current.type == EventType.MouseUp && !this.screen.CanvasRect(0f, (this.screen.Height - 498f) / 2f, this.screen.Width, 498f).Contains(Event.current.mousePosition))
		{
			Event.current.Use();
			UnityEngine.Object.Destroy(this);
		}
		GUI.BeginGroup(this.itemsGroup);
		GUI.BeginGroup(this.subgroundPosition);
		this.mouseDrag.Drag();
		this.itemLabelStyle.fontSize = this.screen.FontSize(40);
		for (int i = 0; i < this.items.Count; i++)
		{
			GUI.DrawTexture(this.screen.CanvasRect(this.itemsBgRect[i]), this.borderTex);
			GUI.Label(this.screen.CanvasRect(this.itemsIndexRect[i]), (i + 1).ToString(), this.itemLabelStyle);
			GUI.DrawTexture(this.screen.CanvasRect(this.itemsRect[i]), this.itemsTex[i]);
		}
		GUI.EndGroup();
		GUI.EndGroup();
	}
}
