/*
 * Backs a UI cell for one item reward and can launch a doober for it. Initialize stores the reward
 * and its inventory item data. DropDoober either spawns a visual doober at the cell's position or,
 * for a prize box when unwrapping is requested, lets the reward create its own doobers without
 * granting.
 */
using UnityEngine;

public class ItemRewardCellViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	protected ItemReward _reward;

	protected ProtoInventoryItem _inventoryItem;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Bad input returns before base initialization, so the cell is left uninitialized.
		if (models.Length < 1 || !(models[0] is ItemReward) || models[0] == null)
		{
			return;
		}
		_reward = (models[0] as ItemReward);
		_inventoryItem = (_reward.ProtoItem as ProtoInventoryItem);
		base.Initialize(parent, models);
	}

	public void DropDoober(bool grant = false, bool unwrapPrizebox = false)
	{
		// The spawned-doober path runs for any reward that is not a prize box, and for prize boxes
		// when unwrapPrizebox is false. Only a prize box with unwrapPrizebox set to true takes the
		// else branch.
		if (!_reward.IsPrizeBox || !unwrapPrizebox)
		{
			GameObject gameObject = SVUIManager.Instance.CreateDooberForResource(_reward.ItemId, _reward.Quantity, base.transform.position, 0f, _reward.WasBoosted);
			if (gameObject != null)
			{
				SVDoober component = gameObject.GetComponent<SVDoober>();
				if (component != null)
				{
					// The doober keeps the cell's x and y but takes the global doober Z depth, and
					// its size follows the cell's x scale.
					component.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, SVUIManager.DOOBER_GLOBAL_Z_DEPTH);
					component.customSize = base.transform.localScale.x;
					component.PauseTime = 1f;
					component.DisperseOnMap = false;
					component.TextColor = new Color(0f, 0f, 0f);
					// With grant left at false the doober grants nothing.
					// CrittersOrderboardViewModel calls it this way and grants the rewards
					// separately.
					component.disableGrant = !grant;
				}
			}
		}
		else
		{
			_reward.DooberWithoutGrant(base.transform.position, 0, true, 0f);
		}
	}

	public int RewardAmount
	{
		get
		{
			return _reward.Quantity;
		}
	}

	public string SpriteName
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.Icon;
		}
	}

	public string ItemNameToken
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.GetItemName();
		}
	}

	public string ItemHintToken
	{
		get
		{
			if (_inventoryItem == null)
			{
				return string.Empty;
			}
			return _inventoryItem.GetItemTooltip("reward");
		}
	}

	public bool IsMysteryBox
	{
		get
		{
			if (_inventoryItem == null)
			{
				return false;
			}
			// Any item whose prizeBoxId is non-empty counts as a mystery box.
			return !string.IsNullOrEmpty(_inventoryItem.prizeBoxId);
		}
	}
}
