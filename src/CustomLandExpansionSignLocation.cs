/*
 * Stores a land expansion id on a scene object; it has no logic.
 */
using UnityEngine;

public class CustomLandExpansionSignLocation : MonoBehaviour
{
	public string LandExpansionId;

}
