/*
 * Draws the menu backdrop each frame: the background image, twelve bubbles rising in the 2048x1536
 * design, and, after Mode(true), a fish swimming left to right. Update moves the bubbles and the
 * fish using frame time, and OnGUI draws them through CHScreen's design mapping, centred on the
 * screen.
 */
using UnityEngine;

// The backdrop of the game list: bubbles rising, and a fish swimming in Mode(true).
public class BubbleFishController : MonoBehaviour
{
	CHScreen screen;
	Texture backgroundTex;
	Texture bubbleTex;
	Texture fishTex;
	// x, y and size of each bubble in the 2048x1536 design
	Vector3[] bubbles = new Vector3[12];
	bool showFish;
	float fishX = -400f;

	void Awake()
	{
		screen = new CHScreen();
		CHResources resources = new LocalResources("Interface/Menu");
		backgroundTex = resources.GetTexture("background");
		bubbleTex = resources.GetTexture("bubble");
		fishTex = resources.GetTexture("fish");
		for (int i = 0; i < bubbles.Length; i++)
		{
			float size = Random.Range(40f, 120f);
			// x is kept so that the whole bubble fits inside the 2048-wide design.
			bubbles[i] = new Vector3(Random.Range(0f, 2048f - size), Random.Range(0f, 1536f), size);
		}
	}

	public void Mode(bool fish)
	{
		showFish = fish;
	}

	void Update()
	{
		for (int i = 0; i < bubbles.Length; i++)
		{
			// Bigger bubbles rise faster: size 40 moves 140 units a second and size 120 moves 220.
			// Subtracting moves them up, because GUI y grows downward.
			bubbles[i].y -= (100f + bubbles[i].z) * Time.deltaTime;
			// Once a bubble is fully above the top, it starts again at the bottom with the same
			// size and a new x.
			if (bubbles[i].y < -bubbles[i].z)
			{
				bubbles[i] = new Vector3(Random.Range(0f, 2048f - bubbles[i].z), 1536f, bubbles[i].z);
			}
		}
		if (showFish)
		{
			// The fish moves 150 units a second. Past the right edge it restarts at -400, its own
			// width, so it comes back in from fully off-screen.
			fishX += 150f * Time.deltaTime;
			if (fishX > 2048f)
			{
				fishX = -400f;
			}
		}
	}

	void OnGUI()
	{
		// A depth of 20 draws behind the menu views, which use 10.
		GUI.depth = 20;
		screen.Recalc();
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);
		if (showFish)
		{
			GUI.DrawTexture(screen.DesignRect(fishX, 1100f, 400f, 240f), fishTex);
		}
		foreach (Vector3 b in bubbles)
		{
			GUI.DrawTexture(screen.DesignRect(b.x, b.y, b.z, b.z), bubbleTex);
		}
	}
}
