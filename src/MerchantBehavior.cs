/*
 * Runs a merchant object on the map: a tap opens its dialog once the player's level reaches the
 * merchant's levelUnlock, and otherwise opens a locked panel. Setup registers the instance in a
 * static set that the id lookups search. Update polls the component's offers each frame, marks
 * those whose wait has passed as unveiling and refreshes the visual. When the dialog prefab is the
 * dragon merchant's, the visit cycle runs on the arrive and depart timestamps MerchantManager
 * stores, where a departure earlier than the arrival means the merchant is present.
 */
using UnityEngine;
using System.Collections.Generic;

public class MerchantBehavior : SVTouchBehavior, IPollutableCallbacks
{
	public SVDialog merchantDialogPrefab;

	private string _merchantId;

	private List<MerchantOffer> _offers;

	private MerchantManagerComponent _merchantManager;

	protected ProtoMerchant _data;

	private MerchantUpdateVisual _visual;

	private static HashSet<MerchantBehavior> _merchantInstances = new HashSet<MerchantBehavior>();

	private void Start()
	{
		// Without an SVDataScript, Setup is not called, so _data stays null and Update does
		// nothing.
		SVDataScript component = GetComponent<SVDataScript>();
		if (component != null)
		{
			string protoInstanceName = component.ProtoInstanceName;
			Setup(protoInstanceName);
		}
		SVLevelManager.LevelUp += OnLevelChanged;
	}

	private void Update()
	{
		if (!(_merchantManager != null) || _data == null)
		{
			return;
		}
		_offers = _merchantManager.GetOffers();
		foreach (MerchantOffer offer in _offers)
		{
			if (offer.shouldUnveil(_data.offerWaitSeconds))
			{
				offer.state = "unveiling";
				if (_visual != null)
				{
					_visual.CheckAndUpdateVisual();
				}
			}
		}
	}

