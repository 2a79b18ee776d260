/*
 * Creates a titled tooltip. The title comes from localizedTitleProperty at titleIndex, the body
 * from GetLocalizedText, the anchor from GetOrCreateAnchor, and autoDismiss is applied to the
 * result. With no title property set, it returns null and no tooltip is created here.
 */
using UnityEngine;

/// <summary>
/// UI tooltip binder with title.
/// </summary>
public class UITitledTooltipBinder : UITooltipBinder
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string localizedTitleProperty;

	public bool autoDismissTooltip = false;
	public int titleIndex = -1;

	protected override SVTooltip CreateTooltip(GameObject prefab)
	{
		SVTooltip tooltip = null;

		if (!string.IsNullOrEmpty(localizedTitleProperty))
		{
			string title = this.GetPropertyValue<string>(localizedTitleProperty, titleIndex);

			tooltip = TitledTooltip.AddTooltip(GetOrCreateAnchor(), prefab, title, GetLocalizedText());

			if (null != tooltip)
			{
				tooltip.autoDismiss = autoDismissTooltip;
			}
		}

		return tooltip;
	}
}
