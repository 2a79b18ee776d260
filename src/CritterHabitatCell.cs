/*
 * Tab cell for one habitat in the critter album. It reads display state from a
 * CritterHabitatCellModel, refreshes its new-critter badge when the dialog's selected habitat
 * raises NewCrittersChanged, and forwards taps to the dialog. CritterHabitatCellModel is the plain
 * data pair the dialog builds for each tab and updates selected on.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CritterHabitatCell : ViewModelBase 
{
	[NonSerialized] public CritterHabitatCellModel model;
	[NonSerialized] public CritterCollectionDialog dialog;
	private Action unsubscribeNewCritters;
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if(models.Length < 1 || (models[0] is CritterHabitatCellModel) == false && models[0] != null)
		{
			return;
		}
		
		model = models[0] as CritterHabitatCellModel;
		dialog = parent as CritterCollectionDialog;
			
		// Subscribes to the selected habitat, not the one this cell shows; OnDestroy unsubscribes
		// from that same habitat, even if selectedHabitat has changed since.
		var habitat = dialog.selectedHabitat;
		habitat.NewCrittersChanged += OnNewCrittersChanged;
		unsubscribeNewCritters = () => habitat.NewCrittersChanged -= OnNewCrittersChanged;
	}
	
	public void OnDestroy()
	{
		unsubscribeNewCritters();
		base.OnDestroy();
	}
	
	public bool Selected 
	{
		get
		{
			return model.selected;
		}
	}
	
	public bool IsLocked 
	{
		get
		{
			return model.habitat.IsLocked;
		}
	}
	
	public string Name 
	{
		get
		{
			return model.habitat.GetItemName();
		}
	}

	public string Icon
	{
		get
		{
			return model.habitat.icon;
		}
	}
	
	public bool IsComingSoon
	{
		get
		{
			return model.habitat.IsComingSoon;
		}
	}
	
	public int CountNew
	{
		get
		{
			// Looks up the live habitat by id on each read, since the model holds only proto data;
			// gives 0 when no habitat object exists for that id.
			CritterHabitat habitat = CritterHabitat.GetById(model.habitat.id);
			return habitat != null ? habitat.newCritters.Count : 0;
		}
	}
	
	public bool HasNew
	{
		get
		{
			return CountNew != 0;
		}
	}
	
	public void Select()
	{
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_album", model.habitat.id, "select", 1);
	
		// Coming-soon habitats don't switch the page; instead a flyoff appears at the cell's right
		// edge, at the depth of the dialog's flyoff parent.
		if(IsComingSoon)
		{
			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
			Vector3 newPos = new Vector3(this.transform.position.x+bounds.extents.x, this.transform.position.y, dialog.flyoffTextParent.transform.position.z);
			string title = ZLoc.T2("Dialogs", "Critter_Center_Habitat_Coming_Soon_Flyoff");
			SVFlyOffTextManager.Instance.SpawnText(title, newPos, 2.5f, 0f, dialog.flyoffTextParent);
		}
		else
		{
			CritterHabitat habitat = CritterHabitat.GetById(model.habitat.id);
			// The switch goes through the dialog, which ignores the tap while an earlier switch is
			// still animating.
			dialog.SetHabitat(habitat);
		}
	}
	
	private void OnNewCrittersChanged(CritterHabitat habitat, bool added)
	{
		// The arguments are ignored; both badge bindings are simply re-read.
		NotifyPropertyChanged("HasNew");
		NotifyPropertyChanged("CountNew");
	}
}

public class CritterHabitatCellModel
{
	public ProtoCritterHabitat habitat;
	public bool selected;
	
	public CritterHabitatCellModel(ProtoCritterHabitat inHabitat, bool inSelected)
	{
		habitat = inHabitat;
		selected = inSelected;
	}
}
