/// <summary>
/// Enums for social daily bonus rewards and help requests.
/// </summary>
public enum SocialDailyBonusRewardType
{
    GrandPrize,
    Rare,
    Coins,
    Craft,
    MillOutput,
};

public enum SocialHelpButtonState
{
    None,
    All,
    Club,
    Requested,
    Fulfilled,
};

public enum SocialHelpRequestState
{
    Requested,
    Fulfilled,
    Expired,
};

public enum SocialHelpRequestType
{
    /// <summary>
    /// Unlike SocialHelpButtonState, None is last here with value 2, while All is 0.
    /// </summary>
    All,
    Club,
    None,
};
