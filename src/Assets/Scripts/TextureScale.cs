/*
 * Static helpers build a texture of the requested size by sampling the source with
 * GetPixelBilinear at normalized coordinates, one SetPixel per output pixel. Crop copies small
 * sources, scales when aspect ratios match, or else keeps a centred band; cut samples a given
 * rectangle.
 */
using UnityEngine;

public class TextureScale
{
	public TextureScale()
	{}

	public static Texture2D ScaleTextureBilinear( Texture2D texture, int newWidth, int newHeight)
	{
		Texture2D newtexture = new Texture2D (newWidth, newHeight);
		for (int y = 0; y < newHeight;y++) {
			for (int x = 0; x < newWidth; x++) {
				float scaleX = (float)x / (float)newWidth;
				float scaleY = (float)y / (float)newHeight;
				newtexture.SetPixel( x, y, texture.GetPixelBilinear( scaleX, scaleY));
			}
		}
		return newtexture;
	}

	public static Texture2D CropTextureBilinear( Texture2D texture, int newWidth, int newHeight)
	{

		// A source no larger than the target on both sides is copied at its own size, not
		// enlarged, so the result can be smaller than requested.
		if (texture.width <= newWidth && texture.height <= newHeight) {
			Texture2D newtexture2 = new Texture2D (texture.width, texture.height);
			newtexture2.SetPixels32 (texture.GetPixels32 (0));
			return newtexture2;
		}

		float desiredRatio = (float)newWidth / (float)newHeight;
		float textureRatio = (float)texture.width / (float)texture.height;

		if (desiredRatio == textureRatio) {
			return ScaleTextureBilinear (texture, newWidth, newHeight);
		} else if (desiredRatio > textureRatio) {
			// The target is wider in ratio, so the width fills exactly and equal strips are
			// dropped from top and bottom; e.g. 200x200 to 100x50 gives scaleFactor 2 and
			// paddingTop 50, so row 0 samples v = 0.25.
			Texture2D newtexture = new Texture2D (newWidth, newHeight);

			float scaleFactor = texture.width * 1.0f / (float)newWidth;
			float paddingTop = (texture.height - (newHeight * scaleFactor)) / 2.0f;

			for (int y = 0; y < newHeight; y++) {
				for (int x = 0; x < newWidth; x++) {
					float scaleX = (float)x / (float)newWidth;
					float scaleY = ((float)y * scaleFactor + paddingTop) / (float)texture.height;
					newtexture.SetPixel( x, y, texture.GetPixelBilinear (scaleX, scaleY));
				}
			}

			return newtexture;
		} else {
			// The target is taller in ratio, so the height fills and equal strips are dropped from
			// left and right.
			Texture2D newtexture = new Texture2D (newWidth, newHeight);

			float scaleFactor = (float)texture.height * 1.0f / (float)newHeight;
			float paddingLeft = (texture.width - (newWidth * scaleFactor)) / 2.0f;

			for (int y = 0; y < newHeight; y++) {
				for (int x = 0; x < newWidth; x++) {
					float scaleX = ((float)x * scaleFactor + paddingLeft) / (float)texture.width;
					float scaleY = (float)y / (float)newHeight;
					newtexture.SetPixel( x, y, texture.GetPixelBilinear (scaleX, scaleY));
				}
			}

			return newtexture;
		}
	}

	public static Texture2D CutTextureBilinear( Texture2D texture, Rect sourceRect, int newWidth, int newHeight)
	{
		Texture2D newtexture = new Texture2D (newWidth, newHeight);

		float textureRatioX = sourceRect.width / newWidth;
		float textureRatioY = sourceRect.height / newHeight;

		for (int y = 0; y < newHeight; y++) {
			for (int x = 0; x < newWidth; x++) {
				float scaleX = (sourceRect.x + (float)x * textureRatioX) / (float)texture.width;
				// The rect's y counts from the top edge, so v is flipped here and the written row
				// is flipped back, keeping the cut upright.
				float scaleY = (float)(texture.height - (sourceRect.y + (float)y * textureRatioY)) / (float)texture.height;
				newtexture.SetPixel( x, newHeight - y - 1, texture.GetPixelBilinear( scaleX, scaleY));
			}
		}

		return newtexture;
	}
}
