/*
 * Maps a design canvas onto the real screen. The canvas is Height units high and as wide as the
 * screen's aspect allows, and Scale converts canvas units to pixels. Views call Recalc or set
 * Height each frame, because Width and Scale are only updated at those points. The NonScale and
 * Design methods always use the 1536-high canvas, whatever Height is set to.
 */
using UnityEngine;

// Adapts a design canvas (Height high, the screen's aspect) to the real screen
public class CHScreen
{
	int height = 1536;
	int width;
	float scale;

	public CHScreen()
	{
		Recalc();
	}

	public int Height
	{
		get { return height; }
		set { height = value; Recalc(); }
	}

	public int Width { get { return width; } }

	public float Scale { get { return scale; } }

	// a screen diagonal under 7 inches
	public bool IsPhone
	{
		// A dpi of 0 means it is unknown, and that counts as not a phone.
		get { return Screen.dpi > 0 && Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi < 7f; }
	}

	public float CanvasNormalHeight { get { return 1536f; } }

	public float CanvasNormalWidth { get { return 1536f * Screen.width / Screen.height; } }

	public void Recalc()
	{
		// On a 1920x1080 screen with Height 1536, Width is 1536*1920/1080 = 2730 (integer
		// division) and Scale is 1080/1536 ≈ 0.703.
		width = height * Screen.width / Screen.height;
		scale = (float)Screen.height / height;
	}

	public Rect CanvasRect(float x, float y, float w, float h)
	{
		return new Rect(x * scale, y * scale, w * scale, h * scale);
	}

	public Rect CanvasRect(Rect r)
	{
		return CanvasRect(r.x, r.y, r.width, r.height);
	}

	// the 1536 high canvas, whatever Height is
	public Rect CanvasRectNonScale(float x, float y, float w, float h)
	{
		float s = Screen.height / 1536f;
		return new Rect(x * s, y * s, w * s, h * s);
	}

	public Rect CanvasRectNonScale(Rect r)
	{
		return CanvasRectNonScale(r.x, r.y, r.width, r.height);
	}

	// a 2048x1536 design centred on the canvas
	public Rect DesignRect(float x, float y, float w, float h)
	{
		// On a 1920x1080 screen, the normal width is about 2730.7, so design x is shifted right by
		// about 341 units to centre the 2048-wide design.
		return CanvasRectNonScale(x + (CanvasNormalWidth - 2048f) / 2f, y, w, h);
	}

	public Rect DesignRect(Rect r)
	{
		return DesignRect(r.x, r.y, r.width, r.height);
	}

	public int FontSize(int size)
	{
		return (int)(size * scale);
	}

	public int FontSizeNonScale(int size)
	{
		return (int)(size * Screen.height / 1536f);
	}
}
