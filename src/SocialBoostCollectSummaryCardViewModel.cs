/// <summary>
/// Wraps a BoostConfig in a model for a summary card; the card's view model unwraps it and hands
/// the config to the shared boost config setup.
/// </summary>
public class SocialBoostCollectSummaryCardModel
{
	public BoostConfig config;

	public SocialBoostCollectSummaryCardModel(BoostConfig inConfig)
	{
		config = inConfig;
	}
}

public class SocialBoostCollectSummaryCardViewModel : DynamicBoostConfigViewModel
{
	private SocialBoostCollectSummaryCardModel model;

	public SocialBoostCollectSummaryCardViewModel() { }

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if (models.Length < 1 || (!(models [0] is SocialBoostCollectSummaryCardModel) && models [0] != null))
		{
			return;
		}
		model = models [0] as SocialBoostCollectSummaryCardModel;
		// A null model passes null on, which the base accepts and leaves without a config.
		base.Initialize(parent, model != null ? model.config : null);
	}
}
