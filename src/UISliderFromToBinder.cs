/*
 * Slider binder that tweens from one bound value to another. When lerp is set, each bind reads
 * both properties, snaps the slider to the "from" value and tweens it to the target. Without lerp,
 * the target is simply assigned. Change handling is inherited, so only bindProperty, valueProperty
 * and totalProperty trigger a rebind, not slideFromBindProperty. The value/total path is not used
 * here.
 */
using UnityEngine;
using System;

/// <summary>
/// alt SliderBinder. Handles from->to binding
/// </summary>
public class UISliderFromToBinder : UISliderBinder
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string slideFromBindProperty;
	
	protected override void OnBind()
	{
		if (_target == null)
		{
			_target = GetComponent<UISlider>();
		}

		// Both properties are invoked without an emptiness check, unlike the base OnBind.
		System.Object bindingData = Invoke(this.hostViewModel, bindProperty);
        float targetValue = System.Convert.ToSingle(bindingData);

		System.Object slideFromBindingData = Invoke(this.hostViewModel, slideFromBindProperty);
        float slideFromValue = System.Convert.ToSingle(slideFromBindingData);

		if (scaleValues)
		{
			targetValue = scaleTargetValue(targetValue);
		    slideFromValue = scaleTargetValue(slideFromValue);
		}

		// A null target binding converts to 0 above, but this check skips the update entirely.
		if (bindingData != null && _target != null && _targetValue != targetValue)
        {
        	_targetValue = targetValue;

		    if (lerp)
		    {
		        if (_tweenSequence == null)
		        {
		            _tweenSequence = ZTween.CreateSequence(true);
		        }
		        else
		        {
		            _tweenSequence.Reset();
		        }

				// Set before the tween starts because the tween's start getter reads the slider,
				// which makes slideFromValue the starting point.
				_target.value = slideFromValue;

				_tweenSequence.Custom(gameObject,
				                      _targetValue,
				                      duration,
				                      (go, to) => { return _target.value; },
				                      (go, from, to, ease, ratio) =>
				                      {
										if (_target != null)
										{
											var origin = (float) from;
											var target = (float) to;
											_target.value = ease(origin, target, ratio);
										}
									},
				                      ZTween.Ease.Linear,
				                      0f,
				                      param =>
									{
										if (UISliderBinder.OnSlideTweenComplete != null)
										{
											UISliderBinder.OnSlideTweenComplete(bindProperty, _targetValue);
										}
									});
		    }
		    else
		    {
		        _target.value = targetValue;
		    }
        }
    }
}
