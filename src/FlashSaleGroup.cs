/*
 * Groups in-app purchase cells into one array on a single component.
 */
using UnityEngine;

public class FlashSaleGroup : MonoBehaviour
{
	public InAppPurchaseCell[] inAppPurchaseCells;
}
