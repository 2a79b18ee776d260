/*
 * Shows a localized tooltip for this object, either on bind or while the pointer is held down, and
 * chooses among placement prefabs by where the object sits in the camera viewport. ShowTooltip
 * picks the prefab and offset, CreateTooltip spawns the tooltip under a lazily created anchor
 * child, and the offset is then applied to that anchor. The live tooltip is kept in _tooltip only
 * on the press-and-release path, and UpdateText pushes fresh localized text into it when a bound
 * localization property changes. An optional enabledProperty can suppress the tooltip, and
 * tooltipBindProperty can feed a model to a view model on the spawned tooltip.
 */
using UnityEngine;
using System.ComponentModel;

[RequireComponent(typeof(BoxCollider))]
public class UITooltipBinder : UILocBinder
{
	public GameObject tooltipPrefab = null;
	public float arrowOffset = 0;
	public bool dissmissOnMouseup = false;
	
	public bool showOnBind;
	
	public bool usePlacementVariants = true;
	public GameObject upperRightPrefab;
	public GameObject upperCenterPrefab;
	public GameObject upperLeftPrefab;
	public GameObject middleRightPrefab;
	public GameObject middleLeftPrefab;
	public GameObject lowerRightPrefab;
	public GameObject lowerCenterPrefab;
	public GameObject lowerLeftPrefab;
	
