/*
 * Records a stat count through StatManager when bound, using six tokens and a count, each taken
 * from either a literal string or a host view model property.
 */
using UnityEngine;

[System.Serializable]
public class StatTokenProperty
{
	/// <summary>
	/// STRING uses stringValue as written; PROPERTY reads the property named by propertyValue from
	/// the host view model.
	/// </summary>
	public enum PropertyType
	{
		STRING,
		PROPERTY
	}
	public PropertyType propertyType;
	public string stringValue;
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string propertyValue;
}

public class UITouchTrackingBinder : UIBinderBase
{
	public StatTokenProperty counterToken;
	public StatTokenProperty kingdomToken;
	public StatTokenProperty phylumToken;
	public StatTokenProperty classToken;
	public StatTokenProperty familyToken;
	public StatTokenProperty genusToken;
	public StatTokenProperty value;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if(gesture is SVTapEvent || gesture is SVFingerDownEvent)
		{
			// Bit 8 of bindEvents makes a tap or finger-down trigger a bind; the touch is never
			// reported as handled.
			if((bindEvents & 8) != 0)
			{
				OnBind();
			}
		}

		return false;
	}

	protected override void OnBind()
	{
		if(!gameObject.activeSelf)
		{
			return;
		}

		int val;
		bool success = int.TryParse(Invoke(value), out val);
		if(!success)
		{
			// A count that does not parse, such as an empty or non-numeric token, counts as 1.
			val = 1;
		}

		StatManager.Instance.TrackCount(
			Invoke(counterToken),
			Invoke(kingdomToken),
			Invoke(phylumToken),
			Invoke(classToken),
			Invoke(familyToken),
			Invoke(genusToken),
			val);
	}

	public string Invoke(StatTokenProperty property)
	{
		string valueString = string.Empty;
		if(property == null)
		{
			return valueString;
		}

		switch(property.propertyType)
		{
			case StatTokenProperty.PropertyType.STRING:
				valueString = property.stringValue;
				break;
			case StatTokenProperty.PropertyType.PROPERTY:
			{
				object val = Invoke(hostViewModel, property.propertyValue);
				if(val != null)
				{
					// A null property value, like a null token, yields an empty string rather than
					// null.
					valueString = val.ToString();
				}
			}
			break;
		}

		return valueString;
	}
}
