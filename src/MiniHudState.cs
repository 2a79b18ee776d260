/*
 * Compact HUD state shown alongside dialogs. The HUD prefab comes from an override if one is set,
 * otherwise from a left or right prefab chosen by position. Update pops the state once it is on
 * top and no dialog remains open. Exiting restores the left position.
 */
using UnityEngine;

public class MiniHudState : SVGameState
{
    public enum MiniHudPosition
    {
        Left,
        Right,
    }

    public static MiniHudState Instance;
    MiniHudState.MiniHudPosition _position;

    bool needsHudTween;
    public GameObject rightHudPrefab;
    public GameObject overrideHudPrefab;
    
    public MiniHudState()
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

    // Change between left-hand and right-hand views while running (used if we create a fullscreen mini-game)
    public void SetPosition( MiniHudState.MiniHudPosition position, bool refreshHud = false )
    {
        // With refreshHud, the entry logic runs again so that GetHUDPrefab is re-read with the new
        // position.
        _position = position;
        if (refreshHud)
            this.OnEnterState();
    }

    protected override GameObject GetHUDPrefab()
    {
        if (overrideHudPrefab != null) return overrideHudPrefab;

        // Left falls back to the base HudPrefab.
        return (_position == MiniHudPosition.Right)
            ? rightHudPrefab
            : HudPrefab;
    }

    public override void OnEnterState()
    {
        base.OnEnterState();
        needsHudTween = true;

    }

    public void Update()
    {
        if(needsHudTween){
            needsHudTween = false;
            HUDTween.RaiseReset(HUDTweenType.disperse);
        }
        //if Dialog is GONE && stack is STILL InMiniHudMode => PopGameState();
        if( SVGameStateManager.Instance.CurrentState() == Instance && !SVUIManager.Instance.AnyOpenDialogs() )
        {
            // Popping here means the state ends on its own once every dialog has closed.
            SVGameStateManager.Instance.PopGameState( Instance );
            needsHudTween = true;
        }
    }

    public override void OnExitState()
    {
		HUDTween.RaiseTween( HUDTweenType.disperse);
        base.OnExitState();

        // Resetting to Left means the next entry starts from the default layout unless SetPosition
        // is called again.
        _position = MiniHudPosition.Left;
    }
}
