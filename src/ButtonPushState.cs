/*
 * Pushes the assigned game state onto the state manager, and does nothing if no state is assigned.
 */
using UnityEngine;

public class ButtonPushState : SVButtonAction
{
	public SVGameState State;
	
	protected override void PerformAction()
	{
		base.PerformAction();
		
		if (State != null)
		{
			SVGameStateManager.Instance.PushGameState(State);
		}
	}
}
