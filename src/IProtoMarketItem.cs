/*
 * Market-facing properties of a proto item: icon, costs, unlock level, visibility and buyability
 * expressions, ordering, instance and group limits, build output, sell price, prefab overrides and
 * expiry settings.
 */
using System.Collections.Generic;

public interface IProtoMarketItem
{
	string marketIcon
	{
		get;
		set;
	}
	
	/// <summary>
	/// Only purchaseCosts lacks a setter in this interface, so costs cannot be changed through it.
	/// </summary>
	KeyValuePair<string, int>[] purchaseCosts
	{
		get;
	}
	
	/// <summary>
	/// IProtoMultiStageBuilding declares the same levelUnlock property, so one class implementing
	/// both interfaces satisfies both with a single property.
	/// </summary>
	int levelUnlock
	{
		get;
		set;
	}
	
	bool showInMarket
	{
		get;
		set;
	}
	
	ProtoExpression visibleExpression
	{
		get;
		set;
	}
	
	ProtoExpression buyableExpression
	{
		get;
		set;
	}
	
	int marketPriority
	{
		get;
		set;
	}
	
	int maxInstances
	{
		get;
		set;
	}
	
	string groupName
	{
		get;
		set;
	}
	
	int groupLimit
	{
		get;
		set;
	}
	
	string buildItem
	{
		get;
		set;
	}
	
	int buildAmount
	{
		get;
		set;
	}
	
	int sellPrice
	{
		get;
		set;
	}
	
	bool suppressAvailabilityAlert
	{
		get;
		set;
	}
	
	int marketCategory
	{
		get;
		set;
	}
	
	int blobLoadLimit
	{
		get;
		set;
	}
	
	bool isGranted
	{
		get;
		set;
	}
	
	ProtoExpression customMarketPrefabExpression
	{
		get;
		set;
	}
	
	string customMarketPrefab
	{
		get;
		set;
	}
	
	ProtoExpression overrideMarketPrefabExpression
	{
		get;
		set;
	}
	
	string overrideMarketPrefab
	{
		get;
		set;
	}
	
	string cardDataProtoId
	{
		get;
		set;
	}

	ProtoExpression visibleEndtimeExpression
	{
		get;
		set;
	}
	
	string expiringTimeKey
	{
		get;
		set;
	}
	
	ProtoExpression expiringEndtimeExpression
	{
		get;
		set;
	}
	
	string lockedTextOverride
	{
		get;
		set;
	}
	
	bool peepSpawner
	{
		get;
		set;
	}
	
	string expiredDialogPath
	{
		get;
		set;
	}
	
	string backgroundColorOverride
	{
		get;
		set;
	}
	
	//Override the value for the purchaseCosts amount of a Proto by a ProtoExpression with the given payload object of custom keys.
	ProtoExpression purchaseCostAmountMultiplierExpression
	{
		get;
		set; 
	}
}
