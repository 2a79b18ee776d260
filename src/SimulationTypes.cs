/// <summary>
/// Small enums for simulation state and for choosing a transform part or vector axis.
/// </summary>
public enum SeafarerOfferStatus
{
    Available,
    Unavailable,
    Stale,
};

public enum StorageOverflowMode
{
    Abort,
    Discard,
    Ignore,
};

public enum TendType
{
    Default,
    Done,
    Doober,
    Introduce,
};

public enum ToolInteractionState
{
    /// <summary>
    /// unknown is the zero value, so a default state reads as unknown rather than inactive.
    /// </summary>
    unknown,
    inactive,
    idle,
    active,
};

public enum TouchDelegateType
{
    entity,
    hero,
};

public enum TransformComponent
{
    Position,
    Rotation,
    Scale,
};

public enum VectorComponent
{
    X,
    Y,
    Z,
};

public enum WorkshopCollectState
{
    Idle,
    Working,
    AllDone,
    WorkingAndSomeDone,
    Locked,
};
