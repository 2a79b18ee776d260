using System;

/// <summary>
/// One replacement of a localized text: the token of the text and the view-model property whose
/// value goes in its place (bindIndex picks an element when the value is a sequence).
/// </summary>
[Serializable]
public class LocReplacement
{
	public string replacementKey;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string propertyName;

	public int bindIndex = -1;
}
