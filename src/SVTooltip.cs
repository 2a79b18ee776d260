using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tooltip shown over an interface element: a prefab made under the interface root, placed at
/// its target plus an offset, showing a description. It can dismiss itself after an interval. The
/// last one made is the active tooltip; DismissAllTooltips closes every open one.
/// </summary>
public class SVTooltip : MonoBehaviour
{
	/// <summary>
	/// The side of its target the tooltip opens on.
	/// </summary>
	public enum ANCHOR_DIRECTION
	{
		UP,
		DOWN,
		LEFT,
		RIGHT
	}

	/// <summary>
	/// The tooltip opened last, or null.
	/// </summary>
	public static SVTooltip _currentActiveTooltip;

	static readonly List<SVTooltip> _openTooltips = new List<SVTooltip>();

	public Vector3 offset = Vector3.zero;
	public ANCHOR_DIRECTION anchorDirection = ANCHOR_DIRECTION.UP;
	public bool autoDismiss = true;
	public float autoDismissInterval = 3f;
	public UILabel descriptionLabel;

	protected UIWidget[] _widgets;
	protected float _timeElapsed;
	protected bool _hideCalled;

	/// <summary>
	/// The element the tooltip is shown over.
	/// </summary>
	public GameObject Target { get; set; }

	/// <summary>
	/// The text the tooltip shows.
	/// </summary>
	public string Description
	{
		get { return descriptionLabel != null ? descriptionLabel.text : null; }
		set
		{
			if (descriptionLabel == null)
			{
				descriptionLabel = GetComponentInChildren<UILabel>();
			}
			if (descriptionLabel != null)
			{
				descriptionLabel.text = value;
			}
		}
	}

	/// <summary>
	/// Opens a tooltip made from the prefab over the target, with the given text.
	/// </summary>
	public static SVTooltip AddTooltip(GameObject target, GameObject prefab, string text)
	{
		if (target == null || prefab == null || SVUIManager.Instance == null)
		{
			return null;
		}
		SVTooltip tooltip = SVUIManager.Instance.CreateUIElement<SVTooltip>(prefab);
		if (tooltip == null)
		{
			return null;
		}
		tooltip.Target = target;
		tooltip.Description = text;
		tooltip.Show();
		_currentActiveTooltip = tooltip;
		return tooltip;
	}

	public static SVTooltip AddTooltip(GameObject target, SVTooltip prefab, string text)
	{
		return AddTooltip(target, prefab != null ? prefab.gameObject : null, text);
	}

	/// <summary>
	/// Closes every open tooltip.
	/// </summary>
	public static void DismissAllTooltips()
	{
		foreach (SVTooltip tooltip in new List<SVTooltip>(_openTooltips))
		{
			if (tooltip != null)
			{
				tooltip.Destroy();
			}
		}
		_openTooltips.Clear();
		_currentActiveTooltip = null;
	}

	protected virtual void Awake()
	{
		_widgets = GetComponentsInChildren<UIWidget>();
	}

	void OnEnable()
	{
		_openTooltips.Add(this);
	}

	void OnDisable()
	{
		_openTooltips.Remove(this);
	}

	public virtual void Show()
	{
		_timeElapsed = 0f;
		_hideCalled = false;
		gameObject.SetActive(true);
		Place();
	}

	public virtual void Hide()
	{
		_hideCalled = true;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Closes the tooltip for good.
	/// </summary>
	public void Destroy()
	{
		if (_currentActiveTooltip == this)
		{
			_currentActiveTooltip = null;
		}
		_openTooltips.Remove(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// Raises the depth of the tooltip's panels by the given amount, to draw it over dialogs.
	/// </summary>
	public void AdjustDialogPanelDepths(int depthChange)
	{
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
		{
			panel.depth += depthChange;
		}
	}

	/// <summary>
	/// Lays the tooltip out again after its text changed.
	/// </summary>
	protected void refreshSize()
	{
		if (_widgets == null)
		{
			_widgets = GetComponentsInChildren<UIWidget>();
		}
		foreach (UIWidget widget in _widgets)
		{
			if (widget != null)
			{
				widget.MarkAsChanged();
			}
		}
		Place();
	}

	void Place()
	{
		if (Target != null)
		{
			transform.position = Target.transform.position + offset;
		}
	}

	protected virtual void Update()
	{
		Place();
		if (autoDismiss && !_hideCalled)
		{
			_timeElapsed += Time.deltaTime;
			if (_timeElapsed > autoDismissInterval)
			{
				Hide();
			}
		}
	}
}
