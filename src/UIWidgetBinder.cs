/*
 * Sets the width or height of a UIWidget on this object from an int host view model property,
 * after scaling and offsetting it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;
using System.Linq;

public class UIWidgetBinder : UIBinderBase
{
	public enum TARGET_FIELD
	{
		WIDTH = 0,
		HEIGHT
	}

	private UIWidget _target = null;
	private Vector2 _originalSize;
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty = null;
	public int bindIndex;
	public float bindMultiplier;
	public int bindOffset = 0;
	
	public TARGET_FIELD targetField = TARGET_FIELD.WIDTH;

	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == bindProperty)
		{
			OnBind();
		}
	}

	protected override void OnBind()
	{		
		if (_target == null)
		{
			_target = GetComponent<UIWidget>();
			if (_target != null)
			{
				_originalSize = new Vector2(_target.width, _target.height);
			}
		}
		if (_target == null)
		{
			return;
		}

		object bindPropertyValue = Invoke(hostViewModel, bindProperty);

		// For a sequence, a non-negative bindIndex yields that element, or null past the end, and
		// a negative bindIndex yields the element count. Arrays of value types such as int[] are
		// not IEnumerable<object>, so they skip both branches.
		if(bindPropertyValue is IEnumerable<object> && bindIndex >= 0)
		{
			bindPropertyValue = (bindPropertyValue as IEnumerable<object>).ElementAtOrDefault(bindIndex);
	    }
		else if(bindPropertyValue is IEnumerable<object>)
		{
			bindPropertyValue = (bindPropertyValue as IEnumerable<object>).Count();
		}

		// Only a boxed int is applied; any other type leaves the size unchanged.
		if(bindPropertyValue != null && bindPropertyValue is int)
		{
			int value = (int)bindPropertyValue;
			// The product is truncated: a count of 3 with multiplier 2.5 gives 7, and an offset of
			// 10 then gives 17.
			value = (int) (value * bindMultiplier);
			value += bindOffset;
			
			switch (targetField)
			{
			case (TARGET_FIELD.WIDTH):
				_target.width = value;
				break;
			case (TARGET_FIELD.HEIGHT):
				_target.height = value;
				break;
			}
		}
	}
}
