/*
 * Decides whether this doober target, by its id, should receive a given item. Challenge points and
 * event tokens each go to one fixed target, and mastery seals go to the mastery target. Other
 * items go to the silo or the barn, depending on whether the silo is built and on the item's
 * storage flags.
 */
using System;

using UnityEngine;

public class FarmDooberTarget : SVDooberTarget
{
    protected override bool IsTargetForItem(string itemName)
    {
	ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
	// Items with no proto data never match any target.
	if(data == null) return false;

	if(itemName.Equals("Weekly_Challenge_Points"))
	{
	    return (id == "WeeklyChallenge_1") ? true : false;
	}

	if(itemName.Equals("Event001_Event_Board_Token"))
	{
	    return (id == "Event_Board_Token") ? true : false;
	}

	if(id == "barn")
	{
	    // Once the silo exists, the barn refuses items flagged for the silo and items not flagged
	    // for the barn.
	    if(SiloManager.Instance.isSiloBuilt() && (data.showInSilo || !data.showInBarn)) return false;
	    if(itemName.EndsWith("MasterySeal")) return false;
	    return true;
	}
	else if(id == "silo")
	{
	    return (SiloManager.Instance.isSiloBuilt() && data.showInSilo);
	}
	else if(id == "mastery")
	{
	    return itemName.EndsWith("MasterySeal");
	}
	return false;
    }
}