	private void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelChanged;
		// Dropping the entry keeps the static set from holding destroyed instances.
		_merchantInstances.Remove(this);
	}

	public virtual void Setup(string id)
	{
		_merchantId = id;
		_merchantInstances.Add(this);
		_merchantManager = GetComponent<MerchantManagerComponent>();
		// Without a merchant component (the dragon merchant, whose order MerchantManager keeps) the
		// data comes from MerchantManager.
		_data = _merchantManager != null ? _merchantManager.GetMerchant(string.Empty) : MerchantManager.Instance.GetMerchant(id);
		_visual = GetComponent<MerchantUpdateVisual>();
	}

	public void OnPolluteChange(bool isPollute)
	{
		if (!isPollute)
		{
			// Only the change to unpolluted is counted, as one merchant unlock.
			StatManager.Instance.TrackCount("game_actions", "merchant", _merchantId, "unlock", 1L);
		}
	}

	private void PopFirstTimeDialog(string flagName)
	{
		if (!(_merchantManager == null))
		{
			ProtoMerchant merchant = _merchantManager.GetMerchant(string.Empty);
			if (merchant != null)
			{
				// PopMerchantDialog is passed as the window's callback; nothing opens when there
				// is no merchant component or no merchant data.
				PickWindowManager.Instance.CreateFirstTimePickWindow(base.transform, merchant.GetItemName(), merchant.GetItemDescription(null), flagName, PopMerchantDialog);
			}
		}
	}

	public void PopMerchantDialog()
	{
		SVDialog prefab = merchantDialogPrefab;
		if (prefab.GetComponent<DragonMerchantDialog>() != null)
		{
			PopDragonMerchantDialog();
			return;
		}
		GameObject dialogObject = DialogManager.Instance.OpenDialog(prefab);
		MerchantManagerComponent component = base.gameObject.GetComponent<MerchantManagerComponent>();
		// The dialog is set up only when it opened and this object carries a
		// MerchantManagerComponent; subscribing CheckAndUpdateVisual to OfferChanged keeps the
		// flags in step with offer changes.
		if ((bool)dialogObject && (bool)component)
		{
			MerchantDialog merchantDialog = dialogObject.GetComponent<MerchantDialog>();
			merchantDialog.Setup(component);
			if (_visual != null)
			{
				merchantDialog.OfferChanged += _visual.CheckAndUpdateVisual;
			}
		}
	}

	/// <summary>
	/// A merchant whose dialog is the dragon merchant's visits: it arrives with its order
	/// (MerchantManager's dragon offers) for its data's activeSeconds and departs when the order
	/// is filled, skipped or out of time, its next order made; it comes back after its
	/// waitSeconds, or when the player pays to end the wait. MerchantManager keeps its arrival and
	/// departure.
	/// </summary>
	private void PopDragonMerchantDialog()
	{
		MerchantManager manager = MerchantManager.Instance;
		long now = SVTime.CurrentUnix();
		long arrival = manager.GetMerchantTimestamp(_merchantId, MerchantManager.ARRIVE_TIMESTAMP);
		long departure = manager.GetMerchantTimestamp(_merchantId, MerchantManager.DEPART_TIMESTAMP);
		// Example: arrival 1000, departure 0, activeSeconds 600 and now 1700; 700 exceeds 600, so
		// departure becomes 1600 and a new order is made.
		if (departure < arrival && now - arrival > _data.activeSeconds)
		{
			// The visit ran out of time: it departed at its end.
			departure = arrival + _data.activeSeconds;
			DepartDragonMerchant(departure);
		}
		// Continuing, with waitSeconds 300 the wait dialog opens counting from 1600; at now 2000
		// the 400 seconds passed trigger a new arrival, and the locals take the stored values so
		// the branch below opens the order dialog.
		if (departure >= arrival && now - departure >= _data.waitSeconds)
		{
			ArriveDragonMerchant();
			arrival = now;
			departure = 0;
		}
		// Offers are read after any departure, so a visit ended above shows its newly made order;
		// with no offers nothing opens.
		List<MerchantOffer> offers = manager.GetDragonOffers(_merchantId);
		if (offers == null || offers.Count == 0)
		{
			return;
		}
		if (departure < arrival)
		{
			GameObject dialogObject = DialogManager.Instance.OpenDialog(merchantDialogPrefab);
			if (dialogObject != null)
			{
				DragonMerchantDialog dialog = dialogObject.GetComponent<DragonMerchantDialog>();
				dialog.Setup(_merchantId, offers, arrival, _data.activeSeconds);
				dialog.Complete += DragonMerchantOrderComplete;
				dialog.Skip += DragonMerchantOrderSkipped;
			}
		}
		else
		{
			DragonMerchantWaitDialog waitDialog = SVUIManager.Instance.OpenCustomDialog<DragonMerchantWaitDialog>();
			if (waitDialog != null)
			{
				waitDialog.Setup(_merchantId, offers, departure, _data.waitSeconds);
				// Skipping the wait writes only the arrival timestamps; the order dialog appears
				// on the next open.
				waitDialog.SkipWait += ArriveDragonMerchant;
			}
		}
	}

	private void ArriveDragonMerchant()
	{
		MerchantManager.Instance.SetMerchantTimestamp(_merchantId, MerchantManager.ARRIVE_TIMESTAMP, SVTime.CurrentUnix());
		MerchantManager.Instance.SetMerchantTimestamp(_merchantId, MerchantManager.DEPART_TIMESTAMP, 0L);
	}

	/// <summary>
	/// The visit ends; the next order is made while the merchant is away.
	/// </summary>
	private void DepartDragonMerchant(long departure)
	{
		MerchantManager.Instance.SetMerchantTimestamp(_merchantId, MerchantManager.DEPART_TIMESTAMP, departure);
		MerchantManager.Instance.GetNewDragonOffers(_merchantId);
	}

	/// <summary>
	/// The order filled: the bonus the dialog promised (its xp and a stamp) is shown and collected
	/// on the complete dialog, and the merchant departs.
	/// </summary>
	private void DragonMerchantOrderComplete()
	{
		MerchantManager manager = MerchantManager.Instance;
		int xpAmount = manager.GetBonusXPAmount(_merchantId);
		string stamp = manager.GetStampReward();
		// The stamp, when there is one, is listed first with a count of one, then the xp; the
		// queued dialog's delegate receives this list.
		List<KeyValuePair<string, int>> rewards = new List<KeyValuePair<string, int>>();
		if (stamp != null)
		{
			rewards.Add(new KeyValuePair<string, int>(stamp, 1));
		}
		rewards.Add(new KeyValuePair<string, int>("xp", xpAmount));
		SVGameNotifications.RaiseDragonMerchantComplete(stamp, xpAmount, _merchantId);
		DepartDragonMerchant(SVTime.CurrentUnix());
		SVUIManager.Instance.QueueDialog(SVUIManager.Instance.GetCustomDialogPrefab<DragonMerchantCompleteDialog>(), delegate(GameObject obj, object data)
		{
			obj.GetComponent<DragonMerchantCompleteDialog>().Setup(rewards);
		});
	}

	private void DragonMerchantOrderSkipped()
	{
		DepartDragonMerchant(SVTime.CurrentUnix());
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		// Only taps are handled, and they are consumed even when the merchant is locked; other
		// gestures return false.
		if (gesture is SVTapEvent)
		{
			if (SVLevelManager.Instance.Level >= _data.levelUnlock)
			{
				PopMerchantDialog();
			}
			else
			{
				GenericLockedPanel.SpawnGenericLockedDialog(_data.levelUnlock, "Sophia_Title", "Sophia_Locked_UnlockLevel", "Sophia_Locked_Message", GenericLockedPanel.IconType.Sophia, false, false, string.Empty, -1L, false);
			}
			return true;
		}
		return false;
	}

	public string GetId()
	{
		return _merchantId;
	}

	public static MerchantBehavior GetInstanceById(string id)
	{
		return GetInstanceByIdHashSet(new HashSet<string> { id });
	}

	public static MerchantBehavior GetInstanceByIdHashSet(HashSet<string> ids)
	{
		int bestScore = 0;
		MerchantBehavior result = null;
		foreach (MerchantBehavior merchantInstance in _merchantInstances)
		{
			// An instance matches on its own id or on CraftingManager.GetBaseId of it; null
			// entries, which destroyed Unity objects compare equal to, are skipped.
			if (!(merchantInstance == null) && (ids.Contains(merchantInstance._merchantId) || ids.Contains(CraftingManager.GetBaseId(merchantInstance._merchantId))))
			{
				// Score is always 1, so the test holds only while result is null, and the first
				// match met in the set's enumeration is returned.
				int score = 1;
				if (score < bestScore || result == null)
				{
					bestScore = score;
					result = merchantInstance;
				}
			}
		}
		return result;
	}

	private void OnLevelChanged(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
	}
}
