/*
 * Tweens this object's local rotation toward angles read from the host view model. A change to any
 * of the three bound property names runs OnBind again. OnBind starts from the current local Euler
 * angles and overwrites each axis whose binding returns a boxed float. It then starts an
 * ease-in-out TweenRotation lasting `duration` seconds, so axes with no binding or a non-float
 * value keep their present angle.
 */
using UnityEngine;

using System;

[RequireComponent(typeof(TweenRotation))]
public class UIRotationBinder : UIBinderBase
{
	/// <summary>
	/// Filled on first bind from this object's own transform and reused after that.
	/// </summary>
	private Transform _target;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindXRotation;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindYRotation;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindZRotation;

	/// <summary>
	/// Tween length in seconds; each bind starts a new tween from wherever the rotation is now.
	/// </summary>
	public float duration = 0.25f;

	protected override void HandlePropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == bindXRotation
			    || e.PropertyName == bindYRotation
			    || e.PropertyName == bindZRotation)
			{
				this.OnBind();
			}
		}
	}

	protected override void OnBind()
	{
		if (_target == null)
		{
			_target = gameObject.transform;
		}

		if (_target == null)
		{
			return;
		}

		Vector3 currentRotation = new Vector3(_target.localEulerAngles.x, _target.localEulerAngles.y, _target.localEulerAngles.z);

		System.Object bindingDataX = null;

		if (!string.IsNullOrEmpty(bindXRotation))
		{
			bindingDataX = Invoke(this.hostViewModel, bindXRotation);
		}
		// The `is float` test accepts only a boxed float, so a boxed double or int such as 90 is
		// ignored and the axis stays unchanged.
		if (bindingDataX != null && bindingDataX is float)
		{
			currentRotation.x = (float) bindingDataX;
		}

		System.Object bindingDataY = null;

		if (!string.IsNullOrEmpty(bindYRotation))
		{
			bindingDataY = Invoke(this.hostViewModel, bindYRotation);
		}
		if (bindingDataY != null && bindingDataY is float)
		{
			currentRotation.y = (float) bindingDataY;
		}

		System.Object bindingDataZ = null;

		if (!string.IsNullOrEmpty(bindZRotation))
		{
			bindingDataZ = Invoke(this.hostViewModel, bindZRotation);
		}
		if (bindingDataZ != null && bindingDataZ is float)
		{
			currentRotation.z = (float) bindingDataZ;
		}

		TweenRotation tween = TweenRotation.Begin(_target.gameObject, duration, Quaternion.Euler(currentRotation));
		tween.method = UITweener.Method.EaseInOut;
	}
}
