/*
 * Stage that finishes when the player applies the right tool. A tap opens tool interaction mode
 * for the first cost of recipe 0 and raises ObjectToolTap. OnInteract, reached through
 * StagesManager, checks the tool name and the currency inventory, deducts the cost, raises
 * ObjectToolCompleteTap, adds progress and completes the stage. Static events let listeners such
 * as ToolInteractController react without holding a reference to the stage.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

[RequireComponent(typeof(SVDataScript))]
public class ObjectToolInteractStage:ObjectStage, IToolInteractDelegate
{
	public delegate void ObjectToolTappedHandler(ProtoMill interactData);
	public static event ObjectToolTappedHandler ObjectToolTap;
	public static void ObjectToolTapped(ProtoMill interactData) 
	{
		if(ObjectToolTap != null)
		{
			ObjectToolTap(interactData);
		}
	}
	
	public delegate void ObjectToolCompleteTappedHandler(ProtoMill interactData, int recipeIndex);
	public static event ObjectToolCompleteTappedHandler ObjectToolCompleteTap;
	public static void ObjectToolCompleteTapped(ProtoMill interactData, int recipeIndex) 
	{
		if(ObjectToolCompleteTap != null)
		{
			ObjectToolCompleteTap(interactData, recipeIndex);
		}
	}
	
	protected override string saveName
	{
		get{return "ToolInteract";}
	}
	
	public override bool OnTap()
	{
		int recipeIndex = 0;
		ProtoMillRecipe recipe = ProtoData.recipeList[recipeIndex];
		// The first cost entry gives the tool name and required amount; the target is the parent
		// game object, which is the object whose StagesManager created this stage.
		ToolInteractController.Instance.EnterInteractionMode(recipe.costs[0].Key, recipe.costs[0].Value, gameObject.transform.parent.gameObject);	
		
		ObjectToolTapped(ProtoData);
		
		return true;
	}
	
	public bool OnInteract(string tool)
	{
	    int recipeIndex = 0;
		ProtoMillRecipe recipe = ProtoData.recipeList[recipeIndex];
		
		if(this.IsActive)
		{	
			// A different tool leaves the stage untouched but still returns true, as does an
			// inactive stage; false comes only from failed payment.
			if(recipe.costs[0].Key.CompareTo(tool) == 0)
			{
				SVPlayer player = SVPlayer.Instance;
				SVInventory currency = player.GetInventory("currency");
				
	            Dictionary<string, int> requiredItems = new Dictionary<string, int>();
	            requiredItems[recipe.costs[0].Key] = recipe.costs[0].Value;

				if(CheckPayment(currency, requiredItems))
				{	
					InventoryHelper.DeductRequirements(requiredItems, currency, "ToolInteract", 0, null);
				
					// The complete event fires before CompleteStage, which destroys this object
					// and makes the manager switch stages.
					ObjectToolCompleteTapped(ProtoData, recipeIndex);
				    InventoryHelper.AddProgress(1);
				
					CompleteStage();
					return true;
				}
				else
				{
					return false;
				}
			}
			
			return true;
		}
		else
		{
			return true;
		}
	}
	
	private bool CheckPayment(SVInventory currency, Dictionary<string, int> requiredItems)
    {
        // When items are short, a toast names only the first missing item and the loop then
        // breaks.
        if (!InventoryHelper.CheckItems(requiredItems, currency))
        {
            Dictionary<string, int> remainder = InventoryHelper.GetRemainingItems(requiredItems, currency);

            foreach(var k in remainder.Keys)
            {
                ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(k.ToStringInvariant());
                string hint = ProtoExtensions.GetHintText(data, null);
                object[] text_args = { "itemName", data.GetItemNameToken(2) };
                ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "NeedMoreItems", text_args) + "\n" + hint, 5f, data.icon);

                break;
            }

            return false;
        }
        return true;
    }
	
	private ProtoMill ProtoData
	{
		get{
			if(base.ProtoData != null)
			{
				return base.ProtoData;
			}
			
			return null;
		}
	}
}
