/*
 * Static helpers that take the player to game content. The lowercase methods take
 * (ProtoExpressionEvalContext, object[]), check their argument count, cast the positional
 * arguments and hand off to managers or to the PascalCase helpers. GotoCrafting opens the crafting
 * dialog only after every lookup succeeds. The land and building helpers pan the camera and act in
 * its completion callback, and FindObjectByName resolves plain or slash-separated hierarchy names.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GameActionUtils
{
	/// <summary>
	/// Separates hierarchy levels in the names given to FindObjectByName and isValidPath.
	/// </summary>
	public const string ELEMENT_PATH_DELIMITER = "/";
	public static object gotoCrafting(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoCrafting", args, "itemId");
		string itemId = (string)args[0];
		GotoCrafting(itemId, null);
		// Returns true even when GotoCrafting stops early because a lookup failed.
		return true;
	}
	
	/// <summary>
	/// The three managers, the item, its nonempty location set and the matching WorkshopCollect
	/// must all be found; otherwise it returns without calling callback or opening anything. When
	/// everything is found, callback runs before the dialog opens.
	/// </summary>
	public static void GotoCrafting(string itemId, Action callback)
	{	
		CraftingManager craftingManager = CraftingManager.Instance;
		if(craftingManager == null)
		{
			return;
		}
				
		WorkshopManager workshopManager = WorkshopManager.Instance;
		if(workshopManager == null)
		{	
			return;
		}
		
		ItemManager itemMgr = ItemManager.Instance;
		if(itemMgr == null)
		{
			return;
		}
		
		ProtoInventoryItem itemObject = itemMgr.GetItem(itemId);
		if(itemObject == null)
		{
			return;
		}
		
		// The item's locations are gathered into a set because GetInstanceByIdHashSet takes a
		// HashSet of ids.
		var workshopLocationIds = new HashSet<string>(itemObject.locations());
		if(workshopLocationIds.Count <= 0)
		{
			return;
		}
		
		var workshopCollect = WorkshopCollect.GetInstanceByIdHashSet(
			workshopLocationIds);
		if (workshopCollect == null)
		{
			return;
		}

		if (callback != null)
		{
			callback();
		}
		CraftingDialog craftDialog = SVUIManager.Instance.OpenCustomDialog<CraftingDialog>();
		craftDialog.Setup(workshopCollect);
		craftDialog.GotoItem(itemId);
	}
	
	public static object gotoMarket(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoMarket", args, "category", "itemId");
		// Only the second argument, the item id, is read.
		string itemId = (string)args[1];

	    Market.OpenDialog(itemId);

		return true;
	}
	
	public static object gotoInventory(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoInventory", args);
		
		SVUIManager uiManager = SVUIManager.Instance;
		if(uiManager == null)
		{
			return true;
		}
        
		return true;
	}
	
	public static object gotoLandExpansion(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoLandExpansion", args, "expansionId");
		string itemId = (string)args[0];
		
		LandExpansionManager expansionManager = LandExpansionManager.Instance;	
		if(expansionManager == null)
		{	
			return true;	
		}
	
		ProtoLandExpansion le = expansionManager.GetLandExpansion(itemId);
		
		if(le == null)
		{
			return true;
		}
		
		// Pollution is highlighted at once, but the tap on the expansion is issued only after the
		// camera finishes focusing on its position.
		expansionManager.HighlightPollution(itemId);
		
		SVRtsCameraController.FocusCameraAt(le.position, delegate
		{ 
			
			if(expansionManager == null)
				return;
				
			if(le == null)
				return;
			
			expansionManager.OnTapWorld(le);
		});
		
		return true;
	}

    public static void gotoBuilding(string buildingId)
    {
        MultiStageConstructionSite site = MultiStageConstructionSite.GetInstanceById(buildingId);
        if (site == null)
        {
            // When no construction site has that id, the id goes to the market dialog instead.
            Market.OpenDialog(buildingId);
        }
        else
        {
            SVRtsCameraController.FocusCameraAt(site.transform.position, delegate
            {	
                if(site == null)
                {
                    return;
                }
		
                site.OnInteract();
            });	
        }
    }

	
	public static object gotoBuilding(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoBuilding", args, "buildingId");		
		string defId = (string)args[0];
        gotoBuilding(defId);
		return true;
	}
	
	public static object DoesObjectExist(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("DoesObjectExist", args, "objectName");	
		
		string candidate = (string)args[0];

		// A null or empty name returns false without searching the scene.
		if (!String.IsNullOrEmpty(candidate))
			return FindObjectByName(candidate) != null;
		
		return false;
	}
	
	/// <summary>
	/// Compares the candidate's own name with the last path segment, then walks up its parents,
	/// checking the earlier segments in reverse. For "NotificationDialog/DismissButton" the object
	/// must be named DismissButton and its direct parent NotificationDialog. Ancestors above the
	/// first segment are not checked, so the path need not start at the root.
	/// </summary>
	public static Boolean isValidPath(GameObject candidate, string elementName)
	{
		string[] parentPath = null;
		if (elementName.Contains(ELEMENT_PATH_DELIMITER))
		{
			parentPath = elementName.Split(ELEMENT_PATH_DELIMITER.ToCharArray());
			elementName = parentPath[parentPath.Length - 1];
		}
		
		if (candidate.name != elementName)
			return false;
		
		if (parentPath != null)
		{
			GameObject parent = candidate;
			for (int i = parentPath.Length - 2; i >= 0; i--) {
				Transform parentTransform = parent.transform.parent;
				if (parentTransform == null)
					return false;
				parent = parentTransform.gameObject;
				if (parent == null)
					return false;
				
				if (parent.name != parentPath[i])
					return false;
			}
		}
		return true;
	}
	
	public static GameObject FindObjectByName(string gameObjectName)
	{
		//may be something like "NotificationDialog/DismissButton"
		if(gameObjectName.Contains(ELEMENT_PATH_DELIMITER))
		{
			// Slash paths scan every active GameObject and return the first whose name and parent
			// chain match.
			GameObject[] candidates = GameObject.FindObjectsOfType<GameObject>();
			
			foreach(var candidate in candidates)
			{
				if (isValidPath(candidate, gameObjectName))
					return candidate;
			}
		}
		else
		{
			GameObject result = GameObject.Find(gameObjectName);
			if(result == null)
				result = GameObject.Find(gameObjectName + "(Clone)");
			return result;
		}
		return null;
					
	}

    public static void PanCameraUninterrupted(Vector3 position, float distance = 0f, Action callback = null, bool ignoreBounds = false, bool isInstant = false)
    {
        // Touch input is turned back on only inside the completion callback, so it stays off until
        // the camera controller invokes that callback.
        SVTouchManager.Instance.ProcessInput = false;
        SVRtsCameraController.FocusCameraAt(position, distance, delegate
        {
            SVTouchManager.Instance.ProcessInput = true;
            if (callback != null)
                callback();
        }, isInstant? 1000000f : 1f, ignoreBounds);
    }

    public static void PanCameraUninterruptedOffset(Vector3 position, Vector3 screenPosition, float distance = 0f, Action callback = null, bool ignoreBounds = false)
    {
        // Uses the same input lock as PanCameraUninterrupted but focuses through
        // FocusCameraAtOffset with screenPosition, and has no instant option.
        SVTouchManager.Instance.ProcessInput = false;
        SVRtsCameraController.FocusCameraAtOffset(position, screenPosition, distance, delegate
        {
            SVTouchManager.Instance.ProcessInput = true;
            if (callback != null)
                callback();
        }, 1f, ignoreBounds);
    }
	
}
