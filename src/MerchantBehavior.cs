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

	/// <summary>
	/// Registry of live merchants for id lookup; filled in Setup and emptied in OnDestroy.
	/// </summary>
	private static HashSet<MerchantBehavior> _merchantInstances = new HashSet<MerchantBehavior>();

	private void Start()
	{
		SVDataScript component = GetComponent<SVDataScript>();
		if (component != null)
		{
			string protoInstanceName = component.ProtoInstanceName;
			Setup(protoInstanceName);
		}
		// Subscribed once per instance and released in OnDestroy so the static event does not keep
		// destroyed merchants.
		SVLevelManager.LevelUp += OnLevelChanged;
	}

	private void Update()
	{
		// Does nothing until Setup has found a component and merchant data.
		if (!(_merchantManager != null) || _data == null)
		{
			return;
		}
		_offers = _merchantManager.GetOffers();
		foreach (MerchantOffer offer in _offers)
		{
			// Each offer due to be revealed is marked unveiling and the visual redrawn at once.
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
		_merchantInstances.Remove(this);
	}

	/// <summary>
	/// Can be called again; the HashSet keeps the instance only once.
	/// </summary>
	public virtual void Setup(string id)
	{
		_merchantId = id;
		_merchantInstances.Add(this);
		_merchantManager = GetComponent<MerchantManagerComponent>();
		_data = _merchantManager.GetMerchant(string.Empty);
		_visual = GetComponent<MerchantUpdateVisual>();
	}

	public void OnPolluteChange(bool isPollute)
	{
		if (!isPollute)
		{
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
				PickWindowManager.Instance.CreateFirstTimePickWindow(base.transform, merchant.GetItemName(), merchant.GetItemDescription(null), flagName, PopMerchantDialog);
			}
		}
	}

	public void PopMerchantDialog()
	{
		SVDialog prefab = merchantDialogPrefab;
		GameObject gameObject = DialogManager.Instance.OpenDialog(prefab);
		MerchantManagerComponent component = base.gameObject.GetComponent<MerchantManagerComponent>();
		if ((bool)gameObject && (bool)component)
		{
			MerchantDialog component2 = gameObject.GetComponent<MerchantDialog>();
			component2.Setup(component);
			if (_visual != null)
			{
				// The visual refreshes whenever the dialog reports a changed offer.
				component2.OfferChanged += _visual.CheckAndUpdateVisual;
			}
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			// At or above levelUnlock the offer window opens; below it the locked notice shows the
			// needed level.
			if (SVLevelManager.Instance.Level >= _data.levelUnlock)
			{
				PopMerchantDialog();
			}
			else
			{
				GenericLockedPanel.SpawnGenericLockedDialog(_data.levelUnlock, "Sophia_Title", "Sophia_Locked_UnlockLevel", "Sophia_Locked_Message", GenericLockedPanel.IconType.Sophia, false, false, string.Empty, -1L, false);
			}
			// Any tap is consumed, even when locked; other gestures pass on.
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

	/// <summary>
	/// Matches a merchant by its own id or by the base id from CraftingManager; destroyed entries
	/// are skipped.
	/// </summary>
	public static MerchantBehavior GetInstanceByIdHashSet(HashSet<string> ids)
	{
		int num = 0;
		MerchantBehavior result = null;
		foreach (MerchantBehavior merchantInstance in _merchantInstances)
		{
			if (!(merchantInstance == null) && (ids.Contains(merchantInstance._merchantId) || ids.Contains(CraftingManager.GetBaseId(merchantInstance._merchantId))))
			{
				// Every match scores 1, so the first match found in set order is returned, or null
				// when none matches.
				int num2 = 1;
				if (num2 < num || result == null)
				{
					num = num2;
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
