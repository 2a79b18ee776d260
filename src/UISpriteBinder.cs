/*
 * Applies view model values to a UISprite. A string selects the sprite through UIHelper.SetIcon,
 * optionally rescaled to the sprite's first-seen size. A float sets the fill amount and a Color
 * sets the tint. A separate property returns a Vector2 used for the dimensions. A change to any of
 * the three bound names rebinds all of them.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(UISprite))]
public class UISpriteBinder : UIBinderBase
{
	private UISprite _target;
	/// <summary>
	/// Captured on the first bind, before this binder alters anything, so scaleToFit always
	/// rescales to that first size.
	/// </summary>
	private Vector2 _originalSize;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindColorTint;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string sizeProperty;
	/// <summary>
	/// Used only when a bound value is a sequence of reference-typed objects; it picks that
	/// element.
	/// </summary>
	public int bindIndex;

	public bool makePixelPerfect;
	public bool scaleToFit;
	bool needsColliderResize = false;

	protected override void HandlePropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == bindProperty)
			{
				this.OnBind();
			}
			else if (e.PropertyName == bindColorTint)
			{
				this.OnBind();
			}
			else if (e.PropertyName == sizeProperty)
			{
				this.OnBind();
			}
		}
	}

	protected override void OnBind()
	{
		if (_target == null)
		{
			_target = GetComponent<UISprite>();
			_originalSize = new Vector2(_target.width, _target.height);
		}
		
		if (_target == null)
		{
			return;
		}

		System.Object bindingData = null;

		if (!string.IsNullOrEmpty(bindProperty))
		{
			bindingData = Invoke(this.hostViewModel, bindProperty);
		}

		System.Object bindingDataColor = null;

		if (!string.IsNullOrEmpty(bindColorTint))
		{
			bindingDataColor = Invoke(this.hostViewModel, bindColorTint);
		}

		// A string is not matched here because it is IEnumerable<char>, and a Color[] is not
		// matched because variance does not cover value types. An index past the end yields null,
		// which leaves the sprite unchanged.
		if (bindingData is IEnumerable<System.Object> && bindIndex >= 0)
		{
			bindingData = (bindingData as IEnumerable<System.Object>).ElementAtOrDefault(bindIndex);
		}

		if (bindingDataColor is IEnumerable<System.Object> && bindIndex >= 0)
		{
			bindingDataColor = (bindingDataColor as IEnumerable<System.Object>).ElementAtOrDefault(bindIndex);
		}

		if (bindingData != null && bindingData is string)
		{
			UIHelper.SetIcon(bindingData.ToString(), _target, makePixelPerfect);

			if (scaleToFit)
			{
				// ScaleToSize receives the height first and the width second.
				UIHelper.ScaleToSize(_target, (int)_originalSize.y, (int)_originalSize.x);
			}
		}
		else if (bindingData != null && bindingData is float)
		{
			_target.fillAmount = (float) bindingData;
		}

		if (bindingDataColor != null && bindingDataColor is Color)
		{
			_target.color = (Color) bindingDataColor;
		}

		if (!string.IsNullOrEmpty(sizeProperty))
		{
			object rawData = Invoke(this.hostViewModel, sizeProperty);
			// The size property must return a boxed Vector2; the direct unboxing cast throws on
			// null or any other type.
			Vector2 size = (Vector2) rawData;

			_target.SetDimensions((int) size.x, (int) size.y);

			if (_target.autoResizeBoxCollider && !NGUITools.GetActive(this))
			{
				NGUITools.UpdateWidgetCollider(gameObject);
			}
		}
	}
}
