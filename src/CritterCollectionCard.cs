/*
 * View model for the detail card of one critter in a habitat's collection; each critter-backed
 * property falls back to an empty or default value when no critter is set.
 */
using UnityEngine;

public class CritterCollectionCard : ViewModelBase
{
	[System.NonSerialized] public ProtoCritter critter;
	[System.NonSerialized] public CritterHabitat habitat;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Needs a habitat first and a ProtoCritter or null second; anything else leaves both
		// fields untouched.
		if ((models.Length < 2) || !(models[0] is CritterHabitat) ||
			!(models[1] is ProtoCritter || models[1] == null))
		{
			return;
		}

		habitat = models[0] as CritterHabitat;
		critter = models[1] as ProtoCritter;
	}

	/// <summary>
	/// The setters let one card show another critter or habitat, refreshing all bindings each time.
	/// </summary>
	public void SetCritter(ProtoCritter inCritter)
	{
		critter = inCritter;
		NotifyAllPropertiesChanged();
	}

	public void SetHabitat(CritterHabitat inHabitat)
	{
		habitat = inHabitat;
		NotifyAllPropertiesChanged();
	}

	public string Name
	{
		get { return critter == null ? string.Empty : critter.GetItemName(); }
	}

	public string Description
	{
		get { return critter == null ? string.Empty : critter.GetItemDescription(); }
	}

	public string Visual
	{
		get { return critter == null ? string.Empty : critter.visualUI; }
	}

	public string VisualBackground
	{
		get { return critter == null ? string.Empty : critter.visualUIBackground; }
	}

	public int TotalRescued
	{
		// The rescue total is the owned count of the critter's photo item.
		get { return critter == null ? 0 : InventoryHelper.Currency.GetCount(critter.photoItem); }
	}

	public ProtoCritter.RARITY Rarity
	{
		get { return critter == null ? ProtoCritter.RARITY.COMMON : critter.rarity; }
	}

	public string FavoriteFoodIcon
	{
		get { return critter == null ? string.Empty : critter.favoriteFeedIcon; }
	}

	public string[] SpecialDrops
	{
		get { return critter == null ? new string[0] : critter.specialDropIcons; }
	}

	public ProtoCritterHabitat.UI_BACKGROUND HabitatBackground
	{
		// Unlike the others, this needs a habitat set even when the critter is null.
		get { return habitat.Data.uiBackground; }
	}

	public bool NoCritter
	{
		get { return critter == null; }
	}
}
