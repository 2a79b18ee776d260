/*
 * Tooltip binder whose tooltip is a ViewModelTooltip fed with models read from modelsProperty; it
 * pushes new models into the open tooltip when that property changes.
 */
using UnityEngine;
using System.ComponentModel;

public class UIViewModelTooltipBinder : UITooltipBinder
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string modelsProperty;
	public int modelsIndex = -1;
	public bool autoDismissTooltip = false;

	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// This handler overrides the base one, so localization property changes no longer refresh
		// the text here.
		if(e != null && e.PropertyName == modelsProperty)
		{
			UpdateModels();
		}
	}

	public void UpdateModels()
	{
		if(_tooltip != null)
		{
			ViewModelTooltip modelTooltip = _tooltip as ViewModelTooltip;
			if(modelTooltip != null)
			{
				object prop = GetPropertyValue<object>(modelsProperty, modelsIndex);
				// A single non-array value is wrapped in a one-element array, the same rule
				// CreateTooltip applies.
				if(prop is object[])
				{
					modelTooltip.UpdateModels(prop as object[]);
				}
				else
				{
					modelTooltip.UpdateModels(new object[] { prop });
				}
			}
		}
	}

	protected override SVTooltip CreateTooltip(GameObject prefab)
	{
		SVTooltip tooltip = null;
		// With no modelsProperty, no tooltip is created and ShowTooltip returns null.
		if(!string.IsNullOrEmpty(modelsProperty))
		{
			object propValue = GetPropertyValue<object>(modelsProperty, modelsIndex);
			object[] models = propValue as object[];
			if (models == null)
			{
				models = new object[] { propValue };
			}

			tooltip = ViewModelTooltip.AddTooltip(GetOrCreateAnchor(), prefab, hostViewModel, models);

			if(null != tooltip)
			{
				tooltip.autoDismiss = autoDismissTooltip;
			}
		}
		
		return tooltip;
	}
}
