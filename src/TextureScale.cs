using UnityEngine;

/// <summary>
/// Resizes textures in place.
/// </summary>
public static class TextureScale
{
	/// <summary>
	/// Resizes the texture to width x height, each new pixel blended from the four nearest old
	/// pixels.
	/// </summary>
	public static void Bilinear(Texture2D texture, int width, int height)
	{
		Color[] source = texture.GetPixels();
		int sourceWidth = texture.width;
		int sourceHeight = texture.height;
		Color[] result = new Color[width * height];
		float xRatio = width > 1 ? (sourceWidth - 1f) / (width - 1f) : 0f;
		float yRatio = height > 1 ? (sourceHeight - 1f) / (height - 1f) : 0f;
		for (int y = 0; y < height; y++)
		{
			float sy = y * yRatio;
			int y0 = Mathf.FloorToInt(sy);
			int y1 = Mathf.Min(y0 + 1, sourceHeight - 1);
			float ty = sy - y0;
			for (int x = 0; x < width; x++)
			{
				float sx = x * xRatio;
				int x0 = Mathf.FloorToInt(sx);
				int x1 = Mathf.Min(x0 + 1, sourceWidth - 1);
				float tx = sx - x0;
				Color top = Color.Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], tx);
				Color bottom = Color.Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], tx);
				result[y * width + x] = Color.Lerp(top, bottom, ty);
			}
		}
		texture.Resize(width, height);
		texture.SetPixels(0, 0, width, height, result);
		texture.Apply();
	}
}
