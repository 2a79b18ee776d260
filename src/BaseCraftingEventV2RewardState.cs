/*
 * Base reward state for a crafting event phase. Entering it, either fresh or restored from
 * storage, shows the reward dialog, and leaving it pays out the phase. On exit it completes the
 * phase quest and rolls the phase loot table. It grants rolled market items and opens the market
 * on one of them, and sprays rolled inventory items on screen. It then asks the subclass to
 * advance the phase and requests a save. Subclasses supply the dialog name, the phase quest, the
 * loot table id, the concrete dialog opening and the phase advance step.
 */
using Branch = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc;

public abstract class BaseCraftingEventV2RewardState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType>
    where ContextType : class, IEventTypeV2Context
{
	protected BaseCraftingEventV2RewardState()
	{
	}
	
	public override bool IsActiveForMeState
	{
		get { return true; }
	}
	
	public override bool IsActiveForAllState
	{
		get { return true; }
	}
	
    protected override void DoEnteringFromStorage()
	{
		OpenRewardDialog();
	}
	
	protected override void DoEntering()
	{
		OpenRewardDialog();
	}

	protected override void DoExiting()
	{
        if (SVQuestManager.Instance != null)
        {
            SVQuestManager.Instance.CompleteQuest(PhaseQuest, false);
        }

        if (LootTableManager.Instance != null)
        {
            LootArgs lootArgs = new LootArgs(LootTableId);
            var items = LootTableManager.Instance.RollDoobers(lootArgs);

            // Only the last market item met in enumeration order is remembered, so when several
            // are rolled the market opens on that one. Staying empty means no market item was
            // rolled, and no market dialog opens.
            string displayMarketItemId = string.Empty;
            foreach (var item in items)
            {
                var itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(item.Key);
                if (itemProto is IProtoMarketItem)
                {
                    InventoryHelper.GrantedMarketItems.Add(item.Key, item.Value, "Event_Phase_Reward");
                    displayMarketItemId = itemProto.id;
                }
                else if (itemProto is ProtoInventoryItem)
                {
                    // Inventory items spray from the centre of the main camera's view, at a depth
                    // of 10 units in front of it.
                    SVUIManager.Instance.SprayDoobersForResource(item.Key,
                                                                 item.Value,
                                                                 1,
                                                                 UnityEngine.Camera.main.ViewportToWorldPoint(
                                                                     new UnityEngine.Vector3(
                                                                         0.5f, 0.5f, 10)),
                                                                 0f,
                                                                 true
                    );
                }
            }

            if (!string.IsNullOrEmpty(displayMarketItemId))
            {
                // open them to the exact item.
                Market.OpenDialog(displayMarketItemId);
            }

            // Advancing sits inside the loot manager check, so without a loot manager the phase is
            // not advanced, while the save request below still runs.
            AdvancePhase();
        }
        SVGameManager.RequestSaveUserBlob();
    }

    protected abstract string RewardDialog { get; }

    protected abstract ProtoQuest PhaseQuest { get; }

    protected abstract string LootTableId { get; }

    protected abstract void OpenRewardDialog();

    protected abstract void AdvancePhase();

    protected void OpenRewardDialog<ViewModelType>()
        where ViewModelType : ViewModelBase
    {
        // Nothing opens when RewardDialog is empty. The view model is set in the callback once the
        // dialog is shown. If the prefab has no component of the requested type, a custom dialog
        // of that type is opened instead, and it is then initialised with this state's context.
        ViewModelType rewardViewModel = null;
		if (!string.IsNullOrEmpty(RewardDialog))
		{
			SVUIManager.Instance.QueueOrOpenDialog(SVUIManager.Instance.GetCustomDialogPrefab(RewardDialog), true,
                                                   delegate(UnityEngine.GameObject gameObj, object data)
			                                       {
                                                       if (gameObj != null)
                                                       {
                                                           rewardViewModel = gameObj.GetComponent<ViewModelType>();
                                                           if (rewardViewModel == null)
                                                           {
                                                               rewardViewModel = SVUIManager.Instance.OpenCustomDialog<ViewModelType>();
                                                           }
                                                           if (rewardViewModel != null)
                                                           {
                                                               rewardViewModel.Initialize(null, _context);
                                                           }
                                                       }
			                                       }, null);
		}
	}
}
