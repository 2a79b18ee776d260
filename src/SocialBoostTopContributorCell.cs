/// <summary>
/// A view/view model for the contributor cell in the dialog.
/// e.g. bg name 
/// </summary>
public class SocialBoostTopContributorCell : ViewModelBase
{
	/// <summary>
	/// Our model.
	/// </summary>
	private SocialBoostTopContributorModel _model;

	/// <summary>
	/// track our index in case we have the same count and want to
	/// fake the position some.
	/// </summary>
	private int _index;

	/// <summary>
	/// Initialize and return known data in the models list
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// allow the base to initialize
		base.Initialize(parent, models);

		// if no model, bail!
		if (models.Length < 1 || !(models[0] is SocialBoostTopContributorModel))
		{
			return;
		}

		// save off the model
		_model = models[0] as SocialBoostTopContributorModel;
		// The second model entry must be a boxed int index; a missing entry throws here.
		_index = (int)models[1];


		// make sure we're up to date
		NotifyAllPropertiesChanged();
	}

	// USER ID
	public string Pid { get { return _model.Pid; } }

	// NAME
	public string FarmName { get { return _model.Friend.FarmName; } }

	// USER REFERENCE
	public Friend FriendObj { get { return _model.Friend; } }

	// FLAG FOR ME
	public bool IsMe { get { return (_model.Pid == SVGameManager.PlayerID.ToString()); } }

	// RANK 1 of 50
	public int Rank { get { return (_index + 1); } }

	// COUNT
	public int Count { get { return _model.Count; } }

	/// <summary>
	/// Is the level locked on this item
	/// </summary>
	public bool LevelLocked { get { return ((Count == 0) && ((_model.Friend != null) ? (_model.Friend.Level < LevelLock) : true)); } }


	/// <summary>
	/// What is the level cutoff for showing for free
	/// </summary>
	public int LevelLock { get { return SocialBoostManager.Instance.Data.levelLock; } }
}
