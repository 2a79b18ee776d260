using System;
using UnityEngine;

/// <summary>
/// One state of an animation chain (an animation, a wait, a walk along waypoints). While it runs,
/// a condition on the chain's values can switch to another state at once; when it ends, the next
/// state is one of NextStates, picked by NextStateProbability.
/// </summary>
public class FarmState : MonoBehaviour
{
	/// <summary>
	/// States that may follow this one when it ends.
	/// </summary>
	public FarmState[] NextStates = new FarmState[0];

	/// <summary>
	/// The weight of each of NextStates; missing or empty means equal weights.
	/// </summary>
	public float[] NextStateProbability = new float[0];

	/// <summary>
	/// A value of the chain's params that, once it equals ConditionValue, switches to
	/// ConditionState while this state runs. Empty for none.
	/// </summary>
	public string ConditionParam;

	public int ConditionValue = 1;

	public FarmState ConditionState;

	/// <summary>
	/// When true the controller asks IsPlaying each frame and moves on once it answers false;
	/// otherwise the state stays until it raises StateComplete.
	/// </summary>
	public bool MustQuery = true;

	/// <summary>
	/// Raised by a state that ends on its own.
	/// </summary>
	public event Action StateComplete;

	protected void RaiseStateComplete()
	{
		if (StateComplete != null)
		{
			StateComplete();
		}
	}

	/// <summary>
	/// Picks an index in [0, count) by the weights; missing, short or all-zero weights count
	/// as equal.
	/// </summary>
	public static int ChooseVariant(int count, float[] probabilities)
	{
		if (count <= 1)
		{
			return 0;
		}
		float total = 0f;
		if (probabilities != null && probabilities.Length >= count)
		{
			for (int i = 0; i < count; i++)
			{
				total += Mathf.Max(0f, probabilities[i]);
			}
		}
		if (total <= 0f)
		{
			return Mathf.Min(count - 1, (int)(UnityEngine.Random.value * count));
		}
		float pick = UnityEngine.Random.value * total;
		for (int i = 0; i < count; i++)
		{
			pick -= Mathf.Max(0f, probabilities[i]);
			if (pick < 0f)
			{
				return i;
			}
		}
		return count - 1;
	}

	/// <summary>
	/// While running (isQuery), this state or the condition state once its condition holds. When
	/// the state has ended, the condition state if it holds, else one of NextStates; null when
	/// playing once or when there is none.
	/// </summary>
	public virtual FarmState ChooseNextState(FarmStateParams stateParams, bool isQuery = false, bool playOnce = false)
	{
		if (ConditionState != null && !string.IsNullOrEmpty(ConditionParam) && stateParams != null && stateParams.GetValue(ConditionParam) == ConditionValue)
		{
			return ConditionState;
		}
		if (isQuery)
		{
			return this;
		}
		if (playOnce || NextStates == null || NextStates.Length == 0)
		{
			return null;
		}
		return NextStates[ChooseVariant(NextStates.Length, NextStateProbability)];
	}

	/// <summary>
	/// Returns false when the state cannot play on this target.
	/// </summary>
	public virtual bool OnEnter(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		return true;
	}

	public virtual void OnExit(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
	}

	public virtual bool IsPlaying(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		return false;
	}
}
