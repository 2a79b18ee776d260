/*
 * Drives one order cell on a wholesaler board. It is initialized with an Order and its board
 * index, hands the order's first task to the base task view model, and exposes reward, completion,
 * help-request and gift state for binding. The board id comes from the parent, which must be a
 * WholesalerBaseViewModel. Inventory, help-request and toggle events only raise property
 * notifications, so each getter works its value out again from the order and the help manager on
 * every read. A static toggle index shared by all cells lets at most one cell show its toggled
 * buttons at a time.
 */
using UnityEngine;
using System.Collections.Generic;



public class SingleTaskCellViewModel : OrderTaskCellViewModel
{

	private const int REQUIRED_ARGUMENT_COUNT = 2;
	/// <summary>
	/// Shared by every cell. It holds the board index of the one cell whose buttons are toggled
	/// open, or -1 for none; each cell compares it to its own _index in Toggle.
	/// </summary>
	public static int _toggleIndex = -1;
	

	private Order _order;
	/// <summary>
	/// Starts at int.MaxValue so Toggle stays false before Initialize, since the shared index is
	/// only ever -1 or a real board index.
	/// </summary>
	private int _index = int.MaxValue;
	
	
	protected const string REQUEST_BUTTON_STATE = "RequestButtonState";
	protected const string REQUEST_BACKGROUND_STATE = "BackgroundState";
	protected const string BUTTON_TOGGLE = "Toggle";
	protected const string COIN_AMOUNT_PROPERTY = "CoinAmt";
	protected const string XP_AMOUNT_PROPERTY = "XpAmt";
	protected const string COMPLETE_PROPERTY = "IsComplete";
	protected const string COMPLETABLE_PROPERTY = "CompletableOrComplete";


	public static event System.Action ToggleButtonsChanged;
	/// <summary>
	/// Fires the static event that every initialized cell subscribes to, so all of them re-read
	/// Toggle after the shared index moves.
	/// </summary>
	public static void RaiseToggleButton()
	{
		if(ToggleButtonsChanged != null)
		{
			ToggleButtonsChanged();
		}
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Needs an Order at models[0] and the board index at models[1]. models[1] must be a boxed
		// int, or the unboxing cast below throws.
		if(models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is Order)|| models[0] == null)
			return;

		// Any cell being initialized clears the shared toggle, so no cell stays toggled across a
		// rebuild of the board.
		_toggleIndex = -1;
		_order = models[0] as Order;
		_index = (int)models[1];
		
