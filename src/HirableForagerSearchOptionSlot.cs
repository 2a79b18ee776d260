/*
 * Presents one search choice in a HirableForagerDialog. A tap hands this slot to the dialog's
 * SelectSearchSlot, and SetSelected writes the selection back onto the option object.
 */
using UnityEngine;

public class HirableForagerSearchOptionSlot : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	protected HirableForagerSearchOption _searchOption;
	protected HirableForagerDialog _dialog;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is HirableForagerSearchOption))
		{
			return;
		}
		
		_searchOption = models[0] as HirableForagerSearchOption;
		_dialog = (HirableForagerDialog)parent;
	}
	
	public bool Selected
	{
		get
		{
			return _searchOption.Selected;
		}
	}

	public int Quantity
	{
		get
		{
			return _searchOption.Quantity;
		}
	}

	public string Icon
	{
		get
		{
			// The icon is looked up by ItemName on every read, not cached.
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_searchOption.ItemName);
			return item.icon;
		}
	}

	public HirableForagerSearchOption Option
	{
		get
		{
			return _searchOption;
		}
	}

	public void OnTap()
	{
		_dialog.SelectSearchSlot(this);
	}

	public void SetSelected(bool selected)
	{
		// The flag is written and Selected is raised only on a real change, so repeated calls with
		// the same value send no notification.
		if (_searchOption.Selected != selected)
		{
			_searchOption.Selected = selected;
			NotifyPropertyChanged("Selected");
		}
	}
}
