/*
 * Initializes a ViewModelBase on the same object with values read from a list of host view model
 * properties, each at its index. Every bind rebuilds the whole value array. When selfInitialize is
 * set, spawnEvent bits can also reinitialize the view model with no parent and no models.
 */
using UnityEngine;
using System;
using System.ComponentModel;

[Serializable]
public class PropertiesIndexPair
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string property;
	public int index;
}

public class ViewModelBinder : UIBinderBase
{
	public PropertiesIndexPair[] bindProperties;

	[BindEventMask]
	public int spawnEvent;
	public bool selfInitialize = false;

	protected ViewModelBase _viewModel = null;

	protected override void Awake ()
	{
		base.Awake ();

		// Cached in Awake, so a ViewModelBase added later is not used.
		_viewModel = GetComponent<ViewModelBase> ();
	}

	protected override void Start ()
	{
		base.Start ();

		// Bit 1 spawns in Start, bit 2 in OnEnable, and bit 8 on a click or tap.
		if ((spawnEvent & 1) != 0 && gameObject.activeInHierarchy) 
		{
			OnSpawn ();
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		if ((spawnEvent & 2) != 0 && gameObject.activeInHierarchy) 
		{
			OnSpawn ();
		}
	}

	public override void OnClick ()
	{
		base.OnClick ();

		if ((spawnEvent & 8) != 0 && gameObject.activeInHierarchy) 
		{
			OnSpawn ();
		}
	}

	public override bool OnTouch (SVGestureEvent gesture)
	{
		base.OnTouch (gesture);

		if (gesture is SVTapEvent && (spawnEvent & 8) != 0 && gameObject.activeInHierarchy) 
		{
			OnSpawn ();

			// Only a tap that spawns can swallow the touch; any other gesture returns false.
			return shouldSwallowTouches;
		}

		return false;
	}

	protected virtual void OnSpawn ()
	{
		if (selfInitialize && _viewModel != null) 
		{			
			_viewModel.Initialize (null, null);
		}
	}

	protected override void OnBind ()
	{
		object[] properties = new object[bindProperties.Length];
		for (int i = 0; i < bindProperties.Length; ++i) 
		{
			// Values keep the order of bindProperties, which becomes the model order passed to
			// Initialize.
			properties[i] = GetPropertyValue<object>(bindProperties[i].property, bindProperties[i].index);
		}
		if (_viewModel != null) 
		{
			_viewModel.Initialize(hostViewModel, properties);
		}
	}

	protected override void HandlePropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		foreach(PropertiesIndexPair pair in bindProperties)
		{
			// A matching pair triggers one full rebind; the break stops duplicates from repeating
			// it.
			if(pair.property == e.PropertyName)
			{
				OnBind();
				break;
			}
		}
	}
}
