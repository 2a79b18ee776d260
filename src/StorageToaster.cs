using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// A toaster that shows a storage's fill: the stored count against the storage's limit (as text
/// under the loc key and as a meter), counted up from the value before a change to the value
/// after it.
/// </summary>
public class StorageToaster : MonoBehaviour
{
	/// <summary>
	/// Seconds the count takes to go from the start value to the target value.
	/// </summary>
	public float tweenSeconds = 1f;
	public UILabel totalLabel;
	public UISlider meter;

	protected string _locKey;
	protected int _startValue;
	protected int _targetValue;

	private float _elapsed;
	private bool _started;

	public virtual void Setup(int start, int end)
	{
		_startValue = start;
		_targetValue = end;
		_elapsed = 0f;
		if (_started)
		{
			Show(_startValue);
		}
	}

	public void UpdateTweenValue(int start, int end)
	{
		Setup(start, end);
	}

	protected virtual void Start()
	{
		_started = true;
		Show(_startValue);
	}

	/// <summary>
	/// The storage's limit; the barn's unless a toaster shows another storage.
	/// </summary>
	protected virtual int GetLimit()
	{
		return FarmStorageManager.Instance != null ? FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Barn) : 0;
	}

	void Update()
	{
		if (!_started || _elapsed >= tweenSeconds)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		float t = tweenSeconds > 0f ? Mathf.Clamp01(_elapsed / tweenSeconds) : 1f;
		Show(Mathf.RoundToInt(Mathf.Lerp(_startValue, _targetValue, t)));
	}

	private void Show(int count)
	{
		int limit = GetLimit();
		if (totalLabel != null && !string.IsNullOrEmpty(_locKey))
		{
			totalLabel.text = ZLoc.T2("Dialogs", _locKey, "amount", count, "maxAmount", limit);
		}
		if (meter != null)
		{
			meter.value = limit > 0 ? Mathf.Clamp01((float)count / limit) : 0f;
		}
	}
}
