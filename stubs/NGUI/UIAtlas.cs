// Stands in for the NGUI interface kit's UIAtlas: a named list of sprites on one material.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprites that share one texture, by name.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] private Material material;
	[SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

	private static readonly List<UIAtlas> mLoaded = new List<UIAtlas>();

	public UIAtlas()
	{
		mLoaded.Add(this);
	}

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value ?? new List<UISpriteData>(); }
	}

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	/// <summary>
	/// The material's texture, or null.
	/// </summary>
	public Texture texture
	{
		get { return material != null ? material.mainTexture : null; }
	}

	/// <summary>
	/// The sprite of that name, or null.
	/// </summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		foreach (UISpriteData sprite in mSprites)
		{
			if (sprite != null && sprite.name == name)
			{
				return sprite;
			}
		}
		return null;
	}

	/// <summary>
	/// The names of all sprites, sorted.
	/// </summary>
	public List<string> GetListOfSprites()
	{
		List<string> names = new List<string>();
		foreach (UISpriteData sprite in mSprites)
		{
			if (sprite != null && !string.IsNullOrEmpty(sprite.name))
			{
				names.Add(sprite.name);
			}
		}
		names.Sort(System.StringComparer.Ordinal);
		return names;
	}

	/// <summary>
	/// An atlas that holds the sprite: first the one of the preferred name, then any other
	/// atlas that exists.
	/// </summary>
	internal static UIAtlas FindHolding(string spriteName, string preferredAtlasName)
	{
		mLoaded.RemoveAll(a => a == null);
		if (!string.IsNullOrEmpty(preferredAtlasName))
		{
			foreach (UIAtlas a in mLoaded)
			{
				if (a.name == preferredAtlasName && a.GetSprite(spriteName) != null)
				{
					return a;
				}
			}
		}
		foreach (UIAtlas a in mLoaded)
		{
			if (a.GetSprite(spriteName) != null)
			{
				return a;
			}
		}
		return null;
	}
}
