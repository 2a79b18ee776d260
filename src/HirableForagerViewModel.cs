/*
 * Wraps a HirableForager for binding. Each property reads straight through to the forager, and the
 * forager's NewState and RehireDiscountExpired events become property-change notifications. The
 * properties rely on Initialize having received exactly one HirableForager model.
 */
using UnityEngine;

public class HirableForagerViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	private HirableForager _hirableForager;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// A null model fails this check, so the event subscriptions below are only made on a real
		// reference.
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is HirableForager))
		{
			return;
		}

		_hirableForager = models[0] as HirableForager;
		_hirableForager.NewState += OnNewState;
		_hirableForager.RehireDiscountExpired += OnRehireDiscountExpired;
	}

	public HirableForagerState State
	{
		get
		{
			return _hirableForager.State;
		}
	}

	public long HireEndTimestamp
	{
		get
		{
			return _hirableForager.HireEndTimestamp;
		}
	}

	public long StateEndTimestamp
	{
		get
		{
			return _hirableForager.StateEndTimestamp;
		}
	}

	public long RehireDiscountEndTimestamp
	{
		get
		{
			return _hirableForager.RehireDiscountEndTimestamp;
		}
	}

	public bool UsedTrialHire
	{
		get
		{
			return _hirableForager.UsedTrialHire;
		}
	}

	public bool RehireDiscountActive
	{
		get
		{
			return _hirableForager.RehireDiscountActive;
		}
	}

	public bool IsLevelLocked
	{
		get
		{
			return _hirableForager.IsLevelLocked;
		}
	}

	public void OnNewState(HirableForagerState newState, HirableForagerState lastState)
	{
		// A state change raises State along with the HireOptions, GatherOptions and SearchOptions
		// names. Views bound to any of them then re-read their values together.
		NotifyPropertyChanged("State");
		NotifyPropertyChanged("HireOptions");
		NotifyPropertyChanged("GatherOptions");
		NotifyPropertyChanged("SearchOptions");
	}
	
	public void OnRehireDiscountExpired()
	{
		// When the rehire discount expires, only the discount flag and the hire options list are
		// refreshed.
		NotifyPropertyChanged("RehireDiscountActive");
		NotifyPropertyChanged("HireOptions");
	}

	public void HandleTap()
	{
		// Taps are passed to the forager unchanged.
		_hirableForager.HandleTap();
	}
}
