using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the version 2 prize boxes the player gains: each box gained rolls its prizes, which are
/// granted at once, and joins the unopened stack of its kind; the stack's dialog (the box's
/// prizeBoxDialogPrefab) then shows them. While PauseDialogs is set, stacks wait and their dialogs
/// open once it is cleared.
/// </summary>
public class PrizeBoxV2Manager : MonoBehaviour
{
	public static PrizeBoxV2Manager Instance;

	private readonly Dictionary<string, PrizeBoxV2Info> _openStacks = new Dictionary<string, PrizeBoxV2Info>();

	private readonly List<PrizeBoxV2Info> _waitingStacks = new List<PrizeBoxV2Info>();

	private bool _pauseDialogs;

	public bool PauseDialogs
	{
		get { return _pauseDialogs; }
		set
		{
			_pauseDialogs = value;
			if (!_pauseDialogs)
			{
				OpenWaitingDialogs();
			}
		}
	}

	public void Awake()
	{
		Instance = this;
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
	}

	public void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (inventoryName != "currency" || delta <= 0)
		{
			return;
		}
		ProtoInventoryItem boxItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		if (boxItem == null || !boxItem.IsPrizeBoxV2())
		{
			return;
		}
		ProtoPrizeBox protoPrizeBox = PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(boxItem.prizeBoxId);
		if (protoPrizeBox == null)
		{
			return;
		}
		PrizeBoxV2Info info;
		bool isNew = !_openStacks.TryGetValue(protoPrizeBox.id, out info) || info.IsOpen;
		if (isNew)
		{
			info = new PrizeBoxV2Info(protoPrizeBox);
			_openStacks[protoPrizeBox.id] = info;
		}
		for (int i = 0; i < delta; i++)
		{
			List<KeyValuePair<string, int>> prizes = PrizeBoxUtilities.GetNonStackedNextPrizes(boxItem);
			foreach (KeyValuePair<string, int> prize in prizes)
			{
				InventoryHelper.Currency.Add(prize.Key, prize.Value, "Prize Box Award");
			}
			info.AddBox(prizes);
		}
		// The boxes are opened into their prizes, so they leave the inventory.
		InventoryHelper.Currency.Remove(itemName, delta, "Prize Box Opened");
		if (isNew)
		{
			_waitingStacks.Add(info);
			if (!_pauseDialogs)
			{
				OpenWaitingDialogs();
			}
		}
	}

	private void OpenWaitingDialogs()
	{
		List<PrizeBoxV2Info> stacks = new List<PrizeBoxV2Info>(_waitingStacks);
		_waitingStacks.Clear();
		foreach (PrizeBoxV2Info info in stacks)
		{
			SVDialog dialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab(info.PrizeBox.prizeBoxDialogPrefab);
			if (dialogPrefab == null)
			{
				continue;
			}
			PrizeBoxV2Info stack = info;
			SVUIManager.Instance.QueueDialog(dialogPrefab, (obj, data) =>
			{
				PrizeBoxV2BaseDialog dialog = obj != null ? obj.GetComponent<PrizeBoxV2BaseDialog>() : null;
				if (dialog != null)
				{
					dialog.Setup(stack, () => _openStacks.Remove(stack.PrizeBox.id));
				}
			});
		}
	}
}
