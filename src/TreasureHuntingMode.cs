/*
 * Treasure-hunt game state in which only TreasureHuntingManager and the camera controller listen.
 * Entering redraws every HUD resource display from the currency inventory. Leaving turns off the
 * camera's bounds and resets its position to where it already is.
 */
using UnityEngine;

public sealed class TreasureHuntingMode : SVGameState {
	
	public static TreasureHuntingMode Instance;
	
	void Awake()
	{
		Instance = this;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}

    public override void Setup()
    {
		AddListener(TreasureHuntingManager.Instance);
		AddListener(Camera.main.GetComponent<SVRtsCameraController>());
    }
	
	public override void OnEnterState()
    {
        base.OnEnterState();

		//Refresh HUD resources
		SVInventory inv = SVPlayer.Instance.GetInventory("currency");

		SVHud hud = SVUIManager.Instance.CurrentHud;
		foreach(SVHudResourceDisplay display in hud.ResourceDisplays)
		{
			int invValue = inv.GetCount(display.ResourceName);
			// Key and coin amounts are set directly, while every other resource passes the extra 0
			// and true arguments.
			if(display.ResourceName == "key" || display.ResourceName == "coin")
			{
				//No animation
				display.SetDisplayAmount(display.ResourceName, invValue);
			}
			else
			{
				display.SetDisplayAmount(display.ResourceName, invValue, 0, true);
			}
		}
	}
	
	public override void OnExitState()
	{
		base.OnExitState();

		if(Camera.main != null)
		{
			SVRtsCameraController ctrl = Camera.main.GetComponent<SVRtsCameraController>();
			if(ctrl != null)
			{
				ctrl.SetBounds(false);
				ctrl.SetPosition(ctrl.transform.position);
			}
		}
	}
}
