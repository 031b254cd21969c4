using System;
using UnityEngine;

// Pages side by side in a group: a drag moves them and snaps to a page, a tap is a click
public class PageScroller
{
	ORIENTATION orientation;
	float offset;		// the position shown, in pages
	int page;			// the page shown or moved to
	int motion;			// the running motion; a newer one or a drag stops it
	bool pressed, dragging;
	Vector2 pressPosition;
	float dragOffset;

	public int Count { get; set; }
	public event Action OnViewPage;
	public event Action<int> OnFinishSwitch;
	public event Action OnClick;

	public PageScroller(ORIENTATION orientation, int count)
	{
		this.orientation = orientation;
		Count = count;
	}

	// callers draw page i at i × area's width (height if vertical), in the group's coordinates
	public void OnDraw(Rect area)
	{
		bool horizontal = orientation == ORIENTATION.HORIZONTAL;
		float size = horizontal ? area.width : area.height;
		bool click = false;
		GUI.BeginGroup(area);
		Event e = Event.current;
		if (e.type == EventType.MouseDown)
		{
			// a press elsewhere (or one whose release another control took) is no drag of these pages
			pressed = GUI.enabled && new Rect(0, 0, area.width, area.height).Contains(e.mousePosition);
			dragging = false;
			pressPosition = e.mousePosition;
		}
		else if (pressed && (e.type == EventType.MouseDrag || e.type == EventType.MouseUp))
		{
			Vector2 move = e.mousePosition - pressPosition;
			if (!dragging && !GUIEvent.IsTap(move))
			{
				dragging = true;
				dragOffset = offset;
				motion++;
			}
			if (dragging)
			{
				offset = Mathf.Clamp(dragOffset - (horizontal ? move.x : move.y) / size, 0f, Mathf.Max(Count - 1, 0));
			}
			if (e.type == EventType.MouseUp)
			{
				pressed = false;
				click = !dragging;
			}
		}
		GUI.BeginGroup(horizontal ? new Rect(-offset * size, 0, size * Count, area.height) : new Rect(0, -offset * size, area.width, size * Count));
		if (OnViewPage != null)
		{
			OnViewPage();
		}
		if (click && OnClick != null)
		{
			OnClick();
		}
		GUI.EndGroup();
		GUI.EndGroup();
		if (dragging && !pressed)
		{
			dragging = false;
			e.Use();
			// a swipe of a fifth of a page turns it
			int target = Mathf.RoundToInt(offset);
			if (target == page && Mathf.Abs(offset - page) > 0.2f)
			{
				target += offset > page ? 1 : -1;
			}
			MotionTo(target);
		}
	}

	// one page on (next) or back
	public void AutoMotion(bool next)
	{
		MotionTo(page + (next ? 1 : -1));
	}

	public void MotionTo(int target)
	{
		page = Mathf.Clamp(target, 0, Mathf.Max(Count - 1, 0));
		int id = ++motion, to = page;
		EvaluateAnimation.StartEasing(EaseType.easeOutCubic, offset, to, 0.1f, value =>
		{
			if (id == motion)
			{
				offset = value;
			}
		}, () =>
		{
			if (id == motion && OnFinishSwitch != null)
			{
				OnFinishSwitch(to);
			}
		});
	}
}
