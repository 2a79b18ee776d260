/*
 * Stands for the local player under the fixed ID "me", takes its name from the social manager, and
 * saves the player's three strongest weekly challenge boosts.
 */
using System.Collections.Generic;
using System.Linq;

public class PlayerLeaderboardMember : BaseLeaderboardMember
{
    public const string ID = "me";

    public PlayerLeaderboardMember()
    {
        PlayerId = ID;
    }

    public PlayerLeaderboardMember(PlayerLeaderboardMember member) : base(member)
    {
    }

    public override string GetDisplayName()
    {
        return SocialManager.Instance.PlayerAsFriend.FarmName;
    }

    public override string GetPlayerImage()
    {
        return null;
    }

    public override BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blobData = base.GetBlobDataToSave();
        List<string> playerBoosts = GetPlayerBoosts();
        // GetPlayerBoosts pads the list to at least three entries, so indexes 0 to 2 always exist.
        blobData.Add("b", playerBoosts[0]);
        blobData.Add("b2", playerBoosts[1]);
        blobData.Add("b3", playerBoosts[2]);
        return blobData;
    }

    public override void RestoreFromBlobData(Dictionary<string, object> ht)
    {
        base.RestoreFromBlobData(ht);
		// The ID is forced back to "me" after restoring, so snapshot lookups still find the local
		// player.
		PlayerId = ID;
	}

    public static List<string> GetPlayerBoosts()
    {
        List<Boost> weeklyBoosts = BoostManager.GetActiveBoostsByGroupId("WeeklyChallenge_boostGroup");
        // Orders by loot-table drop multiplier, highest first, so the first three saved entries
        // are the strongest boosts.
        List<string> lootTableBoostIds = weeklyBoosts.OrderByDescending(i => i.Data.GetAnyModifierAmountByType(BoostModifierType.LootTableGroup_DropMultiplier)).Select(i => i.id).ToList();

        while (lootTableBoostIds.Count < 3)
        {
            lootTableBoostIds.Add(string.Empty);
        }

        return lootTableBoostIds;
    }
}
