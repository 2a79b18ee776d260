/*
 * Tab view model that exposes the icon and localized name of an optional ProtoTabContent, keeps an
 * activated flag, and raises ActivateTab so the owning tab control can select it.
 */
using UnityEngine;

public class UITabViewModelBase : ViewModelBase
{
	protected ProtoTabContent protoTab = null;
	
	public delegate void TabHandler(UITabViewModelBase sender);
	public event TabHandler ActivateTab;
	
	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize (parent, models);
		// Without a ProtoTabContent as the first model, protoTab is left unchanged, and tabImage
		// and tabName return empty strings while it is null.
		if (models.Length < 1 || !(models[0] is ProtoTabContent))
		{
			return;
		}
		
		protoTab = models[0] as ProtoTabContent;
	}
	
	public string tabImage
	{
		get { return protoTab != null ? protoTab.icon : string.Empty; }
	}
	
	public string tabName
	{
		get { return protoTab != null ? protoTab.locString : string.Empty; }
	}
	
	private bool _activated = false;
	public bool activated
	{
		get { return _activated; }
		set
		{
			_activated = value;
			// Notifies even when the value is unchanged.
			NotifyPropertyChanged("activated");
		}
	}
	
	public void OnActivateTab()
	{
		if (ActivateTab != null)
		{
			ActivateTab(this);
		}
	}
}
