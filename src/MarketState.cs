/*
 * Market view state: on entry it locks the HUD except the soft- and hard-currency displays. It
 * then listens to the target market and the main camera's RTS controller, and resets the HUD
 * disperse tween on the next Update. Exit reverses each step.
 */
using UnityEngine;

public class MarketState : SVGameState
{
    public static MarketState Instance;
    public Market targetMarket;

    public MarketState()
    {
    }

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
    }

    public override void OnEnterState()
    {
        base.OnEnterState();

        if( SVUIManager.Instance.CurrentHud )
        {
            // Without the includeInactive argument, only colliders on active objects are disabled
            // here, and only those are re-enabled on exit.
            Collider[] colliders = SVUIManager.Instance.CurrentHud.GetComponentsInChildren<Collider>();
            foreach( Collider collider in colliders )
                collider.enabled = false;
        }

        // The currency names come from database settings, and their displays are re-enabled after
        // the blanket disable so that they stay clickable.
        EnableDisplay((string)PelneVexDatabase.GetSetting("SoftCostCurrency"));
        EnableDisplay((string)PelneVexDatabase.GetSetting("HardCostCurrency"));

        if( targetMarket != null )
            AddListener( targetMarket );

		AddListener( Camera.main.GetComponent<SVRtsCameraController>() );		
		// The tween reset waits for the next Update instead of running during the state change.
		needsHudTween = true;
    }
    bool needsHudTween;
    public void Update()
	{
		if(needsHudTween){
			needsHudTween = false;
			HUDTween.RaiseReset(HUDTweenType.disperse);
		}
	}
    /// <summary>
    /// Does nothing if there is no HUD or it has no display for the resource.
    /// </summary>
    void EnableDisplay( string resourceName )
    {
        if(SVUIManager.Instance.CurrentHud != null)
        {
            SVHudResourceDisplay hudDisplay = SVUIManager.Instance.CurrentHud.GetHudDisplayForResourceName( resourceName );
            if( hudDisplay != null )
            {
                Collider[] colliders = hudDisplay.GetComponentsInChildren<Collider>();
                foreach( Collider collider in colliders )
                    collider.enabled = true;
            }
        }
    }

    public override void OnExitState()
    {
		HUDTween.RaiseTween( HUDTweenType.disperse);
        base.OnExitState();

        if( SVUIManager.Instance.CurrentHud )
        {
            Collider[] colliders = SVUIManager.Instance.CurrentHud.GetComponentsInChildren<Collider>();
            foreach( Collider collider in colliders )
                collider.enabled = true;
        }

        // This removes whatever targetMarket holds at exit time, so it should not change while the
        // state is active.
        if( targetMarket != null )
            RemoveListener( targetMarket );
		
		RemoveListener( Camera.main.GetComponent<SVRtsCameraController>() );
    }
}
