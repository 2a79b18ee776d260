/*
 * View model for the card that announces a new critter. Clicks are ignored until ClickDelay has
 * passed since Initialize; after that a click closes the SVDialog. When the card is destroyed, the
 * habitat's runtime object is told that the card closed.
 */
using System;
using UnityEngine;

public class CritterNewCard : ViewModelBase
{
    #region DATA
    [NonSerialized]
    public ProtoCritter critter;
    [NonSerialized]
    public ProtoCritterHabitat habitat;
    
    public float ClickDelay;
    private float _allowClickTime;
    #endregion

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        base.Initialize( parent, models );
        // Unlike the other cells, null models are rejected here, because both type checks fail on
        // null.
        if( models.Length < 2 
            || !( models[0] is ProtoCritter )
            || !( models[1] is ProtoCritterHabitat ) )
        {
            return;
        }

        critter = models[0] as ProtoCritter;
        habitat = models[1] as ProtoCritterHabitat;
        // With Time.time at 10 and a ClickDelay of 0.5, clicks are accepted from 10.5 onward.
        _allowClickTime = Time.time + ClickDelay;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // This reads habitat.id, so Initialize must have accepted its models before the card is
        // destroyed.
        CritterHabitat critterHabitat = CritterHabitat.GetById( habitat.id );
        critterHabitat.onCritterNewCardClosed();
    }

    #region PROPERTIES
    public string HabitatId
    {
        get { return habitat.id; }
    }

    public string Visual
    {
        get { return critter.visualUI; }
    }
    
    public string VisualBackground
    {
        get { return critter.visualUIBackground; }
    }
    
    public string Name
    {
        get { return critter.GetItemName(); }
    }

    public ProtoCritter.RARITY Rarity
    {
        get { return critter.rarity; }
    }

    public string CritterSound
    {
        // The sound name is "snd" followed by the critter id.
        get { return "snd" + critter.id; }
    }
    #endregion

    #region Interaction
    public void OnClick()
    {
        if( Time.time >= _allowClickTime )
        {
            SVDialog dialog = GetComponent < SVDialog >();
            dialog.CloseDialog();
        }
    }
    #endregion
}
