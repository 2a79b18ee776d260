using UnityEngine;

/// <summary>
/// The starter pack offer. The flags record (in the player's inventory flags) that a starter
/// pack, or the Kindle pack, was bought, so the offer is not shown again.
/// </summary>
public class StarterPackPanel : MonoBehaviour
{
	public const string DidBuyStarterPack = "DidBuyStarterPack";
	public const string DidBuyKindlePack = "DidBuyKindlePack";
}
