/// <summary>
/// Tells view bindings whether a ruin is still locked by player level, and refreshes that value on
/// every level-up event after Initialize has stored the ruin.
/// </summary>
public class RuinViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	private ProtoRuin _ruin;

	public RuinViewModel()
	{
	}

	public override void Initialize( ViewModelBase parent, params object[] models )
	{
		base.Initialize( parent, models );
		// Accepts only exactly one model that is a ProtoRuin or null; any other shape returns
		// early, with no ruin stored and no level-up subscription.
		if( models.Length != REQUIRED_ARGUMENT_COUNT || !( models[ 0 ] is ProtoRuin || models[ 0 ] == null ) )
		{
			return;
		}
		_ruin = models[ 0 ] as ProtoRuin;
		SVLevelManager.LevelUp += OnLevelUp;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
		SVLevelManager.LevelUp -= OnLevelUp;
	}

	public bool isLevelLocked
	{
		get
		{
			// Example: level 4 with levelUnlock 5 gives true; from level 5 on it gives false.
			return SVLevelManager.Instance.Level < _ruin.levelUnlock;
		}
	}

	public void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		NotifyPropertyChanged ("isLevelLocked");
	}
}
