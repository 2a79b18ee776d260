/*
 * Game state for normal play. Setup registers the input handlers and the main camera's
 * SVRtsCameraController as listeners. Entering raises the play notification with true, and leaving
 * raises it with false.
 */
using UnityEngine;

public sealed class PlayState : SVGameState
{
    public static PlayState Instance;

    public PlayState()
    {
    }

    void Awake()
    {
        Instance = this;
        // While this state exists, an opened neighbor bar is added through AddListenerFirst and
        // removed when it closes. OnDestroy unsubscribes both handlers and clears Instance.
        NeighborBar.OnNeighborBarOpened += NeighborBar_OnNeighborBarOpened;
        NeighborBar.OnNeighborBarClosed += NeighborBar_OnNeighborBarClosed;
    }

    void OnDestroy()
    {
        Instance = null;
        NeighborBar.OnNeighborBarOpened -= NeighborBar_OnNeighborBarOpened;
        NeighborBar.OnNeighborBarClosed -= NeighborBar_OnNeighborBarClosed;
    }

    void NeighborBar_OnNeighborBarOpened(NeighborBar bar)
    {
        AddListenerFirst(bar);
    }

    void NeighborBar_OnNeighborBarClosed(NeighborBar bar)
    {
        RemoveListener(bar);
    }

    public override void Setup()
    {
        // Each call reads the singleton's Instance at the moment Setup runs.
        AddListener(SVSpecialEventManager.Instance);
        AddListener(PickWindowManager.Instance);
        AddListener(ToolInteractController.Instance);
        AddListener(HarvestDragController.Instance);
        AddListener(SeedDragController.Instance);
        AddListener(MillRecipeDragController.Instance);
        AddListener(CritterHabitatDragController.Instance);
        AddListener(ObstacleDragController.Instance);
        AddListener(GloomVacuumController.Instance);
        AddListener(EntityTouchController.Instance);
        AddListener(LandExpansionManager.Instance);
        AddListener(TreasureHuntingManager.Instance);
        AddListener(GroundInteractionController.Instance);
        AddListener(Camera.main.GetComponent<SVRtsCameraController>());
    }

    public override void OnEnterState()
    {
        TormeVexNotifications.RaisePlayState(true);

        // The HUD disperse reset and the play notification are raised before base.OnEnterState
        // runs.
        HUDTween.RaiseReset(HUDTweenType.disperse);

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        TormeVexNotifications.RaisePlayState(false);
    }
}
