/*
 * Backs one cell of the visit dialog, showing a neighbour's help request and letting the player
 * fill it. Initialize takes the request and an int index, loads a club banner when needed, looks
 * up the item, and seeds WholesalerVisitViewModel's static item cache with the player's count,
 * which cells read instead of live inventory. Filling deducts from that shared cache and raises
 * ItemCacheChanged, so every cell recomputes HasEnoughItems and its button.
 */
using UnityEngine;

public class WholesalerVisitCellViewModel : ViewModelBase
{
	public UISprite AllianceBanner;
	public GameUIButton _fillOrderButton;

	private const int REQUIRED_ARGUMENT_COUNT = 2;

	private SocialHelpRequest _request;
	private int             _index;
	protected ProtoInventoryItem _inventoryItem;
	
	protected const string  REQUEST_STATE = "RequestState";
	protected const string  COIN_AMOUNT_PROPERTY = "CoinAmt";
	protected const string  XP_AMOUNT_PROPERTY = "XpAmt";
	protected int           _inventoryAmount;
	protected const string  INVENTORY_AMT_PROPERTY = "InventoryAmount";
	protected const string  HAS_ENOUGH_PROPERTY = "HasEnoughItems";
	protected const string  TASK_AMT_PROPERTY = "TaskAmount";

	public bool IsFulfilled
	{
		get { return _request._state == SocialHelpRequestState.Fulfilled; }
	}

	public SocialHelpRequestType    RequestType
	{
		get { return _request._type; }
	}

	public SocialHelpButtonState    RequestState
	{
		get
		{
			// Checked in order: fulfilled first; Club only for an unexpired club request when
			// CurrentAlliance and NeighborGuild are both set and differ; All for any other
			// unexpired request; None once expired. Example: an unexpired club request with
			// matching alliance ids gives All.
			if (_request._state == SocialHelpRequestState.Fulfilled)
			{
				return SocialHelpButtonState.Fulfilled;
			}
			else if (_request._type == SocialHelpRequestType.Club
			         && AllianceManager.CurrentAlliance != null
			         && NeighborVisitManager.NeighborGuild != null
			         && AllianceManager.CurrentAlliance.Id != NeighborVisitManager.NeighborGuild
			         && _request._expires > SVTime.CurrentUnix())
			{
				return SocialHelpButtonState.Club;
			}
			else if (_request._expires > SVTime.CurrentUnix())
			{
				return SocialHelpButtonState.All;
			}
			else
			{
				return SocialHelpButtonState.None;
			}
		}
	}

	public WholesalerVisitCellViewModel() : base()
	{

	}

	public  override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Needs the request first and a boxed int second; a wrong first argument returns before
		// base.Initialize and any subscription.
		if (models.Length < REQUIRED_ARGUMENT_COUNT
			|| !(models[0] is SocialHelpRequest)
			|| models[0] == null)
		{
			return;
		}

		_request = models[0] as SocialHelpRequest;
		_index = (int)models[1];

		if (RequestType == SocialHelpRequestType.Club && AllianceBanner != null)
		{
			// The banner's size before the icon swap is kept so the new icon is scaled back to it.
			Vector2 _originalSize = new Vector2(AllianceBanner.width, AllianceBanner.height);

			// Load the ally banner from Neighbor info, but only if the requestor is allied.
			if (NeighborVisitManager.NeighborFriend != null && !string.IsNullOrEmpty(NeighborVisitManager.NeighborFriend.GuildBanner))
			{
				UIHelper.SetIcon(NeighborVisitManager.NeighborFriend.GuildBanner, AllianceBanner);
 				UIHelper.ScaleToSize(AllianceBanner, (int)_originalSize.y, (int)_originalSize.x);
			}
			else
			{
				// Fallback fetch by NeighborGuild; the callback does nothing if the cell was
				// destroyed or visit mode ended, and a null info leaves the banner as it was.
				AllianceInfo.GetInfoFromServerCached(NeighborVisitManager.NeighborGuild, delegate(AllianceInfo info) {
					if (this == null || !SVGameManager.VisitMode) { return; }

					bool isBannerSuccessfulySet = info != null;

					if (isBannerSuccessfulySet)
					{
						UIHelper.SetIcon(info.BannerIcon, AllianceBanner);
						UIHelper.ScaleToSize(AllianceBanner, (int)_originalSize.y, (int)_originalSize.x);
					}
				});
			}
		}

