/*
 * A construction stage finished by a single interaction. UpdatePick spawns a checkmark pick over
 * the object while the stage is active and unlocked, unless hidePick is set or the player is
 * visiting, and removes it otherwise. Level-ups and activation trigger the refresh, and OnInteract
 * completes the stage at once.
 */
using UnityEngine;


using AnimationOrTween;

public class TapConstructionStage : ConstructionStage
{
    [SerializeField]
    AnimationClip completedPickAnimation;

    public bool hidePick;

    private SVGuitarPick _guitarPick;

    private string completedPickIconName = "icn-checkmark-001";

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

    protected override void ActiveUpdate()
    {
    }

    protected override void OnActivated()
    {
        // Unity's overloaded null check skips the refresh once the object has been destroyed.
        if(gameObject!=null)
            UpdatePick();
    }

    private void UpdatePick()
    {
        bool showPick = (IsActive && Unlocked);
        if (showPick && _guitarPick == null)
        {
            // spawn if hasn't been spawned
            float yOffset = 0f;
            // A FastFinish component, if present, sets the pick's height offset.
            FastFinish fastfinish = gameObject.GetComponent<FastFinish>();
            if (null != fastfinish)
            {
                yOffset = fastfinish.YOffset;
            }
            var manager = SVGuitarPickManager.Instance;
            if(!hidePick && !SVGameManager.VisitMode)
            {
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

    public override void Setup(IProtoMultiStageBuilding protoData)
    {
    }

    public override void OnInteract()
    {
        // Completes without checking whether the stage is unlocked.
        Complete();
    }

    private void Complete()
    {
        // The pick is unhooked and removed before CompleteStage runs.
        if (_guitarPick != null)
        {
            _guitarPick.ClickHandler -= OnInteract;
            _guitarPick.Remove();
        }
        CompleteStage();
    }
}
