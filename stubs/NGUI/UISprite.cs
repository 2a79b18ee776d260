// Stands in for the NGUI interface kit's UISprite: a widget showing one sprite of an atlas; it
// keeps the atlas, the sprite name and the fill amount; nothing is drawn.
using UnityEngine;

/// <summary>
/// A widget that shows a sprite of an atlas.
/// </summary>
public class UISprite : UIWidget
{
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName;
	[SerializeField] private float mFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				MarkAsChanged();
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// How much of a filled sprite shows, 0 to 1.
	/// </summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// The sprite's data in the atlas, or null.
	/// </summary>
	internal UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>
	/// Shows the named sprite. With findAtlas, or when the current atlas lacks it, the sprite
	/// takes an atlas that holds the name (the one named preferredAtlasName first); with
	/// makePixelPerfect it takes the sprite's own size; with keepAspect the height follows the
	/// width by the sprite's proportions.
	/// </summary>
	public void SetSprite(string newSpriteName, bool findAtlas = true, bool makePixelPerfect = true, bool keepAspect = false, string preferredAtlasName = null)
	{
		if (findAtlas || mAtlas == null || mAtlas.GetSprite(newSpriteName) == null)
		{
			UIAtlas holder = UIAtlas.FindHolding(newSpriteName, preferredAtlasName);
			if (holder != null)
			{
				atlas = holder;
			}
		}
		spriteName = newSpriteName;
		if (makePixelPerfect)
		{
			MakePixelPerfect();
		}
		if (keepAspect)
		{
			UISpriteData sprite = GetAtlasSprite();
			if (sprite != null && sprite.width > 0 && sprite.height > 0)
			{
				SetDimensions(width, Mathf.RoundToInt(width * (float)sprite.height / sprite.width));
			}
		}
	}

	/// <summary>
	/// The widget takes the sprite's size in the atlas.
	/// </summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sprite = GetAtlasSprite();
		if (sprite != null && sprite.width > 0 && sprite.height > 0)
		{
			SetDimensions(sprite.width, sprite.height);
		}
	}
}
