/*
 * Pops the current game state only when its class name matches StateName exactly.
 */
using UnityEngine;

public class ButtonPopState : SVButtonAction
{
	public string StateName;
	
	protected override void PerformAction()
	{
		base.PerformAction();
		
		SVGameStateManager game = SVGameStateManager.Instance;
		if(game.CurrentState().GetType().Name == StateName)
		{
			game.PopGameState();
		}
	}
}
