// Stands in for the NGUI interface kit's UIWidget: the base of everything the kit shows. It keeps
// its colour, depth, size and pivot; nothing is drawn.
using UnityEngine;

/// <summary>
/// A rectangle of the interface with a colour, a depth and a pivot, placed by its transform.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	[SerializeField] private AspectRatioSource mKeepAspectRatio = AspectRatioSource.Free;

	/// <summary>
	/// Width over height kept while keepAspectRatio is not Free.
	/// </summary>
	public float aspectRatio = 1f;

	/// <summary>
	/// A box collider on the widget's object takes the widget's size whenever the size changes.
	/// </summary>
	public bool autoResizeBoxCollider = false;

	private UIPanel mPanel;
	private bool mChanged = true;

	/// <summary>
	/// The draw call the widget's panel put it in on its last refresh.
	/// </summary>
	public UIDrawCall drawCall { get; set; }

	/// <summary>
	/// Nothing to set up here; widget kinds of the game set themselves up in their own Awake.
	/// </summary>
	protected virtual void Awake()
	{
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// The point of the rectangle that sits at the transform's position.
	/// </summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// With BasedOnWidth the height follows the width by aspectRatio, with BasedOnHeight the
	/// other way; choosing one takes the widget's proportions at that moment as aspectRatio.
	/// </summary>
	public AspectRatioSource keepAspectRatio
	{
		get { return mKeepAspectRatio; }
		set
		{
			if (mKeepAspectRatio != value)
			{
				mKeepAspectRatio = value;
				if (value != AspectRatioSource.Free && mHeight > 0)
				{
					aspectRatio = (float)mWidth / mHeight;
				}
			}
		}
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, keepAspectRatio == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(value / aspectRatio) : mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(keepAspectRatio == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(value * aspectRatio) : mWidth, value); }
	}

	/// <summary>
	/// Sets both sides at once (at least 2 each).
	/// </summary>
	public void SetDimensions(int w, int h)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
			mChanged = true;
			if (autoResizeBoxCollider)
			{
				ResizeCollider();
			}
		}
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	/// <summary>
	/// Where the pivot sits inside the rectangle: (0,0) bottom left to (1,1) top right.
	/// </summary>
	internal Vector2 pivotOffset
	{
		get
		{
			switch (mPivot)
			{
				case Pivot.TopLeft: return new Vector2(0f, 1f);
				case Pivot.Top: return new Vector2(0.5f, 1f);
				case Pivot.TopRight: return new Vector2(1f, 1f);
				case Pivot.Left: return new Vector2(0f, 0.5f);
				case Pivot.Right: return new Vector2(1f, 0.5f);
				case Pivot.BottomLeft: return new Vector2(0f, 0f);
				case Pivot.Bottom: return new Vector2(0.5f, 0f);
				case Pivot.BottomRight: return new Vector2(1f, 0f);
				default: return new Vector2(0.5f, 0.5f);
			}
		}
	}

	/// <summary>
	/// The corners in the widget's own space: bottom left, top left, top right, bottom right.
	/// </summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[]
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f),
				new Vector3(x1, y0, 0f),
			};
		}
	}

	/// <summary>
	/// The corners in world space, in the order of localCorners.
	/// </summary>
	internal Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; i++)
			{
				corners[i] = t.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>
	/// The panel the widget belongs to: the nearest one up the tree.
	/// </summary>
	internal UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = UIPanel.Find(transform);
			}
			return mPanel;
		}
	}

	/// <summary>
	/// True once something changed since the last draw-call refresh.
	/// </summary>
	internal bool hasChanged
	{
		get { return mChanged; }
		set { mChanged = value; }
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	/// <summary>
	/// Marks the widget (and with includeChildren the widgets below it) to be looked at again.
	/// </summary>
	public void Invalidate(bool includeChildren)
	{
		mChanged = true;
		if (includeChildren)
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				w.mChanged = true;
			}
		}
	}

	/// <summary>
	/// The object moved in the tree: the widget looks for its panel again.
	/// </summary>
	public virtual void ParentHasChanged()
	{
		mPanel = null;
		mChanged = true;
	}

	/// <summary>
	/// Rounds the position to whole units; the widget kinds with a natural size take it too.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
	}

	/// <summary>
	/// Gives a box collider on the widget's object the widget's rectangle.
	/// </summary>
	internal void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			Vector2 po = pivotOffset;
			box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
			box.size = new Vector3(mWidth, mHeight, box.size.z);
		}
	}
}
