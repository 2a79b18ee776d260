// Stands in for the NGUI interface kit's UISpriteData: one sprite's place in its atlas texture.
using System;

/// <summary>
/// Name and rectangle (in texture pixels, from the top left) of a sprite in an atlas.
/// </summary>
[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
	public int borderLeft = 0;
	public int borderBottom = 0;
}
