/*
 * View model for one heart in CritterCenterDialog, holding a level's data and its index.
 */
using System;
using UnityEngine;

public class CritterLevelHeartCell : ViewModelBase
{
    #region DATA
    [NonSerialized]
    public ProtoCritterHabitatLevel level;

    [NonSerialized]
    public CritterCenterDialog dialog;

    [NonSerialized]
    public int levelIndex;
    #endregion

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        base.Initialize( parent, models );
        // Only the first model's type is checked. The second is cast straight to int, so it must
        // be a boxed int.
        if( models.Length < 2 || (!( models[0] is ProtoCritterHabitatLevel ) && models[0] != null) )
        {
            return;
        }

        level = models[0] as ProtoCritterHabitatLevel;
        levelIndex = (int)models[1];
        dialog = parent as CritterCenterDialog;
    }
}
