/*
 * Builds and runs the market dialog. On Awake it collects its category components and orders them
 * by vertical position. On Start it runs Init once, which hides locked tabs, pushes a market game
 * state and picks a starting tab. Selecting a tab through SetCategoryByCategoryId rebuilds the
 * card grid from the database plus stored items, sorted by priority, and tracks which alert ids
 * the player has seen. A selection requested by the static OpenDialog calls is kept in
 * _requestedSelection and applied on the next Update, after Init has run. OnClose clears seen
 * alerts, pops the state and notifies listeners, while MarketHistory keeps the last viewed
 * category id across market instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Static, so the value outlives each Market instance; SetCategoryByCategoryId writes it and
/// SetStartingTab reads it.
/// </summary>
public static class MarketHistory
{
	//if game is just opened
	//auto switch to last viewed store (this will save any page flips on the store)
	public static string lastCategoryId = null;	
}

public class Market : MonoBehaviour, IGestureListener, IHardwareBackButtonHandler
{
	public delegate void MarketInitHandler();
	public UIScrollView draggablePanel = null;
	public UIDragScrollView dragPanelContents = null;
	public UITable itemGrid = null;
	public UILabel titleLabel = null;
	public MarketCategoryInfo defaultCategory = null;
	/// <summary>
	/// Filled in Awake and sorted top to bottom; every category lookup scans it in that order, so
	/// the first matching category wins.
	/// </summary>
	private MarketCategoryInfo[] _categories = null;
	/// <summary>
	/// Id of the tab whose cards are in the grid; selecting this same id again skips the rebuild.
	/// </summary>
	private string _selectedCategoryId = null;
	public MarketCard defaultCellPrefab = null;
	public MarketCard defaultCellPrefabLarge = null;
	public GameObject emptyCellPrefab = null;
	public GameObject decoLimits = null;
	/// <summary>
	/// Chosen in Init between the two default prefabs; AddMarketItemCell starts from it.
	/// </summary>
	private MarketCard _selectedDefaultCellPrefab = null;
	private HUD _gameHud = null;
	/// <summary>
	/// Set by a gesture or the back button; OnClose checks it to reset the HUD tween started in
	/// Start, and CloseByGesture checks it to close only once.
	/// </summary>
	private bool _closedByGesture = false;
	public GameObject hintArrow = null;
    private GameObject _hintArrowTarget = null;
	/// <summary>
	/// Guards Init so it runs once even though Start and SetCategoryByCategoryId both call it.
	/// </summary>
	private bool _inited = false;
	public static bool IsForcedFlow;
	/// <summary>
	/// Set by the static OpenDialog methods after the dialog opens; consumed and cleared by the
	/// next Update.
	/// </summary>
	private RequestedSelection _requestedSelection;
	public static bool unseenFirstCheck = true;
	public static bool IsMarketActive { get; set; }
	/// <summary>
	/// Cards made for the current tab, in creation order; its count also gives each new card's
	/// zero-padded order string.
	/// </summary>
	private List<MarketCard> _currentlyDisplayedCards = new List<MarketCard>(0);
	/// <summary>
	/// Item ids queued to have their alerts removed by the next RemoveAlerts call.
	/// </summary>
	private List<string> _idsToUnalert = new List<string>(0);

	//When the market has been opened.
	public static event MarketInitHandler OnMarketInit;
	public static void RaiseMarketInit()
	{
		// The null check covers the case of no subscribers, where invoking the event would throw.
		if (OnMarketInit != null)
		{
			OnMarketInit();
		}
	}
	
	private void Awake()
	{
		_categories = GetComponentsInChildren<MarketCategoryInfo>();

		// A higher world Y sorts first, so categories follow the on-screen order top to bottom; a
		// category at y 100 comes before one at y 50.
		Array.Sort(_categories, (a, b) => SortCategoriesByTabY(a, b));
	}

	private void Start()
	{
		#region Market Initialized

		IsMarketActive = true;

		// Disperses the HUD; OnClose resets it only when the market was closed by gesture or back
		// button.
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);

		Init();

		string adventureThemeEnabledData = (string)PelneVexDatabase.GetSetting("ThemedContentEventNumber");
		
		#endregion
	}

	private void OnDialogClosing()
	{
		if (BackPorchManager.IsFtueActive())
		{
			FTUENotifDialog.HideDialog();
			BouncyArrow.RemoveArrow();
		}
	}

	private void OnDestroy()
	{
		IsMarketActive = false;
	}
		
	private void Init()
	{
		if (_inited)
		{
			return;
		}
		// Set before any other step because SetStartingTab calls SetCategoryByCategoryId, which
		// calls Init again; the flag makes that nested call return at once.
		_inited = true;

		// make sure our latest assets are stored 
		ItemManager.Instance.RefreshFlashSales(true);
		#region Deco Limits
	
		// Tablets use defaultCellPrefab, other devices the large one.
		_selectedDefaultCellPrefab = SVUIHelper.IsTablet ? defaultCellPrefab : defaultCellPrefabLarge;

		#endregion

		#region Market Status Init

		foreach (MarketCategoryInfo category in _categories)
		{
			category.parentMarket = this;

			bool isCategoryUnlocked = IsCategoryUnlocked(category);
			// Tabs whose unlock level is above the player's level are hidden; this is checked only
			// here, so a level-up while the market is open does not show them.
			category.Tab.gameObject.SetActive(isCategoryUnlocked);
		}

		#endregion

		var markedDialog = GetComponent<SVDialog>();
		if (markedDialog != null)
		{
			// Routes the dialog's close callback to OnClose so alerts are cleared and the state
			// popped.
			markedDialog.CloseDelegate = new Action(this.OnClose);
		}

		#region Hotlink on Close

		if (hintArrow != null)
		{
			hintArrow.SetActive(false);
		}

		if (draggablePanel != null && 
				FTUEManager.IsFTUEActive())
		{
			// Scrolling is off during FTUE; SetCategoryByCategoryId may enable it again for a tall
			// grid, except in forced flow.
			draggablePanel.enabled = false;
		}

		_closedByGesture = false;

		// The forced flow pushes ForcedMarketState and leaves the tab choice to the caller, such
		// as forceItem; the normal flow pushes MarketState and picks a tab at once.
		if (IsForcedFlow)
		{
			ForcedMarketState forcedMarketState = ForcedMarketState.Instance;
			forcedMarketState.targetMarket = this;

			SVGameStateManager.Instance.PushGameState(forcedMarketState);
		}
		else
		{
			MarketState marketState = MarketState.Instance;
			marketState.targetMarket = this;

			SVGameStateManager.Instance.PushGameState(marketState);

			SetStartingTab();
		}

		Market.RaiseMarketInit();
		#endregion
	
		_gameHud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
		_gameHud.SetDPExpanded(true);
	
		#region FTUE Triggered
		if (IsForcedFlow)
		{
			// In forced flow taps outside the dialog are disabled, and OnHardwareBackButtonPressed
			// refuses the back button.
			UIHelper.DisableTapOutside(gameObject);

			if (BackPorchManager.IsFtueActive ())
			{
				SpeechForFTUE("backporch_ftue_market");
			}
		}
		#endregion
	}

	private void SpeechForFTUE(string locKey)
	{
		string foremanCharacter = "Marie_Merryweather_01";
		FTUENotifDialog.ShowDialog("Dialogs", locKey, foremanCharacter);

		if(FTUENotifDialog.Instance != null)
		{
			FTUENotifDialog.Instance.transform.localPosition = new Vector3(0, -25f, 0);
		}
	}

	private void Update()
	{
        // Applied here rather than in OpenDialog so it runs after Start has called Init; it
        // overrides the tab SetStartingTab chose.
        if (_requestedSelection != null) 
		{
            _requestedSelection.Select(this);
            _requestedSelection = null;
        }

        if (_hintArrowTarget != null && hintArrow != null) 
		{
            // The arrow is moved every frame so it tracks a target that may move, such as a card
            // in a scrolling grid.
            hintArrow.transform.position = _hintArrowTarget.transform.position;
        }
	}
	
	private int SortCategoriesByTabY(MarketCategoryInfo a, MarketCategoryInfo b)
	{
		if (a.gameObject.transform.position.y > b.gameObject.transform.position.y)
		{
			return -1;
		}
		return 1;
	}

	private bool IsCategoryUnlocked(MarketCategoryInfo category) 
	{
		// Unlocked when the player level meets or exceeds levelUnlock; a levelUnlock of 5 unlocks
		// at level 5.
		return SVLevelManager.Instance.Level >= category.levelUnlock;
	}


	private void SetStartingTab()
	{
		bool defaultSelection = true;
		MarketCategoryInfo startingCat = defaultCategory;
		// The first unlocked category, in top-to-bottom order, that has any alert wins and
		// overrides the history.
		foreach (MarketCategoryInfo cat in _categories)
		{
			if (!IsCategoryUnlocked(cat))
			{
				continue;
			}
			var alertsForCat = SVAlertManager.NumAlertsForCategory(cat.marketCategory.ToStringInvariant());
			if (alertsForCat > 0)
			{
				defaultSelection = false;
				startingCat = cat;
				break;
			}
		}
		
		// With no alerts the last viewed id is used if set, else the default category; if
		// defaultCategory is null and no category has alerts, no tab is selected even when a last
		// viewed id exists.
		if (startingCat != null)
		{
			if (defaultSelection && MarketHistory.lastCategoryId != null)
			{
				SetCategoryByCategoryId(MarketHistory.lastCategoryId);
			}
			else
			{
				SetCategoryByCategoryId(startingCat.categoryId);
			}
		}
	}
	
	/// <summary>
	/// Takes the visible elements in the draggablePanel and puts anything
	/// unseen into an array so they can be flagged as seen in the future.
	/// </summary>
	private void UpdateUnalertItems()
	{
		// Only cards inside the panel's visible area are queued; they are cleared by the next
		// RemoveAlerts, on a tab change or on close.
		foreach (MarketCard cell in _currentlyDisplayedCards)
		{
			string itemId = ((ProtoData)cell.Item).id;
			if (!_idsToUnalert.Contains(itemId)&& draggablePanel.panel.IsVisible(cell.transform.position))
			{
		 		_idsToUnalert.Add(itemId);
			}
		}
	}

	public void CloseByGesture()
	{
		// A second gesture before the dialog closes would otherwise request the close twice.
		if (_closedByGesture)
		{
			return;
		}

		_closedByGesture = true;

		SVUIManager.Instance.CloseDialog(gameObject, false);
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{
		// Returns false for any gesture other than a tap, and true once a tap has closed the
		// market.
		if(!(gesture is SVTapEvent)) 
		{
			return false;
		}

		CloseByGesture();

		return true;
	}

	// Accessor for the Foreman
	public MarketCategoryInfo[] getCategories()
	{
		return _categories;
	}

    public void EngageDragToBuyHint(GameObject target) {
        // The arrow is positioned at this target in Update until DisengageDragToBuyHint clears it.
        _hintArrowTarget = target;
        if (hintArrow != null) {
            hintArrow.SetActive(true);
        }
    }

    public void DisengageDragToBuyHint() {
        _hintArrowTarget = null;
        if (hintArrow != null) {
            hintArrow.SetActive(false);
        }
    }

	/// <summary>
	/// Filter the passed in set of IProtoMarketItem, returning only the items that should be button enabled.
	/// </summary>
	public static IEnumerable<IProtoMarketItem> GetFilteredMarketItems(IEnumerable<IProtoMarketItem> marketItems)
	{
		// This function could EASILY be a Linq operation via a conditional statement in an OrderBy function.  Please don't do it.  
		// It causes an extreme performance hit to market opening -- something like 200 * iterations of O(n).  Just do this.

		List<IProtoMarketItem> filteredItems = new List<IProtoMarketItem>(0);
		foreach (IProtoMarketItem item in marketItems)
		{
			if (FilterMarketItem(item))
			{
				filteredItems.Add(item);
			}
		}

		return filteredItems;
	}

	private static bool FilterMarketItem(IProtoMarketItem item)
	{
		if (!item.showInMarket)
		{
			// a false showInMarket flag should block the item from showing for everyone!
			return false;
		}

		// Apparently its too much CPU to run expressions on all of the market items
		// so we need to check it before we put it into the list we pass around
		if (!item.IsVisibleInMarket())
		{
			return false;
		}

		return true;
	}
	
	//return the max priority value in a group of marketItems
	private int GetMaxPriorityValue(IEnumerable<IProtoMarketItem> marketItems)
	{
		// Starts at 0, so an empty set or all-negative priorities give 0.
		int max = 0;
		foreach (var item in marketItems)
		{
			max = item.marketPriority > max ? item.marketPriority : max;
		}
		return max;
	}
	//sort market items by priority, adjusting for whether they are unlocked and owned
	private IEnumerable<IProtoMarketItem> GetSortedMarketItems(IEnumerable<IProtoMarketItem> marketItems, MarketCategoryInfo category)
	{
		// Decoration items sort in three bands by adding multiples of the highest priority. With
		// max 10 and an item of priority 3: a time-limited item below its instance limit and not
		// stored keeps 3; a stored item or one at its instance limit gets 3 + 20 = 23; any other
		// gets 3 + 10 = 13. Available time-limited items come first and stored or maxed ones last.
		if (category.marketCategory == MarketCategory.Decoration)
		{
			int max = GetMaxPriorityValue(marketItems);
			
			// OrderBy is deferred, so this key lambda and its entity and stored-count lookups run
			// when SetCategoryByCategoryId enumerates the result; items with equal keys keep their
			// input order.
			marketItems = marketItems.OrderBy((item) => {
				ProtoData protoData = item as ProtoData;
				// remove items with VisibleExpression once limit is hit
				int protoCount = SVEntitiesManager.GetWorldEntitiesByProtoId(protoData.id).Count;
				int storedCount = BackPorchManager.Instance.GetStoredCount(protoData.id);
				if(!ProtoExpressionExtensions.IsNullOrEmpty(item.visibleEndtimeExpression) && 
					protoCount < item.maxInstances && storedCount == 0)
				{
					return item.marketPriority;
				}
				else if(storedCount > 0 || protoCount >= item.maxInstances)
				{
					return item.marketPriority + (max * 2);
				}
				else 
				{
					return item.marketPriority + max;	
				}
			});
			
		}
		else 
		{
			// Other categories sort only by marketPriority, lowest first.
			marketItems = marketItems.OrderBy((item) => {
				return item.marketPriority;
			});
		}
		return marketItems;
	}
	
	///<summary>
	/// Adds the given market item to the grid.
	/// NOTE: Always call "itemGrid.Reposition()" after all cells are added.
	///</summary>
	private MarketCard AddMarketItemCell(IProtoMarketItem marketItem, bool isStored = false)
	{
		// Prefab precedence, last one wins: device default, then the category's prefab, then the
		// device default again for hero houses in the special item category, then the item's own
		// prefab when its expression allows.
		MarketCard cellPrefab = _selectedDefaultCellPrefab;

		MarketCategoryInfo marketCategory = GetMarketCategoryForItem(marketItem);

		// Use cell prefab from category if it is specified.
		if (marketCategory != null && marketCategory.cellPrefab != null)
		{
			cellPrefab = marketCategory.cellPrefab;
		}

		if (marketCategory != null && 
			marketCategory.marketCategory == MarketCategory.SpecialItem && 
			marketItem is ProtoHeroHouse)
		{
			cellPrefab = _selectedDefaultCellPrefab;
		}

		// Use cell prefab from item if it is specified.
		if(!string.IsNullOrEmpty(marketItem.overrideMarketPrefab))
		{
			// True is passed as the fallback value for the override expression.
			bool result = ProtoExpressionExtensions.EvaluateOrDefault(marketItem.overrideMarketPrefabExpression, true);
			if(result == true)
			{
				GameObject prefab = SVAssetManager.Load<GameObject>(marketItem.overrideMarketPrefab);
				if(prefab != null)
				{
					// If the loaded prefab has no MarketCard, cellPrefab becomes null and no card
					// is made.
					cellPrefab = prefab.GetComponent<MarketCard>();
				}
			}
		}

		// Create the market cell.
		if (cellPrefab != null)
		{
			MarketCard card = NGUITools.AddChild(itemGrid.gameObject, cellPrefab.gameObject).GetComponent<MarketCard>();
			
			int numCards = _currentlyDisplayedCards.Count;
			// The order string is the card count zero-padded to four digits; with 6 cards already
			// shown, the new card gets "0006".
			string zOrder = string.Format("{0:0000}", numCards);
			card.Setup(this, zOrder);
			
			card.SetMarketItem(marketItem, isStored);
			_currentlyDisplayedCards.Add(card);
			
			// Reset to zero; itemGrid.Reposition lays out the cards after all are added.
			card.transform.localPosition = Vector3.zero;

			return card;
		}
		return null;
	}

	/// <summary>
	/// Sets the category by category identifier.
	/// </summary>
	/// <param name="categoryId">Category identifier.</param>
	public void SetCategoryByCategoryId(string categoryId)
	{
		// Init returns at once after its first run, so this only matters if this method is reached
		// before Start.
		Init();

		SVSnappedPanel panel = GetComponentInChildren<SVSnappedPanel>();
		if (panel != null)
		{
			// Disabled before the rebuild; GotoItem enables it again when it selects a card.
			panel.enabled = false;
		}

		MarketCategoryInfo category = null;
		foreach (MarketCategoryInfo c in _categories)
		{
			if (c.categoryId == categoryId)
			{
				// Only a known id is recorded; an unknown id leaves category null, hides
				// decoLimits and skips the rebuild, though queued alerts are still removed below.
				MarketHistory.lastCategoryId = categoryId;
				category = c;
				break;
			}
		}

        decoLimits.SetActive(category != null && category.marketCategory == MarketCategory.Decoration);

	    // Alert ids for the category are read before the rebuild; an unknown id gives none.
	    List<string> alertIds = category != null ? SVAlertManager.AlertsByCategory(category.marketCategory.ToStringInvariant()) : new List<string>(0);
        HashSet<string> addedUnseenIds = new HashSet<string>();

		// Selecting the tab already shown skips the rebuild, tracking and events; only the alert
		// handling at the end runs.
		if (category != null && category.categoryId != _selectedCategoryId)
		{
			_selectedCategoryId = category.categoryId;
			if (titleLabel != null)
			{
				titleLabel.text = category.LocalizedName();
			}

			List<IProtoMarketItem> stored = BackPorchManager.Instance.ChooseStoredItemsForMarket(category);

			// Gather all the ProtoMarketItem's in this category
			var items = new List<IProtoMarketItem>(stored);
			// Database items join the stored ones only if they fall in this category, pass the
			// market filter and are not already stored, so each item appears once.
			var protoDictionary = PelneVexDatabase.GetDataByType<IProtoMarketItem>(true);
			foreach (IProtoMarketItem item in protoDictionary.Values)
			{
				if (category.IsItemInCategory(item) && 
					FilterMarketItem(item) &&
					!(BackPorchManager.HaveStoredItem(item, stored)))
				{
					items.Add(item);
				}
			}

			// Detaching each child before destroying it drops it from childCount at once, so the
			// loop ends; old cards and the info prefab all go.
			while (itemGrid.transform.childCount > 0)
			{
				Transform child = itemGrid.transform.GetChild(0);
				child.parent = null;
				NGUITools.Destroy(child.gameObject);
			}
			int totalCount = 0;
			int playerLevel = SVLevelManager.Instance.Level;
			if (items != null)
			{
				// Clear out and create all our market cards
				_currentlyDisplayedCards.Clear();

				if(category.InfoPrefab != null)
				{
					NGUITools.AddChild(itemGrid.gameObject, category.InfoPrefab);
				}

				Transform firstItem = null;
	
				// Checked once for the tab: when the decoration limit is reached every card is
				// marked limited, and the stored mark is not applied.
				bool isDecoLimitReached = (category.marketCategory == MarketCategory.Decoration && MarketDecoLimit.LimitReached);
				foreach (IProtoMarketItem item in GetSortedMarketItems(items, category))
				{
					if (item.IsBuyable(playerLevel))
					{
						// totalCount counts only items buyable at the player's level, though every
						// item gets a card.
						totalCount++;
					}
					MarketCard newCard = AddMarketItemCell(item, stored.Contains(item));
					if(newCard != null) {
						if (isDecoLimitReached) 
						{
							newCard.SetLimit();
						}
						else if(stored.Contains(item))
						{
							newCard.SetStored();
						}

						string itemId = ((ProtoData)item).id;
						addedUnseenIds.Add(itemId);
						
						// Overwritten on each card, so after the loop it holds the last card
						// created.
						firstItem = newCard.transform;
					}

				}

				itemGrid.Reposition();

				draggablePanel.ResetPosition();

				// Scrolling is on only when the last card sits below -600 in local Y after
				// Reposition, meaning the grid is taller than that, and never in forced flow.
				draggablePanel.enabled = firstItem != null && firstItem.localPosition.y < -600.0f && !IsForcedFlow;
			}

			//set all alerts in category to unseen
			foreach (string idToFlag in alertIds)
			{
				// Alerts for items now shown are queued for removal as seen; alerts for ids with
				// no card here are removed directly.
				if (addedUnseenIds.Contains(idToFlag))
				{
					_idsToUnalert.Add(idToFlag);
				}
				else 
				{
					// In cases where alert ids are stale, remove the alert
					SVAlertManager.RemoveAlertById(idToFlag);
				}
			}

	        foreach (MarketCategoryInfo otherCategory in _categories) 
			{
	            otherCategory.Tab.IsActive = (otherCategory == category);
	        }

			// Reports the tab view with the buyable item count and the category's alert count,
			// read before RemoveAlerts below.
			StatManager.Instance.TrackCount("hud_clicks", "market", categoryId, "view_tab", totalCount.ToStringInvariant(), SVAlertManager.NumAlertsForCategory(category.marketCategory.ToStringInvariant()).ToStringInvariant());
 			SVGameNotifications.RaiseMarketOpen(categoryId, totalCount);
		}
		// Clears the alerts queued above and any queued earlier; the cards visible now are then
		// queued for the next call.
		RemoveAlerts();
	    UpdateUnalertItems();
	}
		
	public bool forceItem(string itemName)
	{
		bool retVal = false;
		IEnumerable<IProtoMarketItem> prototypes = PelneVexDatabase.GetDataByType<IProtoMarketItem>(true).Values;
		IProtoMarketItem protoItem = null;
		// Linear scan matching the item id on ProtoData entries.
		foreach (IProtoMarketItem item in prototypes)
		{
			ProtoData data = item as ProtoData;
			if(data != null && data.id == itemName)
			{
				protoItem = item;
				break;
			}
		}

		if (protoItem != null)
		{
			// Switches to the item's tab and moves to its card when the panel scrolls.
			SetCategoryByCategoryId(GetMarketCategoryForItem(protoItem).categoryId);
			GotoItem(itemName);

			IProtoMarketItem purchasableProtoItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);
			MarketCard[] cards = GetComponentsInChildren<MarketCard>();
			foreach (MarketCard card in cards)
			{
				// Cards of the item, or sharing its non-empty group name, stay usable and get the
				// drag hint when unlocked; retVal reflects the last such card. Every other card
				// loses its collider, so only the target can be touched.
				if (((ProtoData)card.Item).id == itemName ||
					(!string.IsNullOrEmpty(purchasableProtoItem.groupName) && card.Item.groupName == purchasableProtoItem.groupName))
				{
					retVal = !card.IsLocked;
					if (retVal)
					{
						EngageDragToBuyHint(card.hintArrowTarget != null ? card.hintArrowTarget : card.iconContainer);
					}
				}
				else
				{
					card.GetComponent<Collider>().enabled = false;
				}
			}
		}

		return retVal;
	}

	public MarketCategoryInfo GetMarketCategoryForItem(IProtoMarketItem item)
	{
		foreach (MarketCategoryInfo category in _categories)
		{
			if (category.IsItemInCategory(item))
			{
				return category;
			}
		}
		return null;
	}

	public MarketCategoryInfo GetMarketCategoryInfo(MarketCategory marketCategory)
	{
		foreach (MarketCategoryInfo category in _categories)
		{
			if (category.marketCategory == marketCategory)
			{
				return category;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Opens the dialog.
	/// </summary>
	/// <param name="marketCategory">Market category.</param>
	public static void OpenDialog(MarketCategory marketCategory)
	{
		// Queued through DialogManager; the selection is stored on the new dialog and applied by
		// its next Update.
		DialogManager.Instance.Add(() =>
		                           {
			Market dialog = SVUIManager.Instance.OpenCustomDialog<Market>();
			if (dialog != null)
			{
				dialog._requestedSelection = new RequestedSelection(marketCategory);
			}
		}, null);
	}

	/// <summary>
	/// Opens the dialog.
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public static void OpenDialog(string itemId)
	{
		DialogManager.Instance.Add(() =>
		                           {
			Market dialog = SVUIManager.Instance.OpenCustomDialog<Market>();
			if (dialog != null)
			{
				dialog._requestedSelection = new RequestedSelection(itemId);
			}
		}, null);
	}

	private class RequestedSelection
	{
		private MarketCategory marketCategory;
		private string itemId;

		public RequestedSelection(MarketCategory marketCategory)
		{
			this.marketCategory = marketCategory;
			// A null itemId makes Select use the category.
			this.itemId = null;
		}

		public RequestedSelection(string itemId)
		{
			// Select takes the item path whenever itemId is not null, leaving marketCategory
			// unused.
			this.itemId = itemId;
		}

		public void Select(Market dialog)
		{
			if (itemId == null)
			{
				MarketCategoryInfo categoryInfo = dialog.GetMarketCategoryInfo(marketCategory);
				if (categoryInfo != null)
				{
					dialog.SetCategoryByCategoryId(categoryInfo.categoryId);
				}
			}
			else
			{
				// Unknown ids, or items outside every category, leave the tab that SetStartingTab
				// chose.
				IProtoMarketItem item = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
				if (item != null)
				{
					MarketCategoryInfo categoryInfo = dialog.GetMarketCategoryForItem(item);
					if (categoryInfo != null)
					{
						dialog.SetCategoryByCategoryId(categoryInfo.categoryId);
						dialog.GotoItem(itemId);
					}
				}
			}
		}
	}

	
	private void GotoItem(string itemId)
	{
		// Without a scrolling panel the grid is not moved; children without a MarketCard, such as
		// the info prefab, are skipped.
		if (!draggablePanel.enabled)
		{
			return;
		}

		foreach (Transform child in itemGrid.transform)
		{
			MarketCard otherCard = child.GetComponent<MarketCard>();
			if (otherCard == null)
			{
				continue;
			}

			if (((ProtoData)otherCard.Item).id != itemId)
			{
				continue;
			}
			
			SVSnappedPanel panel = GetComponentInChildren<SVSnappedPanel>();
			if (panel != null)
			{
				// Re-enables the snapped panel disabled in SetCategoryByCategoryId and makes the
				// matching card its selected item.
				panel.enabled = draggablePanel.enabled;
				panel.SelectedItem = child;
			}
			break;
		}
	}
	
	///<summary>
	/// Iterates the list of unseen ids and flags them as unalerted.
	///</summary>
	private void RemoveAlerts()
	{
		foreach (string id in _idsToUnalert)
		{
			SVAlertManager.RemoveAlertById(id);
		}
		
		// A save is requested only when some alert was removed.
		if (_idsToUnalert.Count > 0)
		{
			SVGameManager.RequestSaveUserBlob();
		}
		
		// A fresh list replaces the processed one.
		_idsToUnalert = new List<string>(0);
	}

	/// <summary>
	/// Handles the dialog close callback
	/// </summary>
	public void OnClose()
	{
		try
		{
			// A destroyed Unity object compares equal to null, so a callback arriving after
			// destruction does nothing.
			if (this == null)
			{
				return;
			}
		
			RemoveAlerts();
			
			//dialog exit action
			SVGameStateManager.Instance.PopGameState(MarketState.Instance);
		
			// Panel came from gesture
			if(_closedByGesture)
			{
				HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
			}
			
			if(_gameHud != null)
			{
				_gameHud.SetDPExpanded(false);
			}

			SVGameNotifications.RaiseMarketClose();
			
		}
		catch (Exception e)
		{
			// Any exception in the close steps is logged rather than passed to the caller.
			SVDebugLog.SplunkLogSampled(
				"Market.OnClose() threw exception!",
				"Exception", e.ToString()
				);
		}
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		if (IsForcedFlow)
		{
			// Ignore the back button during forced market. Show a toaster explaining why.
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs","Toaster_BackButtonDisabled"));
			// Both flags stop the back button from closing the dialog.
			flags.BackButtonEnabled = false;
			flags.CloseDialogInEngine = false;
			return;
		}

		// Treated like a gesture close, so OnClose resets the HUD tween.
		_closedByGesture = true;
	}
}