		NotifyPropertyChanged(BUTTON_TOGGLE);
		if(_order.Tasks != null && _order.Tasks.Count > 0)
		{
			// The base view model works on a single task, so the Order in models[0] is swapped for
			// its first task before the array is passed on. An order with no tasks skips base
			// setup and the resource subscription.
			models[0] = _order.Tasks[0]; 
			base.Initialize(parent, models);
			NotifyPropertyChanged(COMPLETE_PROPERTY);
			NotifyPropertyChanged(COMPLETABLE_PROPERTY);
			TormeVexNotifications.ResourceChanged += OnResourceChanged;
		}
		SocialHelpManager.HelpRequestsChanged += SocialHelpManager_HelpRequestsChanged;
		ToggleButtonsChanged += Handle_ToggleButtonsChanged;
	}

	protected override void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
		ToggleButtonsChanged -= Handle_ToggleButtonsChanged;
	}
	
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only the currency inventory, or an event with no inventory name, is relevant here.
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}

		// The cached count is only refreshed when the changed item is this task's item, but the
		// notifications below are raised for every currency change.
		if(_task.ItemId == itemName)
		{
			_inventoryAmount = InventoryHelper.Currency.GetCount(_task.ItemId);
		}
		NotifyPropertyChanged(COMPLETE_PROPERTY);
		NotifyPropertyChanged(COMPLETABLE_PROPERTY);
		NotifyPropertyChanged(INVENTORY_AMT_PROPERTY);
		NotifyPropertyChanged(HAS_ENOUGH_PROPERTY);
		NotifyPropertyChanged(REQUEST_BUTTON_STATE);
		NotifyPropertyChanged(REQUEST_BACKGROUND_STATE);
	}

	private void SocialHelpManager_HelpRequestsChanged (string playerId)
	{
		NotifyAllPropertiesChanged();
	}
	
	private void Handle_ToggleButtonsChanged ()
	{
		NotifyPropertyChanged(BUTTON_TOGGLE);
	}

	public bool Toggle
	{
		get{return _toggleIndex == _index;}
	}

	//if a request has been fullfilled, will return the type of request, club or all of tranville and totally ignore the actual order state
	public SocialHelpButtonState BackgroundState
	{
		get{
			// Checked in priority order: a fulfilled request decides the background first, then
			// completion, then the local player's active request. The type stored under kType is
			// parsed as a SocialHelpRequestType name; All maps to All and any other type maps to
			// Club.
			Dictionary<string, object> fufilledRequestData = SocialHelpManager.Instance.IsRequestFulfilled(OrderboardId, _index);
			if(fufilledRequestData != null)
			{
				if((SocialHelpRequestType)System.Enum.Parse(typeof(SocialHelpRequestType), fufilledRequestData[SocialHelpManager.kType].ToString()) == SocialHelpRequestType.All)
				{
					return SocialHelpButtonState.All;
				}
				else
				{
					return SocialHelpButtonState.Club;
				}
			}
			else
			{
				if(IsComplete)
				{
					// completed orders should not show a background
					return SocialHelpButtonState.Fulfilled;
				}
				else
				{
					
					// Active requests are looked up by the local player's id and this cell's
					// index, not by the board id.
					SocialHelpRequestType activeType = SocialHelpManager.Instance.IsRequestActive(SVGameManager.PlayerID.ToStringInvariant(), _index);
					if(activeType == SocialHelpRequestType.All)
					{
						return SocialHelpButtonState.All;
					}
					else if(activeType == SocialHelpRequestType.Club)
					{
						return SocialHelpButtonState.Club;
					}
				}
				//shouldn't be hit normally, but if a request expired, will force back to None and the background will disappear
				return SocialHelpButtonState.None;
			}
		}
	}
	
	// if request is fulfilled (help request or gift request) , we will return that type and the player will never see the default underlying state as well
	public CellContentState ContentState
	{
		get
		{
			// Checked in priority order, so a fulfilled help request wins even when the order is
			// also complete: complete plus fulfilled gives Fulfilled_Help.
			if(IsRequestFulfilled)
			{
				return CellContentState.Fulfilled_Help;
			}
			else if(IsComplete)
			{
				return CellContentState.Fulfilled;
			}
			else if(HasEnoughItems)
			{
				return CellContentState.Default_HasItems;
			}
			return CellContentState.Default;
		}
	}

	// returns the state of the request button if it's supposed to be shown to the player
	public SocialHelpButtonState RequestButtonState
	{
		get{
			// An active request from the local player for this index shows Requested. Otherwise,
			// while any help request awaits a response, every cell shows Fulfilled. Otherwise the
			// board's next request type picks All or Club, and anything else gives None.
			SocialHelpRequestType br = SocialHelpManager.Instance.IsRequestActive(SVGameManager.PlayerID.ToStringInvariant(), _index);
			if(br == SocialHelpRequestType.All || br == SocialHelpRequestType.Club)
			{
				return SocialHelpButtonState.Requested;
			}
			else if(SocialHelpManager.Instance.IsWaitingForHelpRequestResponse())
			{
				return SocialHelpButtonState.Fulfilled;
			}
			else
			{
				SocialHelpRequestType requestType = SocialHelpManager.Instance.GetNextRequestType(OrderboardId);
				if(requestType == SocialHelpRequestType.All)
				{
					return SocialHelpButtonState.All;
				}
				else if(requestType == SocialHelpRequestType.Club)
				{
					return SocialHelpButtonState.Club;
				}
			}
			return SocialHelpButtonState.None;
		}
	}

	public bool IsRequestFulfilled
	{
		get{
			// The manager returns the fulfilled request's data dictionary, or null when there is
			// none.
			return SocialHelpManager.Instance.IsRequestFulfilled(OrderboardId, _index) != null;
		}
	}
	
	public bool IsGiftAvailable
	{
		get{
			return SocialHelpManager.Instance.IsGiftAvailable(OrderboardId, _index);
		}
	}
	
	public string AllianceIcon
	{
		get
		{
			if(AllianceManager.InAlliance)
			{
				return AllianceManager.CurrentAlliance.BannerIcon;
			}
			return null;
		}
	}

	public Friend GetFriend
	{
		get{
			// The kZid entry of the fulfilled request data is used as the player id when looking
			// up the friend.
			Dictionary<string, object> fufilledRequestData = SocialHelpManager.Instance.IsRequestFulfilled(OrderboardId, _index);
			if(fufilledRequestData != null)
			{
				
				return SocialManager.Instance.GetFriendByPID(fufilledRequestData[SocialHelpManager.kZid].ToString(), false);
			}
			return null;
		}
	}

	public string OrderboardId
	{
		get
		{
			// Requires the parent to be a WholesalerBaseViewModel; the as cast gives null for any
			// other parent type, and this getter then throws.
			return (_parent as WholesalerBaseViewModel).OrderboardId;
		}
	}

	public int CoinAmt
	{
		get
		{
			int amount = 0;
			if(_order != null)
			{
				amount = _order.CoinAmt;
			}
			return amount;
		}
	}

	public bool isCoinAmtBoosted
	{
		get
		{
			if(_order == null)
			{
				return false;
			}
			// Boosted when the current reward exceeds the unboosted one, e.g. 120 coins against
			// 100 unboosted gives true.
			return _order.CoinAmt > _order.UnboostedCoinAmt;
		}
	}
	
	public int XpAmt
	{
		get
		{
			int amount = 0;
			if(_order != null)
			{
				amount = _order.XpAmt;
			}
			return amount;
		}
	}

	public bool isXPAmtBoosted
	{
		get
		{
			if(_order == null)
			{
				return false;
			}
			return _order.XpAmt > _order.UnboostedXpAmt;
		}
	}
	
	public bool IsComplete
	{
		get{
			bool complete = false;
			if(_order != null)
			{
				// An order counts as complete once it is no longer active.
				complete = !_order.IsActive;
			}
			return complete;
		}
	}
	
	public bool CompletableOrComplete
	{
		get
		{
			bool completable = false;
			if(_order != null)
			{
				// With no order this stays false, even if the base reports enough items.
				completable = IsComplete || HasEnoughItems;
			}
			
			return completable;
		}
	}
	
	public void SellOrder()
	{
		if(_order != null && _parent is WholesalerBaseViewModel)
		{
			// Without enough items the player is offered a buythrough: the missing amounts and
			// their premium cost are computed and shown in a dialog, and only confirming it starts
			// the buythrough.
			if(!HasEnoughItems)
			{
				SVInventory inventory = InventoryHelper.Currency;
				Dictionary<string,int> requiredItems =  _order.GetTaskCostDictionary();
				Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(requiredItems, inventory);
				int buythroughAmount = (_parent as WholesalerBaseViewModel).GetBuythroughCost(_index);
				
				string itemId = string.Empty;
				// itemId ends as the last key the dictionary enumerates, so the dialog names one
				// missing item even when several are short.
				foreach(string key in remainingItems.Keys)
				{
					itemId = key;
				}
				
				ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
				string itemIcon = item.icon;
				string itemName = OutOfResourceDialog.GetTitleText(item.GetItemNameToken());
				
				string missingText = item.GetHintText();
				// The amount shown is how many of that one item are still missing, not the whole
				// order's shortfall.
				OutOfResourceDialog.Open(itemName, missingText, item.icon, remainingItems[item.id].ToStringInvariant(),
				                         Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("App", "BuyEm"), buythroughAmount.ToStringInvariant(),
				                         delegate
				                         {
					// FinishSellOrder is passed as the callback, so rewards and request cleanup
					// run only when the manager invokes it.
					OrderboardManager.Instance.BuythroughOrder((_parent as WholesalerBaseViewModel).OrderboardId, _index, requiredItems, buythroughAmount, FinishSellOrder);
				},
				                         delegate{});
				
			}
			else
			{
				// FillOrder reports success, and rewards are only spawned when it returns true.
				if(OrderboardManager.Instance.FillOrder((_parent as WholesalerBaseViewModel).OrderboardId, _index))
				{
					FinishSellOrder();
				}
			}
		}
	}
	
	public void AskForHelp()
	{
		// Only the All and Club states reach the request path; Fulfilled, None and Requested
		// return without asking.
		switch(RequestButtonState)
		{
		case SocialHelpButtonState.Fulfilled:
		case SocialHelpButtonState.None:
		case SocialHelpButtonState.Requested:
			return;
		default:
			{
				//double checking that this request isn't just dumb luck in the race condition (the dialog is already closing after another request was sent in the engine thread)
				if(SocialHelpManager.Instance.GetTotalRequestsSent() >= SocialHelpManager.Instance.GetTotalNumberofRequestsAvailable())
				{
					return;
				}
				if(_order != null && _parent is WholesalerBaseViewModel)
				{
					SocialHelpManager.Instance.AskForHelp((_parent as WholesalerBaseViewModel).OrderboardId, _index);
					NotifyPropertyChanged(REQUEST_BUTTON_STATE);
				}
			}
			break;
		}
	}
	
	public void SendGift()
	{
		if(_order == null)
		{
			// Each guard logs the board id and index before returning, so a gift is only sent for
			// a fulfilled request whose gift is still available.
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! _order is null for orderboard:" + OrderboardId + " index:" + _index, string.Empty, string.Empty);
			return;
		}
		if(!(_parent is WholesalerBaseViewModel))
		{
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! _parent is not a WholesalerBaseViewModel for orderboard:" + OrderboardId + " index:" + _index, string.Empty, string.Empty);
			return;
		}
		if(!IsRequestFulfilled)
		{
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! IsRequestFulfilled not true for orderboard:" + OrderboardId + " index:" + _index, string.Empty, string.Empty);
			return;
		}
		if(!IsGiftAvailable)
		{
			SVDebugLog.SplunkLog("SingleTaskCellViewModel.SendGift failed! IsGiftAvailable not true for orderboard:" + OrderboardId + " index:" + _index, string.Empty, string.Empty);
			return;
		}
		if(_order != null && _parent is WholesalerBaseViewModel)
		{
			SocialHelpManager.Instance.SendGift((_parent as WholesalerBaseViewModel).OrderboardId, _index);
			NotifyPropertyChanged(REQUEST_BUTTON_STATE);
		}
	}
	
	public void ToggleButtons()
	{
		// Pressing the toggled cell again closes it; pressing another cell moves the shared index
		// there. With cell 2 open and cell 5 pressed, only cell 5 is toggled once every cell
		// re-reads Toggle.
		if(_toggleIndex == _index)
		{
			_toggleIndex = -1;
		}
		else
		{
			_toggleIndex = _index;
		}
		
		RaiseToggleButton();
	}
	
	private void FinishSellOrder()
	{
		// Any still-active help request from the local player for this index is cancelled once the
		// order is sold.
		SocialHelpManager.Instance.CancelRequestIfActive(SVGameManager.PlayerID.ToStringInvariant(), _index);
	    for (int i = 0; i < _order.Rewards.Count; ++i)
	    {
	        // Each reward is handed this cell's position and its own index in the reward list.
	        _order.Rewards[i].DooberWithoutGrant(transform.position, i);
	    }
		// Every property is re-notified, because completion, content and request states all read
		// the order that has just been sold.
		NotifyAllPropertiesChanged();
	}
}
