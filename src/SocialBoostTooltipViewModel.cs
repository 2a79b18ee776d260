using UnityEngine;

/// <summary>
/// A view model for tooltips for Social Boost items/slots.
/// We shouldn't be showing boosts in the HUD without a tooltip.
/// </summary>
public class SocialBoostTooltipViewModel : DynamicBoostConfigViewModel
{
	// TIME REMAINING
	[Observe(ObserveFrequency.Second)]
	public int TimeLeft { get { return (_boostConfig != null) ? _boostConfig.GetRemainingDuration() : 0; } }

}
