/*
 * Runs HUD tween requests one after another. Each Raise call appends an action to a list. A single
 * coroutine takes the head action, fires the static Tween or Reset event for it, waits its
 * duration, then removes it and moves on. Instance is set in the constructor and cleared in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class HUDTweenManager : MonoBehaviour
{
	public static HUDTweenManager Instance;
	
    public delegate void HudTweenHander(HUDTweenType type, float duration, Vector2? vector);
    public static event HudTweenHander Tween;
    public static event HudTweenHander Reset;
	
	private List<TweenAction> _actions = new List<TweenAction>(0);
	
	private class TweenAction
	{
		public HUDTweenAction a;
		public HUDTweenType t;
		public float duration;
		public Vector2? vector;
		
		public TweenAction(HUDTweenAction a, HUDTweenType t, float duration, Vector2? vector)
		{
			this.a = a;
			this.t = t;
			this.duration = duration;
			this.vector = vector;
		}
	}
	
	public HUDTweenManager()
	{
		if(this.GetType() == typeof(HUDTweenManager))
		{
			Instance = this;
		}
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	public void RaiseTween(HUDTweenType t, float duration, Vector2? vector = null)
	{
		AddAction(HUDTweenAction.Tween, t, duration, vector);
	}
	
	public void RaiseReset(HUDTweenType t, float duration, Vector2? vector = null)
	{
		AddAction(HUDTweenAction.Reset, t, duration, vector);
	}
	
	public void AddAction(HUDTweenAction a, HUDTweenType t, float duration, Vector2? vector = null)
	{
		_actions.Add(new TweenAction(a, t, duration, vector));
		
		// A count of 1 right after adding means the list was empty and no loop is running;
		// otherwise the running loop will reach the new action.
		if(_actions.Count == 1)
		{
			StartCoroutine(CycleTween());
		}
	}
	
	public void ClearActions()
	{
		_actions.Clear();
	}
	
    private System.Collections.IEnumerator CycleTween()
	{
		while(_actions.Count > 0)
		{
			TweenAction action = _actions[0];
			
			if(action.a == HUDTweenAction.Tween)
			{
				if(Tween != null)
				{
					Tween(action.t, action.duration, action.vector);
				}
			}
			else if(Reset != null)
			{
				Reset(action.t, action.duration, action.vector);
			}
			
			yield return new WaitForSeconds(action.duration);
			
			// The action is removed only after its wait, so the list stays non-empty while it
			// plays and AddAction does not start a second loop.
			_actions.Remove(action);
		}
		
		yield break;
	}
}
