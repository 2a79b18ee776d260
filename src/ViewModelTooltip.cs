using UnityEngine;
using System;

/**
 * Tooltip class for Tooltips that use the view model framework
 * */
public class ViewModelTooltip : TTTooltip
{
  public ViewModelBase viewModel;

  private object[] _models;
  private ViewModelBase _parent;
  private GameObject _prefab;

  public bool Equals(GameObject prefab, GameObject target, ViewModelBase parent, object[] models)
  {
    // Models are compared by reference, element by element; a null models array throws here.
    if (_prefab != prefab || Target != target || _parent != parent || models.Length != _models.Length)
    {
      return false;
    }

    for (int i = 0; i < models.Length; i++)
    {
      if (models[i] != _models[i])
      {
        return false;
      }
    }

    return true;
  }

  public void Setup(GameObject prefab, GameObject target, ViewModelBase Parent, object[] models)
  {
    _prefab = prefab;
    Target = target;
    // Raises the depths of the current active tooltip, which AddTooltip has set to this one before
    // calling Setup.
    SVTooltip._currentActiveTooltip.AdjustDialogPanelDepths(100);

    // Store refs in case models and/or parent change before initialization occurs (and to keep order congruent with visibility)
    _parent = Parent;
    _models = models;

    viewModel.Initialize(Parent, models);
  }

  /**
   * Set or update the models for the view model hierarchy.
   */
  public void UpdateModels(object[] models)
  {
    viewModel.UpdateModels(models);
  }

  /**
   * Show a tooltip (existing or new)
   * @param target The GameObject underneath the tooltip. This is NOT the tooltip itself.
   * @param prefab The tooltip prefab.
   * @param parent Parent of the view model hierarchy
   * @param models The first model for the view model heirarchy.
   */
  public static SVTooltip AddTooltip(GameObject target, GameObject prefab, ViewModelBase parent, object[] models)
  {
    if (target == null || prefab == null)
    {
      return null;
    }

    // Same prefab, target, parent and models reuse the open tooltip; anything else destroys it
    // before a new one is made.
    if (SVTooltip._currentActiveTooltip != null)
    {
      ViewModelTooltip viewModelTooltip = SVTooltip._currentActiveTooltip as ViewModelTooltip;
      if (viewModelTooltip != null && viewModelTooltip.Equals(prefab, target, parent, models))
      {
        SVTooltip._currentActiveTooltip.Show();
        return SVTooltip._currentActiveTooltip;
      }

      SVTooltip._currentActiveTooltip.Destroy();
    }

    SVTooltip._currentActiveTooltip = SVUIManager.Instance.CreateUIElement<SVTooltip>(prefab);

    ViewModelTooltip vmt = SVTooltip._currentActiveTooltip as ViewModelTooltip;
    if (vmt != null)
    {
      vmt.Setup(prefab, target, parent, models);
    }
    else
    {
      // A prefab without a ViewModelTooltip still becomes the active tooltip; it is only logged
      // and not set up.
      string summary = "ViewModelTooltip.AddTooltip not a ViewModelTooltip";
      SVDebugLog.SplunkLog(summary, string.Empty, string.Empty);
      }

    return SVTooltip._currentActiveTooltip;
  }
}
