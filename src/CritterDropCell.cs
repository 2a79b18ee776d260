/*
 * Bindable cell that takes one icon string as its model and exposes it through Icon, keeping the
 * parent when that parent is a CritterCollectionCard.
 */
using UnityEngine;
using System;

public class CritterDropCell : ViewModelBase
{
	[NonSerialized] public string icon;
	[NonSerialized] public CritterCollectionCard dialog;
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if(models.Length < 1 || (models[0] is string) == false && models[0] != null)
		{
			return;
		}
		
		icon = models[0] as string;
		
		dialog = parent as CritterCollectionCard;
	}
	
	public string Icon
	{
		get
		{
			return icon;
		}
	}
}
