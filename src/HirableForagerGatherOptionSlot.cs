/*
 * Presents one gather choice inside a HirableForagerDialog: Cost and Quantity are read from the
 * option, Icon comes from the item database, and a tap asks the dialog's forager model to gather.
 */
using UnityEngine;

public class HirableForagerGatherOptionSlot : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	protected HirableForagerGatherOption _collectOption;
	protected HirableForagerDialog _dialog;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is HirableForagerGatherOption))
		{
			return;
		}

		_collectOption = models[0] as HirableForagerGatherOption;
		// When the first model is not a gather option, both fields stay unset; the parent must be
		// a HirableForagerDialog or this cast throws.
		_dialog = (HirableForagerDialog)parent;
	}

	public int Cost
	{
		get
		{
			return _collectOption.Cost;
		}
	}

	public int Quantity
	{
		get
		{
			return _collectOption.Quantity;
		}
	}

	public string Icon
	{
		get
		{
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_collectOption.ItemName);
			return item.icon;
		}
	}

	public void OnTap()
	{
		_dialog.HirableForagerModel.Gather(_collectOption, delegate
		{
			SVDialog dialog = _dialog.GetComponent<SVDialog>();
			// The callback passed to Gather closes the dialog's SVDialog with both flags false.
			dialog.CloseDialog(false, false);
		});
	}
}
