using System;

/// <summary>
/// Describes a data field for the data editor: its column name, how it is shown, a help text and
/// whether it must be filled in.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class PelneVexField : Attribute
{
	public string name;
	public PelneVexUIType uiType;
	public string description;
	public bool required;

	public PelneVexField(string name, PelneVexUIType uiType, string description)
		: this(name, uiType, description, false)
	{
	}

	public PelneVexField(string name, PelneVexUIType uiType, string description, bool required)
	{
		this.name = name;
		this.uiType = uiType;
		this.description = description;
		this.required = required;
	}
}
