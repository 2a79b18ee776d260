// Stands in for the Unity Ads service's PlacementState: whether an ad placement has an ad to show.
namespace UnityEngine.Advertisements
{
	public enum PlacementState
	{
		Ready,
		NotAvailable,
		Disabled,
		Waiting,
		NoFill
	}
}
