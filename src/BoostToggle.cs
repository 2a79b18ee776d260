using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows on an object whether running boosts speed it up: the boosted look while a grow-time
/// boost applies to the object's target (GetTargetId), the normal look otherwise; the boost
/// animations under it are stopped when their boosts end.
/// </summary>
public class BoostToggle : MonoBehaviour
{
	public GameObject boostedObject;
	public GameObject normalObject;

	protected List<Boost> _activeBoosts = new List<Boost>();
	protected List<BoostAnimationController> _controllers = new List<BoostAnimationController>();

	protected virtual void Start()
	{
		BoostManager.OnBoostActivated += OnBoostsChanged;
		BoostManager.OnBoostExpired += OnBoostExpired;
		InitializeBoosts();
	}

	protected virtual void OnDestroy()
	{
		BoostManager.OnBoostActivated -= OnBoostsChanged;
		BoostManager.OnBoostExpired -= OnBoostExpired;
	}

	/// <summary>
	/// The item whose times the boosts must shorten for this object to show as boosted.
	/// </summary>
	public virtual string GetTargetId()
	{
		return null;
	}

	/// <summary>
	/// Finds the running boosts that apply to the target and shows the look they give.
	/// </summary>
	protected void InitializeBoosts()
	{
		_activeBoosts.Clear();
		string targetId = GetTargetId();
		if (targetId != null && BoostManager.Instance != null)
		{
			foreach (Boost boost in BoostManager.Instance.ActiveBoosts)
			{
				if (boost.Data.HasModifierOfType(BoostModifierType.GrowTime, targetId))
				{
					_activeBoosts.Add(boost);
				}
			}
		}
		FindControllers();
		UpdateMode();
	}

	protected void FindControllers()
	{
		_controllers.Clear();
		_controllers.AddRange(GetComponentsInChildren<BoostAnimationController>(true));
	}

	/// <summary>
	/// The boosts ended: their animations play out.
	/// </summary>
	protected void TriggerJustExpired()
	{
		foreach (BoostAnimationController controller in _controllers)
		{
			if (controller != null)
			{
				controller.Stop();
			}
		}
		_controllers.Clear();
	}

	protected void UpdateMode()
	{
		bool boosted = _activeBoosts.Count > 0;
		if (boostedObject != null)
		{
			boostedObject.SetActive(boosted);
		}
		if (normalObject != null)
		{
			normalObject.SetActive(!boosted);
		}
	}

	private void OnBoostsChanged(Boost boost)
	{
		InitializeBoosts();
	}

	private void OnBoostExpired(Boost boost)
	{
		if (_activeBoosts.Remove(boost))
		{
			TriggerJustExpired();
			UpdateMode();
		}
	}
}