	public SVTooltip.ANCHOR_DIRECTION anchorDirection;
	public GameObject tooltipAnchor = null;
	protected SVTooltip _tooltip = null;
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string localizedTextProperty;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string enabledProperty;
	public bool invertEnabled = false;
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string tooltipBindProperty;
	
	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			// A match on the package property, the key property or any replacement property
			// refreshes the text once.
			if(usePackageProperty && locPackageProperty == e.PropertyName)
			{
				UpdateText();
			}
			else if(useKeyProperty && locKeyProperty == e.PropertyName)
			{
				UpdateText();
			}
			else
			{
				foreach(LocReplacement locReplacement in bindProperties)
				{
					if(locReplacement.propertyName == e.PropertyName)
					{
						UpdateText();
						break;
					}
				}
			}
		}
	}
	
	protected override void Start()
	{
		base.Start();
	}

	public override void OnMouseDown ()
	{
		if(gameObject.activeInHierarchy && dissmissOnMouseup)
		{
			// if this tooltip is contained within a viewmodeltooltip, make sure the view model it's contained inside has initialized so the logic that determines if we
			// should actually spawn a tooltip is properly executed, otherwise there is a race condition.
			if(hostViewModel == null || hostViewModel.IsInitialized)
			{
				if (!string.IsNullOrEmpty (enabledProperty)) 
				{
					// A bool equal to invertEnabled blocks the tooltip: with invertEnabled false,
					// a false value blocks it and true shows it. A missing, null or non-bool value
					// never blocks.
					object enabledValue = GetPropertyValue<object> (enabledProperty, -1);
					if (enabledValue != null && enabledValue is bool) 
					{
						bool value = (bool)enabledValue;
						if (value == invertEnabled) 
						{
							return;
						}
					}
				}
				
				_tooltip = ShowTooltip ();
			}
		}
	}

	public override void OnMouseUp ()
	{
		if(gameObject.activeInHierarchy && dissmissOnMouseup && _tooltip != null)
		{
			// if this tooltip is contained within a viewmodeltooltip, make sure the view model it's contained inside has initialized so the logic that determines if we
			// should actually spawn a tooltip is properly executed, otherwise there is a race condition.
			if(hostViewModel == null || hostViewModel.IsInitialized)
			{
				// _tooltip is only set by OnMouseDown, so only that tooltip is removed on release.
				_tooltip.Destroy ();
				_tooltip = null;
			}
		}
	}
	
	protected override void OnBind ()
	{
		// Uses the same enabled rule as OnMouseDown, so a suppressed binding neither shows a
		// tooltip nor updates the text.
		if (!string.IsNullOrEmpty (enabledProperty)) 
		{
			object enabledValue = GetPropertyValue<object> (enabledProperty, -1);
			if (enabledValue != null && enabledValue is bool) 
			{
				bool value = (bool)enabledValue;
				if (value == invertEnabled) 
				{
					return;
				}
			}
		}
		
		if(showOnBind)
		{
			ShowTooltip();
		}
		else
		{
			UpdateText();
		}
	}
	
	protected virtual void UpdateText()
	{
		if(_tooltip != null)
		{
			_tooltip.Description = GetLocalizedText();
		}
	}
	
	private SVTooltip ShowTooltip()
	{
		SVTooltip tooltip = null;

		GameObject prefabToSpawn = tooltipPrefab;
		Vector3 offset = Vector3.zero;

		// Only adjust based on position if we're told to.
		if (usePlacementVariants && UICamera.currentCamera != null)
		{
			Vector3 viewportPos = UICamera.currentCamera.WorldToViewportPoint(this.transform.position);
			
			// If Prefab is null, just apply the default one.
			prefabToSpawn = GetPositionedPrefab(viewportPos, out offset) ?? tooltipPrefab;
		}
		else
		{
			// Without placement variants, the arrow offset is added to y.
			offset.y += arrowOffset;
		}

		

		if(prefabToSpawn != null)
		{
			tooltip = CreateTooltip (prefabToSpawn);
			if(tooltip != null)
			{
				tooltip.anchorDirection = anchorDirection;
			}

			// Don't move the anchor if we didn't adjust because it goes screwy. 
			if(tooltip != null && offset != Vector3.zero)
			{
				// The anchor is moved only after CreateTooltip, because that call creates it
				// through GetOrCreateAnchor if it does not exist yet. A zero offset leaves any
				// offset from an earlier show in place.
				tooltipAnchor.transform.localPosition = offset;
			}
		}

		if(tooltip != null && !string.IsNullOrEmpty(tooltipBindProperty))
		{
			// The value is read from the host view model and passed to a ViewModelBase on the
			// tooltip, with the host as parent. A null value leaves the tooltip's view model
			// uninitialized.
			object value = Invoke(hostViewModel, tooltipBindProperty);
			if(value != null)
			{
				ViewModelBase view = tooltip.GetComponent<ViewModelBase>();
				if(view != null)
				{
					view.Initialize(hostViewModel, new object[] { value });
				}
			}
		}
		
		return tooltip;
	}

	protected GameObject GetOrCreateAnchor()
	{
		if(tooltipAnchor == null)
		{
			// Created once and reused for every later tooltip; it sits at this object's origin
			// until ShowTooltip moves it.
			tooltipAnchor = new GameObject("Tooltip Anchor");
			tooltipAnchor.transform.parent = this.transform;
			tooltipAnchor.transform.localPosition = Vector3.zero;
		}
		return tooltipAnchor;
	}

	protected virtual SVTooltip CreateTooltip(GameObject prefab)
	{
		return SVTooltip.AddTooltip(GetOrCreateAnchor(), prefab, GetLocalizedText());
	}
	
	protected override string GetLocalizedText ()
	{
		// A set localizedTextProperty replaces the base localization lookup entirely.
		if(!string.IsNullOrEmpty(localizedTextProperty))
		{
			return GetPropertyValue<string>(localizedTextProperty);
		}
		
		return base.GetLocalizedText ();
	}
	
	private GameObject GetPositionedPrefab(Vector3 viewportPos, out Vector3 offset)
	{
		GameObject offsetPrefab = null;
		offset = Vector3.zero;
		
		// Viewport coordinates run from 0 to 1 starting at the bottom-left. Below y 0.66 the upper
		// variants are tried with a positive y offset, and above it the lower variants with a
		// negative one. Columns split at x 0.33 and 0.66, so for example (0.2, 0.5) picks
		// upperRightPrefab with offset (0, arrowOffset).
		if (viewportPos.y < 0.66f)
		{
			if (viewportPos.x < 0.33f && upperRightPrefab != null)
			{
				offsetPrefab = upperRightPrefab;
			}
			else if (viewportPos.x >= 0.33f && viewportPos.x < 0.66f && upperCenterPrefab != null)
			{
				offsetPrefab = upperCenterPrefab;
			}
			else if (viewportPos.x >= 0.66f && upperLeftPrefab != null)
			{
				offsetPrefab = upperLeftPrefab;
			}
			
			// Only the prefab for the object's own column is tried. If it is unset, as with (0.2,
			// 0.5) and no upperRightPrefab, the middle variants are used even when another upper
			// prefab exists.
			if (offsetPrefab != null)
			{
				offset.y += arrowOffset;
			}
			else
			{
				GetMiddlePrefabAndOffset(viewportPos, out offsetPrefab, out offset);
			}
		}
		else
		{
			if (viewportPos.x < 0.33f && lowerRightPrefab != null)
			{
				offsetPrefab = lowerRightPrefab;
			}
			else if (viewportPos.x >= 0.33f && viewportPos.x < 0.66f && lowerCenterPrefab != null)
			{
				offsetPrefab = lowerCenterPrefab;
			}
			else if (viewportPos.x >= 0.66f && lowerLeftPrefab != null)
			{
				offsetPrefab = lowerLeftPrefab;
			}
			
			if (offsetPrefab != null)
			{
				offset.y -= arrowOffset;
			}
			else
			{
				GetMiddlePrefabAndOffset(viewportPos, out offsetPrefab, out offset);
			}
		}
		
		
		return offsetPrefab;
	}
	private void GetMiddlePrefabAndOffset(Vector3 viewportPos, out GameObject prefab, out Vector3 offset)
	{
		offset = Vector3.zero;
		prefab = null;
		// Splits at x 0.5: the left half uses middleRightPrefab shifted +arrowOffset on x, and the
		// right half uses middleLeftPrefab shifted -arrowOffset. If the chosen prefab is unset,
		// the outputs stay null and zero.
		if (viewportPos.x < 0.5f && middleRightPrefab != null)
		{
			prefab = middleRightPrefab;
			offset.x += arrowOffset;
		}
		else if (viewportPos.x >= 0.5f && middleLeftPrefab != null)
		{
			prefab = middleLeftPrefab;
			offset.x -= arrowOffset;
		}	
	}
}
