/*
 * View model for one critter slot in the treat-buying list; a null critter shows as a mystery
 * entry with localized placeholder text.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CritterBuyTreatsAttractsCell : ViewModelBase
{
	[NonSerialized] public ProtoCritter critter;
	[NonSerialized] public CritterBuyTreatsCell parentCell;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Accepts a ProtoCritter or null as the first model; any other type leaves both fields
		// unset.
		if ((models.Length < 1) || !(models[0] is ProtoCritter || models[0] == null))
		{
			return;
		}

		critter = models[0] as ProtoCritter;
		parentCell = parent as CritterBuyTreatsCell;
	}

	public string Visual
	{
		get { return critter != null ? critter.visualUI : string.Empty; }
	}

	public string VisualBackground
	{
		// With no critter, the background falls back to the habitat default, read through the
		// parent cell's dialog.
		get { return critter != null ? critter.visualUIBackground : parentCell.dialog.habitat.defaultCritterUIBackground; }
	}

	public bool HasCritter
	{
		get { return critter != null; }
	}

	public ProtoCritterHabitat.UI_BACKGROUND HabitatBackground
	{
		get { return parentCell.dialog.habitat.uiBackground; }
	}

	public string TooltipTitle
	{
		get { return critter != null ? critter.GetItemName() : ZLoc.T("Dialogs", "Critter_Buy_Treats_Tooltip_Attracts_MysteryCritter_Title", null); }
	}

	public string TooltipDescription
	{
		get { return critter != null ? critter.GetItemDescription() : ZLoc.T("Dialogs", "Critter_Buy_Treats_Tooltip_Attracts_MysteryCritter_Description", null); }
	}
}
