/*
 * Forces the binders in a queue to bind one after another, with waits in between. A bind starts
 * the run only when this object is active and no run is in progress. The run first checks an
 * optional boolean gate property, where an empty name means play. It then waits startDelay and
 * calls ForceBind on each binder in turn. After each one it waits BindDurations[i] seconds, or for
 * an IAsynchronousBinder to finish when that duration is zero or missing.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

public class UITimedBindQueueBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	public int bindIndex;

	public UIBinderBase[] BinderQueue;

	public float[] BindDurations;

	public float startDelay;
	private bool _isPlaying;

	protected override void HandlePropertyChanged(System.Object sender, PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == bindProperty)
			{
				OnBind();
			}
		}
	}
	
	private void OnDisable()
	{
		// Deactivation stops the running coroutine, so the run is no longer in progress.
		_isPlaying = false;
	}

	protected override void OnBind()
	{
		if (gameObject.activeInHierarchy && !_isPlaying)
		{
		    StartCoroutine(StartQueueWithDelay(startDelay));
		}
	}

	private IEnumerator StartQueueWithDelay(float t = 0f)
	{
		// The gate is read before _isPlaying is set, so a false gate leaves no run marked as
		// playing.
		bool play = string.IsNullOrEmpty(bindProperty) ? true : this.GetPropertyValue<bool>(bindProperty, bindIndex);
		if (!play)
		{
			yield break;
		}
	
		_isPlaying = true;
		yield return new WaitForSeconds(t);

		for (int i = 0; i < BinderQueue.Length; i++)
		{
			UIBinderBase binder = BinderQueue[i];
			// Missing durations count as 0. With three binders and durations {0.5}, only the first
			// is followed by a half-second wait.
			float duration = i < BindDurations.Length ? BindDurations[i] : 0f;
			if (binder != null)
			{
				binder.ForceBind();
			}

			if (duration > 0)
			{
				yield return new WaitForSeconds(duration);
			}
			//check if the binder completes asynchronously
			else if (binder is IAsynchronousBinder)
			{
                var binderAsync = binder as IAsynchronousBinder;
                while (!binderAsync.IsBindComplete())
				{
					yield return null;
				}
			}
		}

		// Cleared here and in OnDisable, so a later bind can start a new run.
		_isPlaying = false;
	}
}
