using UnityEngine;

/// <summary>
/// Sample view model used for a dialog with multiple labels.
/// Usage:
/// MultilineViewModel mvm = DialogManager.Instance.OpenCustomDialog<MultilineViewModel>();
/// mvm.Initialize(null, line1Model, line2Model);
/// </summary>
public class MultilineViewModel : ViewModelBase
{
	/// <summary>
	/// provides indexed access to the LabelModels owned by this viewmodel
	/// </summary>
	public LabelModel[] LabelModels { get; private set; }

	/// <summary>
	/// calls base code, set's the LabelModels
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		UpdateModels(models);
	}

	/// <summary>
	/// performs initial setup for the dialog
	/// </summary>
	public override void UpdateModels(params object[] models)
	{
		// init the labels
		LabelModels = new LabelModel[models.Length];
		// A non-LabelModel entry is logged but still stored as null, so LabelModels always has
		// exactly one slot per passed model and indexes line up with the arguments.
		for (int index = 0; index < models.Length; ++index)
		{
			LabelModel model = models[index] as LabelModel;
			if (model == null)
			{
				string message = "MultilineViewModel.Initialize model_index=" + index + " NOT LabelModel";
				SVDebugLog.SplunkLog(message, string.Empty, string.Empty);
			}
			LabelModels[index] = model;
		}
		
		// Raised once after the whole array is rebuilt, so bound views never see a partly filled
		// array.
		NotifyPropertyChanged("LabelModels");
	}
}
