/// <summary>
/// A ViewModelBinder for use when the target view model is known ahead of time.
/// </summary>
public class UITargetViewModelBinder : ViewModelBinder
{
	public ViewModelBase TargetViewModel;

	/// <summary>
	/// The view model is assigned after the base Awake, so it replaces whatever the base set.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		_viewModel = TargetViewModel;
	}
}
