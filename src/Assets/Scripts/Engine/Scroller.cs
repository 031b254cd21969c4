using System;
using UnityEngine;

// A list longer than its view at Position 0…1: a drag in the response area scrolls it
public class Scroller
{
	ORIENTATION orientation;
	bool pressed;
	Vector2 pressPosition;
	float pressValue;
	int motion;		// the running smooth scroll; a newer one or a press stops it

	public float Position { get; private set; }
	public float ContentExtents { get; private set; }
	public float ViewableArea { get; private set; }
	public Rect ResponseArea { get; set; }
	public float VisibleFactor { get; set; }

	// call in OnGUI, outside groups: it also follows the mouse
	public void ReInit(float contentExtents, float viewableArea, Rect responseArea, float visibleFactor, ORIENTATION orientation)
	{
		ContentExtents = contentExtents;
		ViewableArea = viewableArea;
		ResponseArea = responseArea;
		VisibleFactor = visibleFactor;
		this.orientation = orientation;
		Event e = Event.current;
		if (e == null)
		{
			return;
		}
		if (e.type == EventType.MouseDown && responseArea.Contains(e.mousePosition))
		{
			pressed = true;
			pressPosition = e.mousePosition;
			pressValue = Position;
			motion++;
		}
		else if (pressed && (e.type == EventType.MouseDrag || e.type == EventType.MouseUp))
		{
			Vector2 move = e.mousePosition - pressPosition;
			if (contentExtents > viewableArea)
			{
				Position = Mathf.Clamp01(pressValue - (orientation == ORIENTATION.HORIZONTAL ? move.x : move.y) / (contentExtents - viewableArea));
			}
			pressed = e.type == EventType.MouseDrag;
		}
	}

	public void ScrollListTo_Smooth(float position, float step, EaseType type)
	{
		int id = ++motion;
		// a list that fits its view stays at the start
		position = ContentExtents > ViewableArea ? position : 0f;
		EvaluateAnimation.StartEasing(type, Position, position, step, value =>
		{
			if (id == motion)
			{
				Position = value;
			}
		});
	}
}

// Tells a tap from a horizontal swipe; call Drag() in OnGUI, also in a group that moves
public class GUIEvent
{
	bool pressed;
	Vector2 pressPosition;		// on the screen: the group may move with the drag

	public event Action<GestureDirection> OnDrag;

	// a press and release that moved less than this many pixels
	public static bool IsTap(Vector2 move)
	{
		return move.magnitude < 20f;
	}

	public void Drag()
	{
		Event e = Event.current;
		if (e.type == EventType.MouseDown)
		{
			pressed = true;
			pressPosition = Input.mousePosition;
		}
		else if (e.type == EventType.MouseUp && pressed)
		{
			pressed = false;
			Vector2 move = (Vector2)Input.mousePosition - pressPosition;
			if (!IsTap(move) && Mathf.Abs(move.y) > Mathf.Abs(move.x))
			{
				return;
			}
			if (OnDrag != null)
			{
				OnDrag(IsTap(move) ? GestureDirection.None : move.x > 0 ? GestureDirection.Right : GestureDirection.Left);
			}
		}
	}
}
