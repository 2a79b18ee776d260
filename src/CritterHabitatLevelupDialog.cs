/*
 * View model for the habitat level-up dialog. It holds the habitat, the new level's data and the
 * level number, and exposes one heart per habitat level plus the reward description. For the
 * visual it shows either the level's reward icon or the critter that this level unlocks.
 */
using System;
using UnityEngine;

public class CritterHabitatLevelupDialog : ViewModelBase
{
    #region DATA
    [NonSerialized]
    public ProtoCritterHabitat habitat;
    [NonSerialized]
    public ProtoCritterHabitatLevel levelData;
    [NonSerialized]
    public int level;
    #endregion

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        base.Initialize( parent, models );
        // All three models are required. A null is accepted in any position, but every non-null
        // model must have the expected type.
        if( models.Length < 3 
            || (!( models[0] is ProtoCritterHabitat ) && models[0] != null)
            || (!( models[1] is ProtoCritterHabitatLevel ) && models[1] != null)
            || (!( models[2] is int ) && models[2] != null) )
        {
            return;
        }

        habitat = models[0] as ProtoCritterHabitat;
        levelData = models[1] as ProtoCritterHabitatLevel;
        // The level is stored as passed. CritterVisual subtracts one from it, and
        // CritterLevelupHeartCell compares its own 1-based level against it.
        level = (int)models[2];
    }

    #region PROPERTIES
    public object[] Hearts
    {
        // The heart count covers every level of the habitat, not just the levels reached; each
        // heart cell decides whether it is filled.
        get { return new object[habitat.levels.Length]; }
    }
    
    public string DescriptionKey
    {
        get { return levelData.rewardLocKey; }
    }

    public int Level
    {
        get { return level; }
    }


    public Legacy.Wellezo.Dravalin.ZLocalization.ILocalizerToken HabitatLocToke
    {
        get { return habitat.GetItemNameToken( 1 ); }
    }

    /// <summary>
    /// Some critter habitat levels award an item shown by an icon.
    /// </summary>
    public bool ShowIcon
    {
        get { return !String.IsNullOrEmpty(levelData.rewardIcon); }
    }

    public string Icon
    {
        get { return levelData.rewardIcon; }
    }

    public bool ShowCritterVisual
    {
        // The reward icon takes priority. The critter visual shows only when there is no icon and
        // the level unlocks a critter.
        get { return !ShowIcon && !String.IsNullOrEmpty(CritterVisual); }
    }

    public string CritterVisual
    {
        get
        {
            // One is subtracted here to turn the level into the zero-based index the habitat uses.
            ProtoCritter critter = habitat.GetCritterUnlockedWithLevel( level - 1 );
            if( critter == null ) { return null; }
            return critter.visualUI;
        }
    }

    #endregion

    
}
