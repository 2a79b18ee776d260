/*
 * View model for one habitat level row in CritterCenterDialog; it exposes a heart per level
 * reached and that level's reward description key.
 */
using System;
using UnityEngine;

public class CritterHabitatLevelCell : ViewModelBase
{
    #region DATA
    [NonSerialized]
    public ProtoCritterHabitatLevel levelData;
    [NonSerialized]
    public int level;
    [NonSerialized]
    public CritterCenterDialog dialog;

    #endregion

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        base.Initialize( parent, models );
        // Null models pass this type check. On rejection every field keeps its default.
        if( models.Length < 2 
            || (!( models[0] is ProtoCritterHabitatLevel ) && models[0] != null) 
            || (!( models[1] is int ) && models[1] != null ) )
        {
            return;
        }

        levelData = models[0] as ProtoCritterHabitatLevel;
        // A zero-based index of 2 becomes level 3, which shows three hearts.
        level = (int)models[1] + 1; // Level being 0 based is confusing with abnormal logic. Starting at 1 feels more natural
        dialog = parent as CritterCenterDialog;
    }

    #region PROPERTIES
    public object[] Hearts
    {
        // A new array of null elements is built on each read, with its length equal to the level.
        get { return new object[level]; }
    }
    
    public string DescriptionKey
    {
        get { return levelData.rewardLocKey; }
    }
    #endregion
}
