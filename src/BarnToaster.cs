using UnityEngine;

/// <summary>
/// The toaster that shows the barn's fill: the stored count against the barn's limit, tweened from
/// the count before a change to the count after it.
/// </summary>
public class BarnToaster : StorageToaster
{
	protected override void Start()
	{
		_locKey = "Barn_ToasterTotal";

		// Zero for both means Setup was never called, so the meter starts from the current
		// stored count.
		if (_startValue == 0 && _targetValue == 0)
		{
			_startValue = _targetValue = FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Barn);
		}

		base.Start();
	}
}
