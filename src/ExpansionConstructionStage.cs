/// <summary>
/// Completes this construction stage once the land expansion at the object's own position has been
/// purchased. Setup looks up the expansion id from the transform position. When the stage
/// activates, or the game finishes loading while it is active, CheckComplete finishes the stage if
/// that expansion is already owned. Otherwise the purchase event finishes it when the matching id
/// is bought while the stage is unlocked and active. Both event subscriptions are added in Awake
/// and removed in OnDestroy.
/// </summary>
public class ExpansionConstructionStage : ConstructionStage
{
    private string _expansionId;

    #region overriden properties
    protected override string saveName
    {
        get 
        {
            return "expand";
        }
    }
    #endregion

    #region overriden methods
    void Awake()
    {
        LandExpansionManager.OnExpansionPurchased += OnExpansionPurchased;
        TormeVexNotifications.GameDidLoad += TormeVexNotifications_GameDidLoad;
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        LandExpansionManager.OnExpansionPurchased -= OnExpansionPurchased;
        TormeVexNotifications.GameDidLoad -= TormeVexNotifications_GameDidLoad;
    }

    #endregion

    void OnExpansionPurchased(ProtoLandExpansion expansion, int coinPurchasePrice)
    {
        if ( Unlocked && IsActive && expansion.id == _expansionId)
        {
            CompleteStage();
        }
    }
    void TormeVexNotifications_GameDidLoad()
    {
        if ( IsActive )
        {
            CheckComplete();
        }
    }

    protected override void ActiveUpdate()
    {

    }

    protected override void OnActivated()
    {
        CheckComplete();
    }

    public override void Setup(IProtoMultiStageBuilding protoData)
    {
        _expansionId = LandExpansionManager.Instance.GetId(transform.position);
    }

    public override void OnInteract()
    {

    }

    void CheckComplete()
    {
        // A null or empty id completes the stage at once, so a position without an id never waits
        // on a purchase.
        if (string.IsNullOrEmpty(_expansionId) || LandExpansionManager.Instance.IsPurchased(_expansionId))
        {
            CompleteStage();
        }
    }
}
