/*
 * A construction stage finished by using a tool on it. While the stage is unlocked, no tool
 * interaction is running, the player is not visiting and showCompletedPick is set, UpdatePick
 * keeps a checkmark pick above the object. Tapping enters interaction mode for ToolType and hides
 * the pick until toolCallback clears the end callback. Applying the matching tool through
 * OnInteract(string) completes the stage, and level-ups, pollution changes and activation refresh
 * the pick.
 */
using UnityEngine;


using AnimationOrTween;

public class SwipeConstructionStage : ConstructionStage, IToolInteractDelegate, IPollutableCallbacks
{
    [SerializeField]
    AnimationClip completedPickAnimation;

    public bool showCompletedPick = true;
    public string ToolType = "FairyQueenWand_01";

    private SVGuitarPick _guitarPick;

    private string completedPickIconName = "icn-checkmark-001";

    /// <summary>
    /// Saves under "tap", the same name TapConstructionStage uses.
    /// </summary>
    protected override string saveName
    {
        get { return "tap"; }
    }

    private void Awake()
    {
        SVLevelManager.LevelUp += OnLevelUp;
    }

    private void OnDestroy()
    {
        SVLevelManager.LevelUp -= OnLevelUp;
    }

    private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        UpdatePick();
    }

    public void OnPolluteChange(bool isPollute)
    {
        if(Unlocked)
        {
            UpdatePick();
        }
    }

    protected override void ActiveUpdate()
    {
    }

    protected override void OnActivated()
    {
        UpdatePick();
    }

    public override void Setup(IProtoMultiStageBuilding protoData)
    {
    }

    public override void OnInteract()
    {
        if(Unlocked)
        {
            // The end callback is set after entering interaction mode and before UpdatePick, so
            // the refresh sees it and removes the pick while the tool is in use.
            ToolInteractController.Instance.EnterInteractionMode(ToolType, 0, gameObject);
            ToolInteractController.Instance.EndInteractionCallback = toolCallback;
        }
        UpdatePick();
    }   

    void toolCallback(bool success)
    {
        // Cleared first so UpdatePick can show the pick again when the stage is still unfinished.
        ToolInteractController.Instance.EndInteractionCallback = null;
        if (!IsComplete)
        {
            UpdatePick();
        }
    }

    public bool OnInteract(string tool)
    {
        // Completes only for the configured tool, yet returns true for any tool.
        if(ToolType.CompareTo(tool)==0)
        {
            ObstacleStage.ObstacleStageCompleteTapped();
            Complete();
        }
        return true;
    }

    private void UpdatePick()
    {
        bool showPick = Unlocked && ToolInteractController.Instance.EndInteractionCallback==null && !SVGameManager.VisitMode && showCompletedPick;
        if (showPick)
        {
            // spawn if hasn't been spawned
            if (_guitarPick == null)
            {
                // A FastFinish component, if present, sets the pick's height offset.
                float yOffset = 0f;
                FastFinish fastfinish = gameObject.GetComponent<FastFinish>();
                if (null != fastfinish)
                {
                    yOffset = fastfinish.YOffset;
                }
                var manager = SVGuitarPickManager.Instance;
                var newPick = manager.SpawnPick(gameObject.transform,  yOffset, completedPickIconName);
                newPick.IconAnimationClip = completedPickAnimation;
                _guitarPick = newPick;
                _guitarPick.ClickHandler += OnInteract;
            }
        }
        else
        {
            // remove if exists
            if (_guitarPick != null)
            {
                _guitarPick.ClickHandler -= OnInteract;
                _guitarPick.Remove();
                _guitarPick = null;
            }
        }
    }

    private void Complete()
    {
        if (_guitarPick != null)
        {
            _guitarPick.ClickHandler -= OnInteract;
            _guitarPick.Remove();
            _guitarPick = null;
        }
        CompleteStage();
    }
}
