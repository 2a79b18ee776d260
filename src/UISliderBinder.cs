/*
 * Drives a UISlider's value from the host view model. The target comes from one bound property
 * converted to float, or else from a value property divided by a total property. When scaleValues
 * is set it is remapped piecewise by scaleTargetValue. It is then either assigned at once or
 * tweened through ZTween, and the tween raises the shared OnSlideTweenComplete callback when it
 * finishes. _targetValue remembers the last target applied, so a bind that yields the same value
 * does nothing.
 */
using UnityEngine;

using System;
using System.Linq;

[RequireComponent(typeof(UISlider))]
public class UISliderBinder : UIBinderBase
{
	/// <summary>
	/// Static, so one callback serves every slider binder, including the from-to subclass; it
	/// receives bindProperty and the final target.
	/// </summary>
	public static Action<string, float> OnSlideTweenComplete;
	protected UISlider _target;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string valueProperty;
	public int valueIndex;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string totalProperty;
	public int totalIndex;

	public bool lerp = false;
	protected ZTween.Sequence _tweenSequence;

	public bool scaleValues = false;
	public float[] preScaleValues;
	public float[] scaleToValues;
	public float duration = 1f;

	/// <summary>
	/// Starts at -1 so that a first bind yielding 0 still counts as a change and is applied.
	/// </summary>
	protected float _targetValue = -1f;

	protected override void HandlePropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == bindProperty
			    || e.PropertyName == valueProperty
			    || e.PropertyName == totalProperty)
			{
				this.OnBind();
			}
		}
	}

	/// <summary>
	/// Piecewise-linear remap: preScaleValues are ascending breakpoints and scaleToValues the
	/// outputs at those breakpoints. The first breakpoint at or above the value picks the segment.
	/// Example with pre {10, 20} and to {0.5, 1}: 5 gives 5/10*0.5 = 0.25, and 15 gives (5/10)*0.5
	/// + 0.5 = 0.75. A value above the last breakpoint comes back unchanged.
	/// </summary>
	protected float scaleTargetValue(float prevValue)
	{
		if (preScaleValues == null || scaleToValues == null)
		{
            return prevValue;
		}

		int preScaleCount = preScaleValues.Length;

		for (int i = 0; i < preScaleCount; ++ i)
		{

			// -1 indicates unrestricted by this array.
			if (preScaleValues[i] < 0 || scaleToValues[i] < 0)
			{
                return prevValue;
			}

			if (prevValue <= preScaleValues[i])
			{

			    float currentMax = preScaleValues[i];
			    float targetValue = prevValue;
			    float scaleToValue = scaleToValues[i];

			    // After the first segment, the value, the segment width and the output span are
			    // all measured from the previous breakpoint.
			    if (i > 0 )
			    {
				    currentMax -= preScaleValues[i-1];
				    targetValue -= preScaleValues[i-1];
				    scaleToValue -= scaleToValues[i-1];
			    }

			    float ratio = (targetValue / currentMax);  
				float scaledValue = ratio * scaleToValue;

				if (i != 0)
				{
					scaledValue += scaleToValues[i-1];
				}

                return scaledValue;

			}
		}

        return prevValue;
	}

	protected override void OnBind()
	{
		if (_target == null)
		{
			_target = GetComponent<UISlider>();
		}

		float targetValue = 0f;

		if (!string.IsNullOrEmpty(bindProperty))
		{
			System.Object bindingData = Invoke(this.hostViewModel, bindProperty);
			// Convert.ToSingle turns a null result into 0, so an empty binding moves the slider to
			// zero.
			targetValue = System.Convert.ToSingle(bindingData);
		}
		else if (!string.IsNullOrEmpty(valueProperty) && !string.IsNullOrEmpty(totalProperty))
		{
			double val = this.GetPropertyValue<double>(valueProperty, valueIndex);
			double total = this.GetPropertyValue<double>(totalProperty, totalIndex);
			// For example, val 3 and total 4 give 0.75.
			targetValue = (float)(val / total);
		}

		if (scaleValues)
		{
			targetValue = scaleTargetValue(targetValue);
		}

		if (_target != null && _targetValue != targetValue)
		{
		    _targetValue = targetValue;

		    if (lerp)
		    {
		        // The sequence is created once and reset on later binds, so a new target replaces
		        // a tween that is still running.
		        if (_tweenSequence == null)
		        {
		            _tweenSequence = ZTween.CreateSequence(true);
		        }
		        else
		        {
		            _tweenSequence.Reset();
		        }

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
		                if (OnSlideTweenComplete != null)
		                {
		                    OnSlideTweenComplete(bindProperty, _targetValue);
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
