
/// <summary>
/// A button that ends treasure hunting mode, unless no manager exists or
/// TreasureHuntingManager.IsFtueActive() reports true.
/// </summary>
public class TapToStopTreasureHunting : SVButtonAction
{
	protected override void PerformAction()
	{
		base.PerformAction();
		TreasureHuntingManager instance = TreasureHuntingManager.Instance;
		if (instance == null)
		{
			return;
		}
		if (!TreasureHuntingManager.IsFtueActive())
		{
			instance.StopTreasureHuntingMode();
		}
	}
}
