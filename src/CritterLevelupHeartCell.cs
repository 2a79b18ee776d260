/*
 * View model for one heart in the level-up dialog; it reports whether its level has been reached.
 */
using System;
using UnityEngine;

public class CritterLevelupHeartCell : ViewModelBase
{
    #region DATA
    [NonSerialized]
    public CritterHabitatLevelupDialog dialog;
    [NonSerialized]
    public int level;
    #endregion

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        base.Initialize( parent, models );
        if( models.Length < 2 || (!( models[1] is int ) && models[1] != null) )
        {
            return;
        }

        // Index 0 becomes level 1. With a dialog level of 2, the hearts at indexes 0 and 1 report
        // as past.
        level = (int)models[1] + 1; // Level being 0 based is confusing with abnormal logic. Starting at 1 feels more natural
        dialog = parent as CritterHabitatLevelupDialog;
    }

    #region PROPERTIES
    public bool IsPastLevel
    {
        // The dialog comes from the parent cast, so it is null when the parent is not a
        // CritterHabitatLevelupDialog.
        get { return dialog.level >= level; }
    }
    #endregion
}
