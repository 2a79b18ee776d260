/// <summary>
/// Three alliance launch states, valued 0 to 2 in declared order, so HiddenForAppleCert is the
/// default.
/// </summary>
public enum AllianceLaunchStatus
{
	HiddenForAppleCert,
	ShowComingSoonMessage,
	FeatureComplete
}
