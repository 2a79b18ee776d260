/*
 * Forces the player to store a named world object. It pushes the edit state, selects the object's
 * HoldToEdit entity with entity switching locked and forced flow on, and waits for the
 * EntityStored notification, which undoes both locks, unsubscribes and completes. If the object,
 * its HoldToEdit or the placement controller is missing, it completes at once.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class ForceEntityStored : PelneVexActionController
{
	public string gameObjectName;

	public ForceEntityStored(PelneVexAction data) : base(data)
	{
		gameObjectName = data.param1;
	}

	public override void Start()
	{
		HoldToEdit hold = null;

		GameObject go = GameActionUtils.FindObjectByName(gameObjectName);
		if (go != null)
		{
			hold = go.GetComponent<HoldToEdit>();
		}

		EntityPlacementController epc = EntityPlacementController.Instance;
		if (hold != null && epc != null)
		{
			TormeVexNotifications.EntityStored += OnEntityStored;
			SVGameStateManager.Instance.PushGameState(EditState.Instance);
			epc.SelectEntity(hold.gameObject, hold.SellEnabled);
			epc.SwitchEntityEnabled = false;
			epc.ForcedFlow = true;
		}
		else
		{
			// dummy objects are not spawning for targetted objects (GS-16120)
			_isComplete = true;
		}
	}

	private void OnEntityStored(string itemId)
	{
		EntityPlacementController epc = EntityPlacementController.Instance;
		epc.SwitchEntityEnabled = true;
		epc.ForcedFlow = false;
		TormeVexNotifications.EntityStored -= OnEntityStored;
		_isComplete = true;
	}
}
