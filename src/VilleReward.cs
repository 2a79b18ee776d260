using System;
using System.Collections.Generic;

public class VilleReward : IReward
{
    public bool isInstallIncentive = false;

    public string ItemId
    {
        get
        {
            // FVCE rewards use the bare server id; rewards from other apps get their app key as a
            // prefix, such as "ABC_42".
            return (appKey == "FVCE") ? serverId : appKey + "_" + serverId;
        }
    }

    public int Quantity
    {
        get
        {
            // Install incentives report 0 through Quantity and GetAmount; the raw quantity stays
            // intact for ToDictionary.
            if (isInstallIncentive)
               return 0;
            return quantity;
        }
    }

    public int GetAmount()
    {
        return Quantity;
    }

    public string appKey { get; set; }
    public string senderAppKey { get; set; }
    public string serverId { get; set; }
    public int quantity { get; set; }
    public int weight { get; set; }

    /// <summary>
    /// Parse a reward data dictionary and create a VilleReward object. Returned object may be null. Caller is responsible to check for that.
    /// </summary>
    public static VilleReward FromJson(Dictionary<string, object> data, int weight = 0, string sender = "")
    {
        if (data == null)
        {
            return null;
        }

        VilleReward reward = new VilleReward
        {
            appKey = data.GetOrDefault("appKey", String.Empty),
            serverId = data.GetOrDefault("id", String.Empty),
            quantity = data.GetOrDefault("quantity", 0),
            weight = weight,
            senderAppKey = sender
        };

        // Rewards without an id or with a quantity of 0 or less are dropped as null.
        if (reward.serverId != String.Empty && reward.quantity > 0)
        {
            return reward;
        }
        return null;
    }

    /// <summary>
    /// Returns a dictionary representation of this VilleReward object.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        // Keys match those read by FromJson; weight, sender key and the install flag are not
        // written.
        return new Dictionary<string, object>() { {"appKey", appKey}, {"id", serverId}, {"quantity", quantity } };
    }
}
