/*
 * Drives single axes of this object's local position, rotation or scale from numeric host view
 * model properties, each scaled by its multiplier. OnBind applies every bind, while a property
 * change reapplies only the binds that name that property.
 */
using System;
using UnityEngine;
using System.ComponentModel;

[System.Serializable]
public class TransformComponentBind
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;
	public int bindIndex;
	public TransformComponent type;
	public VectorComponent component;
	/// <summary>
	/// The bound value is multiplied by this, so a multiplier of 0 always writes 0.
	/// </summary>
	public float multiplier;
}

public class UITransformBinder : UIBinderBase
{
	public TransformComponentBind[] binds;

	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		foreach(TransformComponentBind bind in binds)
		{
			// There is no break, so several binds on the same property all update.
			if(bind.bindProperty == e.PropertyName)
			{
				BindComponent(bind);
			}
		}
	}

	protected override void OnBind ()
	{
		foreach(TransformComponentBind bind in binds)
		{
			BindComponent(bind);
		}
	}

	protected void BindComponent(TransformComponentBind bind)
	{
		float val = 0;

		object bindVal = Invoke(hostViewModel, bind.bindProperty);

		if(bindVal is float[])
		{
			// The index is clamped to the last element, so bindIndex 5 on a three-element array
			// reads element 2.
			val = Convert.ToSingle((bindVal as float[])[Mathf.Min(bind.bindIndex, (bindVal as float[]).Length - 1)]) * bind.multiplier;
		}
		else
		{
			// Other values go through Convert.ToSingle, which turns null into 0 and converts ints
			// or doubles to float.
			val = Convert.ToSingle(bindVal) * bind.multiplier;
		}

		switch(bind.type)
		{
			case TransformComponent.Position:
			{
				// Only the chosen axis is replaced; the other two keep their current values.
				Vector3 newPosition = transform.localPosition;
				switch(bind.component)
				{
					case VectorComponent.X:
						newPosition.x = val;
						break;
					case VectorComponent.Y:
						newPosition.y = val;
						break;
					case VectorComponent.Z:
						newPosition.z = val;
						break;
				}

				transform.localPosition = newPosition;
			}
			break;
			case TransformComponent.Rotation:
			{
				// Rotation is written as local Euler angles in degrees.
				Vector3 newRotation = transform.localEulerAngles;
				switch(bind.component)
				{
					case VectorComponent.X:
						newRotation.x = val;
						break;
					case VectorComponent.Y:
						newRotation.y = val;
						break;
					case VectorComponent.Z:
						newRotation.z = val;
						break;
				}

				transform.localEulerAngles = newRotation;
			}
			break;
			case TransformComponent.Scale:
			{
				Vector3 newScale = transform.localScale;
				switch(bind.component)
				{
					case VectorComponent.X:
						newScale.x = val;
						break;
					case VectorComponent.Y:
						newScale.y = val;
						break;
					case VectorComponent.Z:
						newScale.z = val;
						break;
				}

				transform.localScale = newScale;
			}
			break;
		}
	}
}
