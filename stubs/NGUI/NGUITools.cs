// Stands in for the NGUI interface kit's NGUITools: helpers that work on the object tree.
using UnityEngine;

/// <summary>
/// Adding, finding, switching and destroying objects and widgets in the tree.
/// </summary>
public static class NGUITools
{
	/// <summary>
	/// Volume of the interface's sounds, 0 to 1.
	/// </summary>
	public static float soundVolume = 1f;

	/// <summary>
	/// A new empty child of parent, on its layer, at its origin.
	/// </summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>
	/// A copy of prefab made a child of parent: on its layer, at its origin, unrotated and unscaled.
	/// </summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	private static void Attach(GameObject parent, GameObject go)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
	}

	/// <summary>
	/// A new child of go holding a widget of type T at depth (int.MaxValue: above every widget
	/// under go's panel).
	/// </summary>
	public static T AddWidget<T>(GameObject go, int depth = int.MaxValue) where T : UIWidget
	{
		if (depth == int.MaxValue)
		{
			depth = CalculateNextDepth(go);
		}
		GameObject child = AddChild(go);
		child.name = typeof(T).Name;
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	/// <summary>
	/// A new sprite child of go showing spriteName of atlas at depth (int.MaxValue: on top).
	/// </summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth = int.MaxValue)
	{
		UISprite sprite = AddWidget<UISprite>(go, depth);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>
	/// One more than the highest depth of the widgets under go's panel (under go without one).
	/// </summary>
	internal static int CalculateNextDepth(GameObject go)
	{
		UIPanel panel = UIPanel.Find(go.transform);
		Transform root = panel != null ? panel.transform : go.transform;
		int depth = -1;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>(true))
		{
			depth = Mathf.Max(depth, w.depth);
		}
		return depth + 1;
	}

	/// <summary>
	/// Destroys the object; an object leaves its parent at once.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.transform.parent = null;
			}
			Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Destroys every child of t.
	/// </summary>
	public static void DestroyChildren(Transform t)
	{
		if (t == null)
		{
			return;
		}
		while (t.childCount > 0)
		{
			Destroy(t.GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// The camera for the layer, or null: the interface camera for it, else a camera on an
	/// object of that layer.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		UICamera uiCam = UICamera.FindCameraForLayer(layer);
		if (uiCam != null && uiCam.cachedCamera != null)
		{
			return uiCam.cachedCamera;
		}
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if (cam.gameObject.layer == layer)
			{
				return cam;
			}
		}
		return null;
	}

	/// <summary>
	/// The nearest component of type T at or above go, or null.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		while (trans != null)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
			trans = trans.parent;
		}
		return null;
	}

	/// <summary>
	/// The behaviour is enabled and its object active in the tree.
	/// </summary>
	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// The object was moved in the tree: the widgets at and below it look for their panel again.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
		{
			w.ParentHasChanged();
		}
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	/// <summary>
	/// Switches every child of go on or off (go itself stays as it is).
	/// </summary>
	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			t.GetChild(i).gameObject.SetActive(state);
		}
	}

	/// <summary>
	/// Puts go and everything below it on the layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// Gives go's box collider the size of go's widget (of the widgets below it without one).
	/// </summary>
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
		{
			return;
		}
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
		{
			w.ResizeCollider();
			return;
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, box.size.z);
	}
}
