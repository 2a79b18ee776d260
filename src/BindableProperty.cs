/*
 * Marks a field as naming a view-model property or function to bind.
 */
using UnityEngine;

public class BindableProperty : PropertyAttribute
{
	public PropertyType type;
	
	public enum PropertyType{
		Property,
		Function
	}
	
	public BindableProperty(PropertyType type = PropertyType.Property)
	{
		this.type = type;
	}
}
