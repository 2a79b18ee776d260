/*
 * Base state for moving placed entities: it hides picks and removes the guide arrow. It passes any
 * assigned placement HUD prefabs on to EntityPlacementController, and deselects the entity on
 * exit.
 */
using UnityEngine;

public class MoveState : SVGameState
{
    public GameObject MoveSell_PlacementHUDPrefab;
    public GameObject MoveOnly_PlacementHUDPrefab;

    public override bool shouldHidePicks { get { return true; } }

    public override void OnEnterState()
    {
        base.OnEnterState();
        BouncyArrow.RemoveArrow();
        // A null field leaves the controller's current prefab unchanged.
        if (MoveSell_PlacementHUDPrefab != null) EntityPlacementController.Instance.MoveSell_PlacementHUDPrefab = MoveSell_PlacementHUDPrefab;
        if (MoveOnly_PlacementHUDPrefab != null) EntityPlacementController.Instance.MoveOnly_PlacementHUDPrefab = MoveOnly_PlacementHUDPrefab;
    }

    public override void OnExitState()
    {
        EntityPlacementController.Instance.DeselectEntity();

    }
}
