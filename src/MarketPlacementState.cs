/*
 * Placement mode for a market: it registers the special-event, pick-window, entity-placement and
 * camera listeners, and raises the static ExitState event after the base exit logic runs.
 */
using UnityEngine;

public sealed class MarketPlacementState : MoveState
{
    public static MarketPlacementState Instance;
    public static event System.Action ExitState;

    public MarketPlacementState()
    {
        if( GetType() == typeof( MarketPlacementState ) )
        {
            // Instance is set when the object is constructed and cleared in OnDestroy.
            Instance = this;
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public override void Setup()
    {
        AddListener( SVSpecialEventManager.Instance );
        AddListener( PickWindowManager.Instance );
        AddListener( EntityPlacementController.Instance );
        AddListener( Camera.main.GetComponent<SVRtsCameraController>() );
    }

    public override void OnExitState()
    {
        base.OnExitState();

        // Subscribers run after base.OnExitState has finished.
        if( ExitState != null )
            ExitState();
    }
}
