/*
 * Drives the physical critters orderboard. It reports whether pending bulk rewards exist, expands
 * prize boxes among those rewards into their raw special contents for display, and, when the
 * player acknowledges them, drops reward doobers and grants the rewards. State changes set a flag
 * read through JustSwitchedStates, and IS_ACTIVE refreshes are skipped while rewards are pending
 * or delayed by ToCompleteDelay after a bulk completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrittersOrderboardViewModel : WholesalerPhysicalViewModel
{
	/// <summary>
	/// Delay, in the units NotifyPropertyChanged takes, passed with the IS_ACTIVE refresh when a
	/// bulk order completes.
	/// </summary>
	public float ToCompleteDelay;

	protected const string JUST_BULKED_PROPERTY = "JustCompletedBulk";

	private bool _justSwitched;

	protected const string JUST_SWITCHED_PROPERTY = "JustSwitchedStates";

	/// <summary>
	/// Once set, later calls to MarkBulkCompleteSeen do nothing, so the pending rewards are not
	/// granted twice.
	/// </summary>
	private bool _grantingRewards;

	protected override void HandleStateChange(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			_justSwitched = true;
			// Skipped while pending rewards exist, so the active state is not refreshed over an
			// unacknowledged bulk reward.
			if (!JustCompletedBulk)
			{
				NotifyPropertyChanged(IS_ACTIVE_PROPERTY);
			}
		}
	}

	protected override void HandleBulkOrderComplete(string orderboardId)
	{
		if (orderboardId == OrderboardId)
		{
			NotifyPropertyChanged(IS_ACTIVE_PROPERTY, ToCompleteDelay);
		}
	}

	protected override void OnOrdersUpdated(string orderboardId)
	{
	}

	protected override void OnOrderUpdated(string orderboardId, Order order, int index)
	{
	}

	public bool JustCompletedBulk
	{
		get
		{
			List<ItemReward> pendingRewards = _orderboard.GetPendingRewards();
			return pendingRewards != null && pendingRewards.Count > 0;
		}
	}

	public ItemReward[] BulkRewards
	{
		get
		{
			List<ItemReward> pendingRewards = _orderboard.GetPendingRewards();
			if (pendingRewards == null)
			{
				return null;
			}
			List<ItemReward> list = new List<ItemReward>(0);
			foreach (ItemReward item in pendingRewards)
			{
				// If a prize box holds any raw special, only its raw special contents are listed
				// and the box itself is dropped. A box with no raw special, or any other kind of
				// reward, is listed as is.
				List<KeyValuePair<string, int>> prizeBoxContents = item.PeekConvertPrizeBox();
				if (prizeBoxContents != null && prizeBoxContents.Count > 0)
				{
					bool addOriginal = true;
					foreach (KeyValuePair<string, int> content in prizeBoxContents)
					{
						ItemReward contentReward = new ItemReward(content.Key, content.Value, 0);
						if (contentReward.IsRawSpecial)
						{
							list.Add(contentReward);
							addOriginal = false;
						}
					}
					if (addOriginal)
					{
						list.Add(item);
					}
				}
				else
				{
					list.Add(item);
				}
			}
			return list.ToArray();
		}
	}

	public bool JustSwitchedStates
	{
		get
		{
			return _justSwitched;
		}
	}

	public void MarkBulkCompleteSeen(Transform spawnPoint)
	{
		if (!_grantingRewards)
		{
			_grantingRewards = true;
			ItemRewardCellViewModel[] rewardCells = GetComponentsInChildren<ItemRewardCellViewModel>();
			for (int i = 0; i < rewardCells.Length; i++)
			{
				// Doobers are dropped with grant false, so they are only visual. The rewards are
				// granted by the single call that follows, and JustCompletedBulk is refreshed
				// after 0.5 seconds.
				rewardCells[i].DropDoober(false, true);
			}
			OrderboardManager.Instance.GrantPendingRewardsSilently(_orderboard.Id);
			NotifyPropertyChanged("JustCompletedBulk", 0.5f);
		}
	}

	public void GoToHabitat()
	{
		// Only the first habitat returned is panned to. With no habitats, the dialogs are closed
		// and nothing else happens.
		SVUIManager.Instance.CloseAllDialogs();
		List<CritterHabitat> all = CritterHabitat.GetAll();
		if (all != null && all.Count > 0)
		{
			CritterHabitat critterHabitat = all[0];
			if (critterHabitat != null)
			{
				critterHabitat.PanTo();
			}
		}
	}
}
