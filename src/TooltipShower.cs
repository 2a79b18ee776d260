/*
 * Shows a localized tooltip while the object is held down. Start resolves the text from Package
 * and Key, a mouse-down adds an SVTooltip at a lazily created anchor, and a mouse-up destroys it.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class TooltipShower : MonoBehaviour
{
	public string Key;

	public string Package = "Dialogs";

	public GameObject TooltipPrefab;

	public float YOffset = 80f;

	private string _localizedText = string.Empty;

	private SVTooltip _tooltip;

	private GameObject _anchor;

	private void Start()
	{
		UpdateLocale(Package, Key);
	}

	public void UpdateLocale(string package, string key)
	{
		Package = package;
		Key = key;
		// The text is resolved only here, so changing Key or Package directly has no effect until
		// UpdateLocale runs again.
		_localizedText = ZLoc.T(Package, Key, null);
	}

	public void OnMouseDown()
	{
		if (base.gameObject.activeInHierarchy)
		{
			ShowTooltip();
		}
	}

	public void OnMouseUp()
	{
		if (base.gameObject.activeInHierarchy && !(_tooltip == null))
		{
			_tooltip.Destroy();
			_tooltip = null;
		}
	}

	private void ShowTooltip()
	{
		if (null == _anchor)
		{
			_anchor = new GameObject("Tooltip Anchor");
			_anchor.transform.parent = base.gameObject.transform;
			// The anchor is parented to this object and placed YOffset above this object's
			// world position.
			_anchor.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + YOffset, base.transform.position.z);
		}
		_tooltip = SVTooltip.AddTooltip(_anchor, TooltipPrefab, _localizedText);
	}
}
