// Stands in for the NGUI interface kit's UITexture: a widget showing a whole texture; it keeps
// its texture and material; nothing is drawn.
using UnityEngine;

/// <summary>
/// A widget that shows a texture.
/// </summary>
public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;
	[SerializeField] private Material mMat;

	/// <summary>
	/// The texture shown: the one set, else the material's.
	/// </summary>
	public Texture mainTexture
	{
		get
		{
			if (mTexture != null)
			{
				return mTexture;
			}
			return mMat != null ? mMat.mainTexture : null;
		}
		set
		{
			mTexture = value;
			MarkAsChanged();
		}
	}

	public Material material
	{
		get { return mMat; }
		set
		{
			mMat = value;
			MarkAsChanged();
		}
	}

	/// <summary>
	/// The widget takes the texture's size.
	/// </summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null && tex.width > 0 && tex.height > 0)
		{
			SetDimensions(tex.width, tex.height);
		}
	}
}
