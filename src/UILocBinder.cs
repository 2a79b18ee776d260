using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Shows a localized text on the object's label: the package and key are given, or read from
/// view-model properties, and each replacement's token takes its property's value. A change of any
/// of those properties shows the text again.
/// </summary>
public class UILocBinder : UIBinderBase
{
	public string locPackage;
	public string locKey;

	public bool usePackageProperty = false;
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string locPackageProperty;

	public bool useKeyProperty = false;
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string locKeyProperty;

	public LocReplacement[] bindProperties = new LocReplacement[0];

	private UILabel _label;

	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e == null)
		{
			return;
		}
		bool changed = (usePackageProperty && locPackageProperty == e.PropertyName) || (useKeyProperty && locKeyProperty == e.PropertyName);
		foreach (LocReplacement locReplacement in bindProperties)
		{
			changed |= locReplacement.propertyName == e.PropertyName;
		}
		if (changed)
		{
			OnBind();
		}
	}

	protected override void OnBind()
	{
		if (_label == null)
		{
			_label = GetComponent<UILabel>();
		}
		if (_label != null)
		{
			_label.text = GetLocalizedText();
		}
	}

	/// <summary>
	/// The text in the player's language, its tokens replaced.
	/// </summary>
	protected virtual string GetLocalizedText()
	{
		string package = usePackageProperty ? GetPropertyValue<string>(locPackageProperty) : locPackage;
		string key = useKeyProperty ? GetPropertyValue<string>(locKeyProperty) : locKey;
		if (string.IsNullOrEmpty(package) || string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		object[] replacements = new object[bindProperties.Length * 2];
		for (int i = 0; i < bindProperties.Length; i++)
		{
			replacements[i * 2] = bindProperties[i].replacementKey;
			replacements[i * 2 + 1] = GetPropertyValue<object>(bindProperties[i].propertyName, bindProperties[i].bindIndex);
		}
		return ZLoc.T2(package, key, replacements);
	}
}