		base.Initialize(parent, models);

		_inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_request._itemId);

		// Seeds the count only when the item is missing, so a count already lowered by fills is
		// kept. Example: the first cell stores 7, a fill of 3 leaves 4, and a later cell for that
		// item reads 4.
		WholesalerVisitViewModel.itemCache[_request._itemId] = WholesalerVisitViewModel.itemCache.ContainsKey(_request._itemId)
			? WholesalerVisitViewModel.itemCache[_request._itemId]
			: InventoryHelper.Currency.GetCount(_request._itemId);
		UpdateFillOrderButton();

		SocialHelpManager.HelpRequestsChanged += SocialHelpManager_HelpRequestsChanged;
		WholesalerVisitViewModel.ItemCacheChanged += WholesalerVisitViewModel_ItemCacheChanged;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
		WholesalerVisitViewModel.ItemCacheChanged -= WholesalerVisitViewModel_ItemCacheChanged;
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (inventoryName != null && inventoryName != "currency")
		{
			return;
		}

		UpdateFillOrderButton();
		NotifyPropertyChanged(REQUEST_STATE);
	}

	private void SocialHelpManager_HelpRequestsChanged(string playerId)
	{
		NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// Any cell's fill changes the shared cache, so every cell re-announces its properties and
	/// updates its button.
	/// </summary>
	private void WholesalerVisitViewModel_ItemCacheChanged()
	{
		NotifyAllPropertiesChanged();
		UpdateFillOrderButton();
	}

	private void UpdateFillOrderButton()
	{
		if (null != _fillOrderButton)
		{
			// Both the enabled flag and the visual state follow HasEnoughItems.
			_fillOrderButton.enabled = HasEnoughItems;
			_fillOrderButton.SetState(HasEnoughItems ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled);
		}
	}

	public int CoinAmt
	{
		get
		{ 
			int amt = 0;
			if (_request != null)
			{
				amt = _request._coinReward;
			}
			return amt;
		}
	}

	public int XpAmt
	{
		get
		{
			int amt = 0;
			if (_request != null)
			{
				amt = _request._xpReward;
			}
			return amt;
		}
	}

	public int InventoryAmount
	{
		get { return WholesalerVisitViewModel.itemCache[_request._itemId]; }
	}

	public string   SpriteName
	{
		get { return _inventoryItem != null ? _inventoryItem.Icon : string.Empty; }
	}

	public string	ItemNameToken
	{
		get { return _inventoryItem != null ? _inventoryItem.GetItemName() : string.Empty; }
	}

	public string ItemHintToken
	{
		get { return _inventoryItem != null ? _inventoryItem.GetHintText() : string.Empty; }
	}

	public bool     HasEnoughItems
	{
		// Equal counts as enough: 3 cached for a request of 3 gives true.
		get { return InventoryAmount >= TaskAmount; }
	}

	public int      TaskAmount
	{
		get { return _request._itemQty; }
	}

	public void	SellOrder()
	{
	}

	public void FulfillOrder()
	{
		if (!HasEnoughItems)
		{
			return;
		}

		// Only a request in the All state is filled; club-only, fulfilled or expired ones are left
		// alone even with enough items.
		if (_request != null && RequestState == SocialHelpButtonState.All)
		{
			_request.Fulfill(() =>
			{
				// Out of all the people who visited, there should be only one HelpRequest element w/ this item id.
				if (WholesalerVisitViewModel.itemCache.ContainsKey(_request._itemId))
				{
					// The deduction happens only if the item is cached; coin and XP rewards then
					// fly from the cell's position, coins using the SoftCostCurrency setting.
					WholesalerVisitViewModel.itemCache[_request._itemId] -= _request._itemQty;
					WholesalerVisitViewModel.RaiseItemCacheChanged();
				}

				UIHelper.SimpleDooberReward((string)PelneVexDatabase.GetSetting("SoftCostCurrency"), _request._coinReward, transform.position, 0);
				UIHelper.SimpleDooberReward("xp", _request._xpReward, transform.position, 0);
			});

			// Properties are announced right after Fulfill is called, apart from its callback.
			NotifyAllPropertiesChanged();
		}
	}
}
