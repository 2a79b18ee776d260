/*
 * Forces the purchase and placement of a market item. At player level 4 or below, it guides a tap
 * on the general store button with the forced quest state and an arrow. Above that level, it opens
 * the market on the item directly, or completes at once when the item can no longer be bought.
 * Both paths set up ForcedMarketState with a failure callback that restarts the sequence, and
 * completion comes from a successful PlacementDone notification. ForceComplete instead spawns the
 * item, pays for it and starts its construction itself.
 */
using UnityEngine;
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class MarketForceBuy : PelneVexActionController
{
	public string itemName;
	public string placementLocationGameObject;
	public float arrowXOffSet;
	public float arrowYOffSet;

	public MarketForceBuy(PelneVexAction data) : base(data)
	{
		itemName = data.param1;
		placementLocationGameObject = data.param2;
		// A zero offset falls back to the default: a param3 of 0 gives 0.1, while 0.25 stays 0.25,
		// so an explicit zero cannot be set.
		arrowXOffSet = GetFloat(data.param3) == 0 ? 0.1f : GetFloat(data.param3);
		arrowYOffSet = GetFloat(data.param4) == 0 ? 0.4f : GetFloat(data.param4);
	}

	public override void Start()
	{
		// save placement location game object so we can put the item there
		if (!string.IsNullOrEmpty(placementLocationGameObject))
		{
			MarketController.PlacementLocationGuideObject = GameActionUtils.FindObjectByName(placementLocationGameObject);
		}

		Market.IsForcedFlow = true;
		if (SVLevelManager.Instance.Level <= 4)
		{
			ForcedQuestZaldeLin qfs = ForcedQuestZaldeLin.activateState();
			qfs.forcePhase("tap", "btn-hud-generalStore");
			ButtonOpenMarketDialog.openTutorial = true;
			ForcedQuestZaldeLin.callback = onMarketButton;
			ForcedMarketState.exitCallback = marketStateExit;
			ForcedMarketState fm = ForcedMarketState.Instance;
			fm.setupState(itemName, failBuyCallback);
			BouncyArrow.AttachArrowToUI("btn-hud-generalStore", BouncyArrow.ArrowDirection.Down, arrowXOffSet, arrowYOffSet, BouncyArrow.ArrowStyle.TapXL);
			TormeVexNotifications.PlacementDone += onPlacementDone;
		}
		else
		{
			if (IsAvailableInMarket())
			{
				ForcedMarketState.exitCallback = marketStateExit;
				ForcedMarketState fm = ForcedMarketState.Instance;
				fm.setupState(itemName, failBuyCallback);
				Market.OpenDialog(itemName);
				TormeVexNotifications.PlacementDone += onPlacementDone;
			}
			else
			{
				// Marketitem is now not available to buy, skip forced buy
				Market.IsForcedFlow = false;
				this._isComplete = true;
			}
		}
	}

	/// <summary>
	/// Decides whether the item can still be bought. Unknown items cannot. Any stored copy means
	/// yes, counted per group when the item has a group. Otherwise a positive group limit, or else
	/// a positive per-item instance limit, is compared with the world count; with neither limit the
	/// item is available. Example: groupLimit 2 with 2 placed group entities gives false.
	/// </summary>
	private bool IsAvailableInMarket()
	{
		IProtoMarketItem protoMarketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);
		if (protoMarketItem == null)
		{
			return false;
		}

		int storedCount;

		// check if item is in the storage
		if (!string.IsNullOrEmpty(protoMarketItem.groupName))
		{
			storedCount = BackPorchManager.Instance.GetStoredCountForGroup(protoMarketItem.groupName);
		}
		else
		{
			storedCount = BackPorchManager.Instance.GetStoredCount(itemName);
		}

		if (storedCount > 0)
		{
			return true;
		}

		// check for group limit first
		if (!string.IsNullOrEmpty(protoMarketItem.groupName) && protoMarketItem.groupLimit > 0)
		{
			HashSet<GameObject> groupInstances = SVEntitiesManager.GetWorldEntitiesByGroupName(protoMarketItem.groupName);
			int groupInstanceCount = groupInstances == null ? 0 : groupInstances.Count;
			// Returning here means maxInstances is never checked once a group limit applies.
			return groupInstanceCount < protoMarketItem.groupLimit;
		}

		// see if item limit
		if (protoMarketItem.maxInstances > 0)
		{
			int protoInstanceCount = SVEntitiesManager.GetWorldEntitiesByProtoId(itemName).Count;
			return protoInstanceCount < protoMarketItem.maxInstances;
		}
		return true;
	}

	private void onPlacementDone(GameObject item, bool result)
	{
		// Unsubscribes on the first placement either way, so a failed placement leaves the action
		// incomplete and no longer listening.
		TormeVexNotifications.PlacementDone -= onPlacementDone;
		if (result)
		{
			this._isComplete = true;
		}
	}

	public void onMarketButton()
	{
		BouncyArrow.RemoveArrow();
		FTUENotifDialog.HideDialog();
	}

	/// <summary>
	/// Pops the forced market state, resets the game state and the forced flags, then stores a
	/// restarted sequence.
	/// </summary>
	public void failBuyCallback()
	{
		SVGameStateManager.Instance.RemoveStateFromStack(ForcedMarketState.Instance);
		FTUEManager.ResetGameState();
		ButtonOpenMarketDialog.openTutorial = false;
		Market.IsForcedFlow = false;
		Sequence = Sequence.Restart();
	}

	public void marketStateExit()
	{
		ForcedQuestZaldeLin.Instance.ActionSatisfied();
		ButtonOpenMarketDialog.openTutorial = false;
		Market.IsForcedFlow = false;
	}

	/// <summary>
	/// Releases the forced flags, then, if the action had started, builds the item in code. It
	/// creates the entity at a fixed world position, enables its renderer and collider, registers
	/// obstructions, sets the fast-finish cost, marks any multi-stage building incomplete and names
	/// the proto instance. The entity is moved, fully enabled and set to construct only if the
	/// discounted cost can be deducted.
	/// </summary>
	public override void ForceComplete()
	{
		base.ForceComplete();
		ForcedQuestZaldeLin.Instance.ActionSatisfied();
		ButtonOpenMarketDialog.openTutorial = false;
		Market.IsForcedFlow = false;
		if (HasStarted)
		{
			GameObject newSelectedItem = null;

			IProtoMarketItem protoMarketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);
			if (protoMarketItem != null)
			{
				string pathToPrefab = (protoMarketItem as IProtoPrefab).prefab;
				// For mills, ProtoMill's own prefab property replaces the IProtoPrefab value.
				if (protoMarketItem as ProtoMill != null)
				{
					pathToPrefab = (protoMarketItem as ProtoMill).prefab;
				}

				if (pathToPrefab != null && pathToPrefab.Length > 0)
				{
					GameObject itemPrefab = SVAssetManager.Load<GameObject>(pathToPrefab);
					newSelectedItem = SVEntitiesManager.CreateEntity(itemPrefab, new Vector3(1507.5f, 0, 1192.5f), 1);
					Renderer renderer = newSelectedItem.GetComponent<Renderer>();
					Collider collider = newSelectedItem.GetComponent<Collider>();
					if (renderer != null)
					{
						renderer.enabled = true;
					}
					if (collider != null)
					{
						collider.enabled = true;
					}

					SVObstruction obstruction = newSelectedItem.GetComponent<SVObstruction>();
					if (obstruction != null)
					{
						obstruction.Add();
					}
					MultiStageConstructionSite mssSite = newSelectedItem.GetComponent<MultiStageConstructionSite>();
					if (mssSite != null && mssSite.Building != null)
					{
						SVObstruction mssObstruction = mssSite.Building.GetComponent<SVObstruction>();
						if (mssObstruction != null)
						{
							mssObstruction.Add();
						}
					}
					SVFastFinish ffr = newSelectedItem.GetComponent<SVFastFinish>();
					if (ffr != null)
					{
						ffr.Setup((string)PelneVexDatabase.GetSetting("HardCostCurrency"), (protoMarketItem as IProtoMultiStageBuilding).constructionAccelerationCashCost);
					}

					MultiStageBuilding msb = newSelectedItem.GetComponent<MultiStageBuilding>();
					if (msb != null)
					{
						msb.Complete = false;
					}
					SVDataScript dataScript = newSelectedItem.GetComponent<SVDataScript>();
					if (dataScript != null)
					{
						dataScript.ProtoInstanceName = itemName;
					}

					KeyValuePair<string, int>[] modTotalCost = ItemManager.Instance.GetDiscountPurchaseCosts(protoMarketItem);
					// When the deduction fails, the created entity stays where it was created,
					// without being moved or starting construction.
					if (InventoryHelper.Currency.DeductInventory(modTotalCost, "MarketPlacementDone:" + itemName))
					{
						SVEntitiesManager.Instance.MoveEntity(newSelectedItem);
						newSelectedItem.EnableAllComponents();
						SVConstructableBuilding cb = newSelectedItem.GetComponent<SVConstructableBuilding>();
						if (cb)
						{
							cb.StartConstruction(protoMarketItem as IProtoMultiStageBuilding);
						}
					}
				}
			}
		}
	}
}
