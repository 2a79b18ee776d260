/*
 * Market entity kinds with explicit values, where Invalid is the only negative value, -1.
 */
namespace Legacy.Wellezo.Dravalin.MarketV2Entity
{
    public enum MarketV2EntityType
    {
        Invalid = -1,
        SocialGift = 0,
        SocialRequest = 1,
        InviteReward = 2,
        SocialBoost = 3
    }
}
