/*
 * Holds one gather choice: item id, quantity and total soft-currency price, built by
 * HirableForager.
 */
using UnityEngine;

public class HirableForagerGatherOption
{
	public int Quantity;
	public int Cost;
	public string ItemName;

	public HirableForagerGatherOption(int inQuantity, int inCost,
	                                  string inItemName)
	{
		Quantity = inQuantity;
		Cost = inCost;
		ItemName = inItemName;
	}
}
