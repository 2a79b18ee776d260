/*
 * Keeps the target object active only while a named FTUE gameboard group is in one of the listed
 * states. Awake subscribes to state changes and applies the group's most recent state straight
 * away. Changes for other groups are ignored. A state that matches no listed entry deactivates the
 * target.
 */
using UnityEngine;

public class GameObjectFTUEGameboardStateSwitch : MonoBehaviour {
	public string _groupNameFilter;
	public string[] _activeStates;
	public GameObject _targetGameObject;
	
	public void Awake() 
	{
		if (null == _targetGameObject)
		{
			return;	
		}
		
		// Returning here skips the subscription, so the target keeps whatever state it already
		// had.
		if (string.IsNullOrEmpty(_groupNameFilter) || _activeStates.Length == 0)
		{
			return;
		}
		
		FTUEGameboardStateManager.Instance.FTUEGameboardStateChange += OnFTUEGameboardStateChange;

        // check in case the new state was set before this game object awake.
        string recentState = FTUEGameboardStateManager.Instance.GetRecentState(_groupNameFilter);
        if (null != recentState)
        {
            OnFTUEGameboardStateChange(_groupNameFilter, recentState);
        }
	}
	
	private void OnDestroy()
	{
		// This runs even when Awake returned early. Removing a handler that was never added leaves
		// a C# event unchanged.
		FTUEGameboardStateManager.Instance.FTUEGameboardStateChange -= OnFTUEGameboardStateChange;
	}
	
	private void OnFTUEGameboardStateChange(string group, string newState)
	{
		if (null == _targetGameObject || string.IsNullOrEmpty(_groupNameFilter))
		{
			return;
		}
		
		if (_groupNameFilter.Equals(group))
		{
			bool setActive = false;
			foreach (string state in _activeStates)
			{
				// State names are compared exactly and case-sensitively, using string.Equals.
				if (state.Equals(newState))
				{
					setActive = true;
					break;
				}
			}
			_targetGameObject.SetActive(setActive);
		}
	}
}
