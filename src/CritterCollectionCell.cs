/*
 * View model for one critter tile in the collection grid, reading lock and new state from the
 * dialog's selected habitat. Initialize subscribes to that habitat's new-critter event and keeps a
 * closure that OnDestroy calls to unsubscribe.
 */
using System.Linq;
using UnityEngine;

public class CritterCollectionCell : ViewModelBase
{
	[System.NonSerialized] public CritterCollectionCellModel model;
	[System.NonSerialized] public CritterCollectionDialog dialog;
	private System.Action unsubscribeNewCritters;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Accepts a CritterCollectionCellModel or null; other types return before the subscription
		// is made.
		if ((models.Length < 1) || !(models[0] is CritterCollectionCellModel || models[0] == null))
		{
			return;
		}

		model = models[0] as CritterCollectionCellModel;
		dialog = parent as CritterCollectionDialog;

		NotifyAllPropertiesChanged();

		// OnDestroy unsubscribes from the habitat subscribed to here, even if selectedHabitat
		// has changed since.
		var habitat = dialog.selectedHabitat;
		habitat.NewCrittersChanged += OnNewCrittersChanged;
		unsubscribeNewCritters = () => habitat.NewCrittersChanged -= OnNewCrittersChanged;
	}

	public void OnDestroy()
	{
		unsubscribeNewCritters();
		base.OnDestroy();
	}

	public string Name
	{
		get { return model.critter.GetItemName(); }
	}

	public bool IsNew
	{
		get { return dialog.selectedHabitat.newCritters.Contains(model.critter.id); }
	}

	public bool IsLocked
	{
		// A critter counts as unlocked once it has any entry in the habitat's rescued map.
		get { return !dialog.selectedHabitat.crittersRescued.ContainsKey(model.critter.id); }
	}

	public string Visual
	{
		get { return model.critter.visualUI; }
	}

	public string VisualBackground
	{
		get { return model.critter.visualUIBackground; }
	}

	public bool IsSelected
	{
		get { return model.selected; }
	}

	public ProtoCritter.RARITY Rarity
	{
		get { return model.critter.rarity; }
	}

	public ProtoCritterHabitat.UI_BACKGROUND HabitatBackground
	{
		// Uses the model's habitat, while IsNew and IsLocked use the dialog's selected habitat.
		get { return model.habitat.Data.uiBackground; }
	}

	public void Select()
	{
		// Locked tiles ignore selection; for unlocked ones the new mark is cleared before the
		// dialog selects the critter.
		if (!IsLocked)
		{
			StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_album", dialog.selectedHabitat.Data.id, "critter_card", model.critter.id);
			dialog.selectedHabitat.RemoveNewCritter(model.critter.id);
			dialog.SelectCritter(model.critter);
		}
	}

	private void OnNewCrittersChanged(CritterHabitat habitat, bool added)
	{
		NotifyPropertyChanged("IsNew");
	}
}
