/*
 * View model for one reward row in CritterCenterDialog, showing a quest reward's item icon and
 * amount.
 */
using System;
using UnityEngine;

public class CritterRewardCell : ViewModelBase
{
    #region DATA

    [NonSerialized]
    public ProtoQuestReward reward;

    [NonSerialized]
    public CritterCenterDialog dialog;

    #endregion

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        base.Initialize( parent, models );
        
        // A null model passes this check, and then reward stays null.
        if( models.Length < 1 || (!( models[0] is ProtoQuestReward ) && models[0] != null) )
        {
            return;
        }

        reward = models[0] as ProtoQuestReward;
        dialog = parent as CritterCenterDialog;
    }

    #region PROPERTIES
    public string Icon
    {
        get
        {
            // The icon is looked up in the database on every read, by the reward's item id.
            ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>( reward.item );
            return item.icon;
        }
    }

    public int Count
    {
        get { return reward.amount; }
    }
    #endregion
}
