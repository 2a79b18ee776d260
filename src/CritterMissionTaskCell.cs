/*
 * View model for one mission task row in CritterCenterDialog; it exposes progress against the
 * required amount and the visual of the critter named by the task's second parameter.
 */
using System;
using UnityEngine;

public class CritterMissionTaskCell : ViewModelBase
{
    #region DATA

    [NonSerialized]
    public ProtoQuestTask task;

    [NonSerialized]
    public CritterCenterDialog dialog;

    #endregion

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        base.Initialize( parent, models );
        if( models.Length < 1 || (!( models[0] is ProtoQuestTask ) && models[0] != null ) )
        {
            return;
        }

        task = models[0] as ProtoQuestTask;
        dialog = parent as CritterCenterDialog;
    }


    #region PROPERTIES

    public bool IsComplete
    {
        // The task counts as complete once progress reaches or passes the amount, so both 5 of 5
        // and 6 of 5 are complete.
        get { return task.runtimeProgress >= task.amount; }
    }

    public int Progress
    {
        get { return task.runtimeProgress; }
    }

    public int Required
    {
        get { return task.amount; }
    }

    public string Visual
    {
        get
        {
            // param2 is looked up as a critter id.
            ProtoCritter critter = PelneVexDatabase.GetDataByTypeAndId<ProtoCritter>( task.param2 );
            return critter.visualUI;
        }
    }
    #endregion

    public void Select()
    {
    }
}
