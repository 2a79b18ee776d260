/*
 * Drives the in-world wholesaler: Start initializes the base with _autoOrderboardId and subscribes
 * to orderboard, game-load and visit-mode events, which re-announce IsActive, IsUnlocked,
 * ShowInfoDialog or HasPendingRewards. When a bulk order completes on its board it can queue a
 * completion dialog summing the pending rewards, which are cleared once collected. Closing the
 * intro dialog marks the intro seen and, after a one-second wait during which DelayedOpen is true,
 * opens the dialog named _dialogName with this board id.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class WholesalerPhysicalViewModel : WholesalerBaseViewModel
{
	public enum WholeSalerDialogState
	{
		INFO,
		MAIN,
		VISIT
	}	
	
	public string _autoOrderboardId;
	public string _dialogName;
	public bool _showCompleteDialog = true;

	private const string UNLOCKED_PROPERTY = "IsUnlocked";
	private const string PENDING_REWARDS_PROPERTY = "HasPendingRewards";
	private const string SHOW_INFO_PROPERTY = "ShowInfoDialog";
	private bool _delayedOpen;
	private const string DELAYED_OPEN_PROPERTY = "DelayedOpen";

	public bool IsUnlocked
	{
		get 
		{ 
			if (_orderboard == null)
			{
				return false;
			}
			
			return _orderboard.IsUnlocked;
		}
	}

	public bool HasPendingRewards
	{
		get
		{
			if (_orderboard != null)
			{
				List<ItemReward> pendingRewards = _orderboard.GetPendingRewards();
				if (pendingRewards != null)
				{
					return pendingRewards.Count > 0;
				}
			}
			return false;
		}
	}

	public WholeSalerDialogState ShowInfoDialog
	{
		// Visit mode always gives VISIT; otherwise INFO only for a WholesaleOrderboard whose intro
		// is unseen, and MAIN for any other board, including none.
		get { return SVGameManager.VisitMode ? WholeSalerDialogState.VISIT : ((_orderboard as WholesaleOrderboard) != null && !(_orderboard as WholesaleOrderboard).HasSeenIntro() ? WholeSalerDialogState.INFO : WholeSalerDialogState.MAIN); }
	}
	
	public bool DelayedOpen
	{
		get { return _delayedOpen; }
	}

	public WholesalerPhysicalViewModel() : base()
	{
		
	}

	public void Start()
	{
		// If the id is null or unknown the base returns early, yet the subscriptions below still
		// run.
		Initialize(null, _autoOrderboardId);

		TimedOrderboard.BulkOrderComplete += HandleBulkOrderComplete;
		TimedOrderboard.OrdersExpired += HandleStateChange;
		AbstractOrderboard.CooldownEnded += HandleStateChange;

		OrderboardManager.OrderboardsLoaded += OrderboardManager_OrderboardsLoaded;
		AbstractOrderboard.Unlocked += HandleUnlocked;
		TormeVexNotifications.GameDidLoad += HandleGameDidLoad;
		SVGameManager.VisitModeChanged += VisitModeChanged;
	}

	private void OrderboardManager_OrderboardsLoaded()
	{
		NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
		NotifyPropertyChanged(UNLOCKED_PROPERTY);
		NotifyPropertyChanged(SHOW_INFO_PROPERTY);
	}

	private void VisitModeChanged(bool visitMode)
	{
		NotifyPropertyChanged(SHOW_INFO_PROPERTY);
	}

	private void HandleGameDidLoad()
	{
		NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
		NotifyPropertyChanged(UNLOCKED_PROPERTY);
		NotifyPropertyChanged(SHOW_INFO_PROPERTY);
		NotifyPropertyChanged(PENDING_REWARDS_PROPERTY);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		TimedOrderboard.BulkOrderComplete -= HandleBulkOrderComplete;
		TimedOrderboard.OrdersExpired -= HandleStateChange;
		AbstractOrderboard.CooldownEnded -= HandleStateChange;

		OrderboardManager.OrderboardsLoaded -= OrderboardManager_OrderboardsLoaded;
		AbstractOrderboard.Unlocked -= HandleUnlocked;
		TormeVexNotifications.GameDidLoad -= HandleGameDidLoad;
		SVGameManager.VisitModeChanged -= VisitModeChanged;
	}

	protected virtual void HandleBulkOrderComplete(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			// The completion dialog is optional, but IsActive is re-announced either way.
			if (_showCompleteDialog)
			{
				ShowCompleteDialog();
			}

			HandleStateChange(orderboardId);
		}
	}
	
	protected virtual void HandleStateChange(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
		}
	}

	private void HandleUnlocked(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			NotifyPropertyChanged(UNLOCKED_PROPERTY);
			NotifyPropertyChanged(SHOW_INFO_PROPERTY);
		}
	}

	public void ShowCompleteDialog()
	{
		// Open dialogs are closed before the reward summary is built and queued.
		SVUIManager.Instance.CloseAllDialogs();

		List<ItemReward> pendingRewards = OrderboardManager.Instance.GetPendingRewards(OrderboardId);
		int amt = 0;
		string special = null;
		List<KeyValuePair<string, int>> kvpRewards = new List<KeyValuePair<string, int>>(0);
		if (pendingRewards != null)
		{
			for (int i = 0; i < pendingRewards.Count; i++)
			{
				ItemReward reward = pendingRewards[i];
				// XP rewards are summed into one entry, any special reward adds the PeekSpecial id
				// once with quantity 1, and other items become id/quantity pairs. Example: 10 xp,
				// 5 xp and 3 of item A give [(A,3), ("xp",15)].
				if (reward.IsXp)
				{
					amt += reward.Quantity;
				}
				else if (reward.IsSpecial)
				{
					special = ItemReward.PeekSpecial();
				}
				else
				{
					kvpRewards.Add(new KeyValuePair<string, int>(reward.ItemId, reward.Quantity));
				}
			}
		}

		if (special != null)
		{
			kvpRewards.Add(new KeyValuePair<string, int>(special, 1));
		}
		// The xp pair is always appended last, even when amt is 0.
		kvpRewards.Add(new KeyValuePair<string, int>("xp", amt));

		var dialogCall = SVUIManager.Instance.GetCustomDialogPrefab<DragonMerchantCompleteDialog>();

		SVUIManager.Instance.QueueDialog(dialogCall, delegate(GameObject obj, object data)
		{
			DragonMerchantCompleteDialog completeDialog = obj.GetComponent<DragonMerchantCompleteDialog>();
			if (completeDialog != null)
			{
				completeDialog.Setup(kvpRewards, delegate()
				{
					// Let the reward stuff do its magic first...
					ItemReward.GetSpecial();

					// Pending rewards are cleared and HasPendingRewards re-announced only while a
					// board is bound.
					if (_orderboard != null)
					{
						OrderboardManager.Instance.ClearPendingRewards(OrderboardId);
						NotifyPropertyChanged(PENDING_REWARDS_PROPERTY);
						_orderboard.RaiseOrderDismissedOrCollected();
					}
				});
			}
		}, null);
	}

	public void ShowWholesalerInfoDialog()
	{
		StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "view_intro", 1);
		
		var dialogCall = SVUIManager.Instance.GetCustomDialogPrefab<WholesalerInfoDialog>();

		SVUIManager.Instance.QueueDialog(dialogCall, delegate (GameObject dialog, object data)
		{
			WholesalerInfoDialog info = dialog.GetComponent<WholesalerInfoDialog>();
			if (info != null)
			{
				info.grantRewards = true;
				info.OnCloseAction += delegate
				{
					StatManager.Instance.TrackCount("game_actions", "helicopter_orders", "unlock", 1);
					
					if ((_orderboard as WholesaleOrderboard) != null)
					{
						(_orderboard as WholesaleOrderboard).MarkIntroSeen();
					}
					NotifyPropertyChanged(SHOW_INFO_PROPERTY);
					// DelayedOpen stays true for the one-second wait and is cleared by
					// PopMerchantDialogAfterDelay.
					_delayedOpen = true;
					NotifyPropertyChanged(DELAYED_OPEN_PROPERTY);
					StartCoroutine(PopMerchantDialogAfterDelay(1.0f));
				};
			}
		}, null);
	}

	IEnumerator PopMerchantDialogAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay); 
		_delayedOpen = false;
		NotifyPropertyChanged(DELAYED_OPEN_PROPERTY);
		// Nothing is initialized when no dialog opens under _dialogName or it has no
		// ViewModelBase; otherwise this board id goes in as the first argument, which
		// WholesalerBaseViewModel reads as its board id.
		GameObject newDialog = SVUIManager.Instance.OpenDialogByName(_dialogName);
		ViewModelBase viewModel = null;
		if (newDialog != null)
		{
			viewModel = newDialog.GetComponent<ViewModelBase>();
		}
		if (viewModel != null)
		{
			viewModel.Initialize(this, OrderboardId);
		}
	}
}
