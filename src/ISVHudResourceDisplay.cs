using UnityEngine;

/// <summary>
/// Interface for an HUD element that displays resources
/// </summary>
public interface ISVHudResourceDisplay {
	
	/// <summary>
	/// Whether or not the element displays a particular resource
	/// </summary>
	bool DisplaysResource(string resourceName);

	/// <summary>
	/// Updates the container and any delta containers using the current and change values of a resource display
	/// </summary>
	void SetDisplayAmount(string resource, int totalAmount, int deltaAmount);
	
	/// <summary>
	/// The GameObject to use as an origin for doober flights
	/// </summary>
	GameObject GetDooberAnchor();
	
	/// <summary>
	/// Whether or not the GameObject is attached to the HUD
	/// </summary>
	bool IsNotOnHUD();
}
