/*
 * Presents one quest task as a card in the phase dialog. Initialize expects exactly two models,
 * the task and its int position, and expects a `ThemedContentPhases_ProgressViewModel` parent.
 * Progress text, icon, completion and tooltips all defer to the parent's view of the selected
 * phase.
 */
using UnityEngine;

public class ThemedContentPhases_TaskCardViewModel : ViewModelBase
{
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // On a mismatch, Initialize returns before `base.Initialize`, so `_task` and
        // `_parentViewModel` stay unset.
        if (models.Length != 2 || !(models[0] is ProtoQuestTask))
        {
            return;
        }
        _task = models[0] as ProtoQuestTask;
        _index = (int)models[1];

        // The `as` cast gives null when the parent is any other view model type.
        _parentViewModel = parent as ThemedContentPhases_ProgressViewModel;

        base.Initialize(parent, models);
    }

    public string GetProgress
    {
        get
        {
            // Completed and locked phases show no progress text.
            if (_parentViewModel.IsSelectedPhaseComplete() || _parentViewModel.IsSelectedPhaseLocked)
            {
                return string.Empty;
            }
            // Progress is clamped to `amount`; for example, `runtimeProgress` 12 with `amount` 10
            // shows "10 / 10".
            return Mathf.Min(_task.runtimeProgress, _task.amount).ToString() + " / " + _task.amount.ToString();
        }
    }

    public string GetIcon
    {
        get
        {
            if (_parentViewModel.IsSelectedPhaseLocked)
            {
                return _lockedTaskIconName;
            }
            return _task.icon;
        }
    }

    public bool IsComplete
    {
        get
        {
            // A completed phase marks every card complete, whatever each task's own progress.
            if (_parentViewModel.IsSelectedPhaseComplete())
            {
                return true;
            }

            int progress = Mathf.Min(_task.runtimeProgress, _task.amount);
            return progress == _task.amount;
        }
    }

    public bool IsLocked
    {
        get
        {
            return _parentViewModel.IsSelectedPhaseLocked;
        }
    }

    public string GetTooltipTitleText
    {
        get
        {
            if (_parentViewModel.IsSelectedPhaseLocked)
            {
                return null;
            }
            // The task's description is looked up by its 1-based position, `_index + 1`.
            return _task.GetQuestTaskDescription(_index + 1);
        }
    }

    public string GetTooltipDescriptionText
    {
        get
        {
            if (_parentViewModel.IsSelectedPhaseLocked)
            {
                return null;
            }
            return _task.GetQuestTaskHint(_index + 1);
        }
    }

    /// <summary>
    /// Unity serializes this public field, so it is set on the component. Locked phases show this
    /// icon in place of the task's own.
    /// </summary>
    public string _lockedTaskIconName;

    private ProtoQuestTask _task;
    private int _index;
    private ThemedContentPhases_ProgressViewModel _parentViewModel;
}
