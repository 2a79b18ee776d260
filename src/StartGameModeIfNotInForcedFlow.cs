/*
 * Makes sure a game mode, named in param1 as "TreasureHuntingMode" or "PlayState", runs under the
 * ForcedQuestZaldeLin forced flow. If that flow is current with the mode in the stack, the step
 * just completes. If the mode itself is current, the flow is pushed on top. Otherwise the step
 * either steers the player to the map boat through a forced tap or pops states back to PlayState.
 * The treasure-hunting path completes only when the forced flow calls OnInteractDelegate.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class StartGameModeIfNotInForcedFlow : PelneVexActionController
{
    public string gameMode = string.Empty;
    public string gameObjectName;
    public GameObject go;
    /// <summary>
    /// Records whether the world arrow was shown, so ForceComplete knows whether to remove it.
    /// </summary>
    private bool addedArrow = false;

    public StartGameModeIfNotInForcedFlow(PelneVexAction data) : base(data)
    {
        gameMode = data.param1;
    }

    public override void Start()
    {
        //Check if we're in the right game mode
        SVGameState curGameState = null;

        // Any other mode name leaves curGameState null, and HandleNotComplete has no case for it.
        switch(gameMode)
        {
        case "TreasureHuntingMode":
            curGameState = TreasureHuntingMode.Instance;
            gameObjectName = "MapBoat_01";
            go = GameActionUtils.FindObjectByName(gameObjectName);
            break;
        case "PlayState":
            curGameState = PlayState.Instance;
            break;
        }

        // Already inside the forced flow with the wanted mode beneath it, so there is nothing to
        // do.
        if ((SVGameStateManager.Instance.CurrentState() == ForcedQuestZaldeLin.Instance) &&
            (SVGameStateManager.Instance.IsStateInStack(curGameState))) 
        {
            _isComplete = true;
            return;
        }
        else if (SVGameStateManager.Instance.CurrentState() == curGameState)
        {
            HandleComplete(gameMode);
        }
        else
        {
            HandleNotComplete(gameMode);
        }


        return; //End Of Function
    }

    private void HandleComplete(string gameMode)
    {
        // Pushing ForcedQuestZaldeLin on top of the active mode makes the first branch of Start
        // apply on a later run.
        SVGameStateManager.Instance.PushGameState(ForcedQuestZaldeLin.Instance);

        switch(gameMode)
        {
        case "TreasureHuntingMode":
            ForcedQuestZaldeLin.switchHud(gameMode);
            break;
        }

        _isComplete = true;
    }

    private void HandleNotComplete(string gameMode)
    {
        switch(gameMode)
        {
        case "TreasureHuntingMode":
            //start TreasureHuntingMode

            //move the camera to a reasonable distance and angle from the new boat
            Vector3 centerPos = new Vector3(0.0f, 0.0f, 0.0f);
            if (go != null)
            {
                centerPos += go.transform.position;
            }
            else
            {
                GameProtoActions.LogError("PanCameraAction could not find target game object: " + gameObjectName);
                // Clearing _hasStarted on failure marks the step as not started and leaves it
                // incomplete.
                _hasStarted = false;
                return;
            }

            float dist = SVRtsCameraController.GetNonNormalizedDistance(0.25f);

            // The camera pans, uninterrupted, to the boat at the distance GetNonNormalizedDistance
            // returns for 0.25.
            GameActionUtils.PanCameraUninterrupted(centerPos, dist, null, false, false);
            addedArrow = ShowWorldArrowAction.showArrow(gameObjectName, 0f, 0f, 0f, 0f,"tapxl");

            // Activates the forced flow in its "tap" phase on the boat. It also sets the flow's
            // static callback to OnInteractDelegate, which completes this step when called.
            ForcedQuestZaldeLin fqs = ForcedQuestZaldeLin.activateState();
            fqs.forcePhase("tap", gameObjectName, 0);
            ForcedQuestZaldeLin.callback = OnInteractDelegate;

            break;
        case "PlayState":
            PlayState playState = PlayState.Instance;

            //if play state is anywhere in the stack, we can pop back to it.
            if (SVGameStateManager.Instance.IsStateInStack(playState))
            {
                SVGameState state = SVGameStateManager.Instance.CurrentState();

                // Works down until PlayState is current. A TreasureHuntingMode state is left
                // through StopTreasureHuntingMode instead of a plain pop. For example, with
                // another state above TreasureHuntingMode above PlayState, the first pass pops and
                // the second calls the stop method.
                while (playState != state)
                {
                    if (state is TreasureHuntingMode)
                    {
                        TreasureHuntingManager.Instance.StopTreasureHuntingMode();
                    }
                    else
                    {
                        SVGameStateManager.Instance.PopGameState();
                    }
                    state = SVGameStateManager.Instance.CurrentState();

                }
            }
            else //if not, that shouldn't happen.
            {
                // The step still completes after this error.
                GameProtoActions.LogError("PlayState not in GameState Stack!");
            }
            _isComplete = true;
            break;
        }
    }

    public override void ForceComplete()
    {
        base.ForceComplete();

        // The arrow is removed only if this step started and actually showed it.
        if (_hasStarted && addedArrow)
        {
            BouncyArrow.RemoveArrow();
        }
    }

    public void OnInteractDelegate()
    {
        _isComplete = true;
    }
}
