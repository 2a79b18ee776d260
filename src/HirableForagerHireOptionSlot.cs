/*
 * Presents one hire choice inside a HirableForagerDialog. It exposes the option's prices,
 * discount, duration and state for binding, and sends a tap to the dialog's forager model.
 */
using UnityEngine;

public class HirableForagerHireOptionSlot : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	protected HirableForagerHireOption _hireOption;
	protected HirableForagerDialog _dialog;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is HirableForagerHireOption))
		{
			return;
		}
		
		_hireOption = models[0] as HirableForagerHireOption;
		// Reached only when the first model is a hire option; otherwise both fields stay unset.
		_dialog = (HirableForagerDialog)parent;
	}

	public int Cost
	{
		get
		{
			return _hireOption.Cost;
		}
	}

	public int OldCost
	{
		get
		{
			return _hireOption.OldCost;
		}
	}

	public int Discount
	{
		get
		{
			return _hireOption.Discount;
		}
	}

	public int DurationSeconds
	{
		get
		{
			return _hireOption.DurationSeconds;
		}
	}

	public HirableForagerHireOptionState State
	{
		get
		{
			return _hireOption.State;
		}
	}

	public void OnTap()
	{
		// A TrialHire option goes through HireTrial, which takes no option. Every other state
		// passes this option to Hire.
		if (_hireOption.State == HirableForagerHireOptionState.TrialHire)
		{
			_dialog.HirableForagerModel.HireTrial();
		}
		else
		{
			_dialog.HirableForagerModel.Hire(_hireOption);
		}
	}
}
