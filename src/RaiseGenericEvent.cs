/*
 * Raises a quest hook event named by EventId once, at Start.
 */
using UnityEngine;

public class RaiseGenericEvent : MonoBehaviour
{
	public string EventId;

	void Start()
	{
		if (string.IsNullOrEmpty(EventId))
		{
			return;
		}
		
		QuestHooks.RaiseGenericQuestEvent(EventId, null);
	}
}
