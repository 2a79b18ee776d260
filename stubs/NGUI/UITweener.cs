// Stands in for the NGUI interface kit's UITweener: the base of the tweens, run by the frame loop.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a tween while enabled: after delay seconds it moves a factor from 0 to 1 (or back, when
/// played in reverse) over duration seconds of Time.deltaTime, shaped by method, and hands the
/// shaped factor to OnUpdate. A Once tween stops at its end, switches itself off and runs
/// onFinished; Loop starts over, PingPong turns around.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;

	/// <summary>
	/// Lets a caller pick out some of an object's tweens.
	/// </summary>
	public int tweenGroup = 0;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool mStarted;
	private float mDelayLeft;
	private float mFactor;
	private float mDirection = 1f;

	/// <summary>
	/// How far the tween is, 0 to 1, before shaping.
	/// </summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	private float amountPerDelta
	{
		get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; }
	}

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f)
			{
				return;
			}
			delta = -mDelayLeft;
		}
		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
			else if (mFactor < 0f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - 1f);
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>
	/// Applies the tween at factor (0 to 1, before shaping).
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * val);
				break;
		}
		OnUpdate(val, isFinished);
	}

	/// <summary>
	/// Plays forward (from where it is to 1) or in reverse (to 0).
	/// </summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>
	/// Back to the start of the direction it plays in, delay included, and applied there.
	/// </summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>
	/// Applies the shaped factor.
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// The object's tween of that kind (added when it has none), reset to play forward once over
	/// duration seconds and switched on; with no duration it jumps to its end at once.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.delay = 0f;
		comp.style = Style.Once;
		comp.enabled = true;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
