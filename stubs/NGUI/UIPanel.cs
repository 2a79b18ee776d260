// Stands in for the NGUI interface kit's UIPanel: the owner of the widgets below it. It keeps its
// alpha, depth and clipping, batches its widgets into draw calls by depth, and tells whether a
// point lies inside its clip region; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups and clips the widgets below it.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public enum ClippingStyle
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}

	[SerializeField] private float mAlpha = 1f;
	[SerializeField] private int mDepth = 0;
	[SerializeField] private ClippingStyle mClipping = ClippingStyle.None;
	[SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] private Vector2 mClipOffset = Vector2.zero;
	[SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);

	/// <summary>
	/// The render queue of the first draw call; the next ones follow it.
	/// </summary>
	public int startingRenderQueue = 3000;

	private readonly List<UIDrawCall> mDrawCalls = new List<UIDrawCall>();
	private bool mBuilt;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public ClippingStyle clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>
	/// Clip rectangle: x, y centre and z, w size, in the panel's space, before the clip offset.
	/// </summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>
	/// How far the clip region moved from its base (scroll views move it against their content).
	/// </summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>
	/// The clip region in use: the base region moved by the clip offset.
	/// </summary>
	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>
	/// The panel's draw calls from its last refresh (built on first use).
	/// </summary>
	public List<UIDrawCall> drawCalls
	{
		get
		{
			if (!mBuilt)
			{
				Refresh();
			}
			return mDrawCalls;
		}
	}

	/// <summary>
	/// The widgets this panel owns: those below it with no nearer panel.
	/// </summary>
	internal List<UIWidget> widgets
	{
		get
		{
			List<UIWidget> list = new List<UIWidget>();
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				if (Find(w.transform) == this)
				{
					list.Add(w);
				}
			}
			return list;
		}
	}

	/// <summary>
	/// Batches the active widgets again: in depth order, neighbours that share an atlas, texture
	/// or material go in one draw call; each draw call takes the next render queue.
	/// </summary>
	public void Refresh()
	{
		mBuilt = true;
		mDrawCalls.Clear();
		List<UIWidget> list = widgets.FindAll(w => w.enabled && w.gameObject.activeInHierarchy);
		list.Sort((a, b) => a.depth.CompareTo(b.depth));
		UIDrawCall current = null;
		foreach (UIWidget w in list)
		{
			object key = KeyOf(w);
			if (current == null || !Equals(current.key, key))
			{
				current = new UIDrawCall();
				current.key = key;
				current.depthStart = w.depth;
				current.renderQueue = startingRenderQueue + mDrawCalls.Count;
				mDrawCalls.Add(current);
			}
			current.depthEnd = w.depth;
			w.drawCall = current;
			w.hasChanged = false;
		}
	}

	private static object KeyOf(UIWidget w)
	{
		UISprite sprite = w as UISprite;
		if (sprite != null)
		{
			return sprite.atlas;
		}
		UITexture tex = w as UITexture;
		if (tex != null)
		{
			return (object)tex.material ?? tex.mainTexture;
		}
		return w.GetType();
	}

	private void LateUpdate()
	{
		Refresh();
	}

	/// <summary>
	/// Whether the world point lies inside the clip region (always, without clipping).
	/// </summary>
	public bool IsVisible(Vector3 worldPos)
	{
		if (mAlpha < 0.001f)
		{
			return false;
		}
		if (mClipping == ClippingStyle.None || mClipping == ClippingStyle.ConstrainButDontClip)
		{
			return true;
		}
		Vector3 p = transform.InverseTransformPoint(worldPos);
		Vector4 r = finalClipRegion;
		return p.x >= r.x - r.z * 0.5f && p.x <= r.x + r.z * 0.5f && p.y >= r.y - r.w * 0.5f && p.y <= r.y + r.w * 0.5f;
	}

	/// <summary>
	/// The nearest panel at or above the transform, or null.
	/// </summary>
	public static UIPanel Find(Transform trans)
	{
		while (trans != null)
		{
			UIPanel panel = trans.GetComponent<UIPanel>();
			if (panel != null)
			{
				return panel;
			}
			trans = trans.parent;
		}
		return null;
	}
}
