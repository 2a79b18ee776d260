/*
 * Runs a paged purchase dialog with two page lists: the generic list is used when all offers are
 * shown, and the special list is used otherwise. It keeps the scroll panel, banner, arrows and
 * toggle in step with one page index. Setup removes inactive pages, sizes the grid, applies its
 * flags and purchase state, and then selects the requested page. After that, arrow clicks, the
 * toggle and panel-snap notifications all go through SetPage. Subscriptions made in Awake are
 * undone in OnDestroy, which also clears the static IsDialogUp flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class IAPv2Dialog : MonoBehaviour
{
	public delegate void ViewPageHandler(string currency, string pageType);
	/// <summary>
	/// Raised from every SetPage with the page's currency name and either "all" or "suggested",
	/// depending on the offer mode.
	/// </summary>
	public static event ViewPageHandler OnViewPage;

	[SerializeField]
	private List<IAPPage>	_genericPages = new List<IAPPage>(0);
	[SerializeField]
	private List<IAPPage>	_specialPages = new List<IAPPage>(0);
	public GameObject scrollablePanelController;


	private string        currencyTypeName;
	public UILabel        bannerLabel;
	public UISprite		  bannerIcon;
	public SVButtonCallDelegate leftNavigateButton;
	public SVButtonCallDelegate rightNavigateButton;
	public SVTab 		  offerToggle;
	public UIGrid 		  PageGrid;
	public static bool	  IsDialogUp;

	private bool		  hideHUD;
	private bool		  showAllOffers;
	private bool 		  showToggleButton = true;

	public static void RaiseViewPage(string currency, string pageType)
	{
		if(OnViewPage != null)
		{
			OnViewPage(currency, pageType);
		}
	}

	/// <summary>
	/// Chooses which list isLastPage and SetPage index into, and mirrors the choice onto the
	/// toggle, so offerToggle must be assigned.
	/// </summary>
	public bool		ShowAllOffers { 
		set 
		{ 
			showAllOffers = value;
			offerToggle.IsActive = showAllOffers;
		} 
	}
	/// <summary>
	/// Index into whichever list is active. SetPage derives it by casting the page enum, so enum
	/// order must match page order in both lists.
	/// </summary>
	private int		_pageIndex;


	void Awake()
	{
		TormeVexNotifications.PanelSnapped += OnPageChange;
		TormeVexNotifications.DisablePurchaseEvent += DisableInAppPurchase;
		TormeVexNotifications.EnablePurchaseEvent += EnableInAppPurchase;

		leftNavigateButton.Clicked  += OnLeftClicked;
		rightNavigateButton.Clicked += OnRightClicked;
	}

	public void Setup(IAPPageCurrencyType pageName, bool showAllOffers , bool showToggle, bool hideHUD, bool purchaseEnabled = true)
	{
		// Pruning happens before the grid is sized, so only visible pages count: for example, 3
		// generic and 2 special pages give maxPerLine 3.
		RemoveHiddenPages(_genericPages);
		RemoveHiddenPages(_specialPages);
		PageGrid.maxPerLine = Math.Max(_genericPages.Count, _specialPages.Count);
		PageGrid.Reposition();

		// This must precede SetPage, which clamps the index against the list this flag selects.
		ShowAllOffers = showAllOffers;
		showToggleButton = showToggle;
		if (!showToggleButton)
		{
			offerToggle.gameObject.SetActive(false);
		}
		IsDialogUp = true;
		this.hideHUD = hideHUD;

		if (hideHUD)
		{
			HUDTween.RaiseTween(HUDTweenType.disperse);
		}

		if (!purchaseEnabled)
		{
			DisableInAppPurchase();
		}
		else
		{
			EnableInAppPurchase();
		}

		SetPage(pageName);
		SnapBetweenRows();
	}

	/// <summary>
	/// Destroys and removes the third generic page while the player's level is below the unlock
	/// level of the first special currency. It expects at least three generic pages, and it returns
	/// early if there is no ItemManager or the item is not found.
	/// </summary>
	private void EvaluateSpecialCurrencyAvailability()
	{
		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			return;
		}
		string currencyName = GameProtoDatabase.GetSpecialCostCurrencyNames()[0];
		ProtoInventoryItem item = itemManager.GetItem(currencyName);
		if (item == null)
		{
			return;
		}
		int level = SVLevelManager.Instance.Level;
		if (level < item.levelUnlock)
		{
			Destroy(_genericPages[2].gameObject);
			_genericPages.RemoveAt(2);
		}
	}

	private void RemoveHiddenPages(List<IAPPage> pages)
	{
		// Walks backwards so RemoveAt never shifts entries not yet visited. Pages are only dropped
		// from the list, not destroyed.
		for (int i = pages.Count - 1; i >= 0; i--)
		{
			IAPPage page = pages[i];
			if (!page.gameObject.activeSelf)
			{
				pages.RemoveAt(i);
			}
		}
	}

	private void UpdateArrows()
	{
		NGUITools.SetActive(leftNavigateButton.gameObject , !isFirstPage());
		NGUITools.SetActive(rightNavigateButton.gameObject , !isLastPage());
		
		// Each arrow's icon shows its neighbour's index. On the first page the left arrow gets -1,
		// but that arrow is hidden then.
		leftNavigateButton.GetComponent<SVToggleButtonIcon>().SetActiveIconIndex(_pageIndex - 1);
		rightNavigateButton.GetComponent<SVToggleButtonIcon>().SetActiveIconIndex(_pageIndex + 1);
	}

	bool	isFirstPage(){	return _pageIndex == 0; }
	bool	isLastPage() {  return showAllOffers ? _pageIndex == _genericPages.Count - 1 : _pageIndex == _specialPages.Count - 1; }

	void OnLeftClicked(SVButtonCallDelegate del)
	{
		// The pre-decrement moves the index first. SetPage then casts it back to the enum and
		// recomputes the clamped index.
		if(!isFirstPage())
			SetPage(--_pageIndex);
	}
	
	void OnRightClicked(SVButtonCallDelegate del)
	{
		if(!isLastPage())
			SetPage(++_pageIndex);
	}

	/// <summary>
	/// Flips the mode and reselects the same index, which SetPage clamps to the length of the newly
	/// active list.
	/// </summary>
	private void OnOfferToggleClicked() 
	{
		ShowAllOffers = !showAllOffers;
		SetPage(_pageIndex);
		SnapBetweenRows();
	}

	/// <summary>
	/// Horizontal movement is switched off only around SnapNow and then restored. Target clamping
	/// stays off afterwards.
	/// </summary>
	public void SnapBetweenRows()
	{
		SVSnappedPanel snappedPanel = scrollablePanelController.GetComponent<SVSnappedPanel>();
		snappedPanel.TargetClampingEnabled = false;
		snappedPanel.Horizontal = false;
		snappedPanel.SnapNow();
		snappedPanel.Horizontal = true;
	}

	void SetPage(int index)
	{
		SetPage((IAPPageCurrencyType)index);
	}

	public void SetPage(IAPPageCurrencyType pageType)
	{
		// These two page types always hide the toggle. Other pages show it only when Setup allowed
		// the toggle.
		if (pageType == IAPPageCurrencyType.SpecialCurrency || pageType == IAPPageCurrencyType.Consumables)
		{
			offerToggle.gameObject.SetActive(false);
		}
		else if (showToggleButton)
		{
			offerToggle.gameObject.SetActive(true);
		}

		currencyTypeName = IAPManager.IAPPageCurrencyTypeToString(pageType);

		RaiseViewPage(currencyTypeName, showAllOffers ? "all": "suggested");

		SVSnappedPanel snappedPanel = scrollablePanelController.GetComponent<SVSnappedPanel>();
		// The item is used without a null check, so every page's currency name must resolve to an
		// item.
		ProtoInventoryItem item = ItemManager.Instance.GetItem(currencyTypeName);
		ILocalizerToken token = item.GetItemNameToken();
		bannerLabel.text = ZLoc.T2("Dialogs", "IAPGetMore", "itemName", token);
		if (bannerIcon != null)
		{
			UIAtlas icon_atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.Icon);
			if(icon_atlas != null)
			{
				// MakePixelPerfect resets the sprite's scale, so the earlier scale is saved and
				// put back.
				Vector3 temp = bannerIcon.transform.localScale;
				bannerIcon.atlas = icon_atlas;
				bannerIcon.spriteName = item.Icon;
				bannerIcon.MakePixelPerfect();
				bannerIcon.transform.localScale = temp;
			}
		}
		
		_pageIndex = (int)pageType;

		// Example: a page type that casts to 3, in suggested mode with 2 special pages, gives
		// min(3, 1) = 1. The active list must not be empty, since the result indexes it.
		_pageIndex = showAllOffers ? Math.Min(_pageIndex, _genericPages.Count -1) : Math.Min(_pageIndex, _specialPages.Count -1);
		snappedPanel.SelectedItem = showAllOffers ? _genericPages[_pageIndex].transform : _specialPages[_pageIndex].transform;
		
		UpdateArrows();
	}

	/// <summary>
	/// The page is removed from both lists because it may sit in either. List.Remove leaves a list
	/// unchanged when the page is absent.
	/// </summary>
	public void RemovePage(IAPPage page)
	{
		_genericPages.Remove(page);
		_specialPages.Remove(page);
		// This destroys the page's whole GameObject, not only the IAPPage component.
		Destroy(page.gameObject);
	}

	/// <summary>
	/// Reacts to snaps from any panel, since the panel argument is not checked. Snapped objects
	/// without an IAPPage are ignored.
	/// </summary>
	private void OnPageChange(GameObject panel, GameObject page)
	{	
		IAPPage currentPage = page.GetComponent<IAPPage>();
		if (currentPage != null)
		{
			SetPage(currentPage.currencyType);	
		}
	}

	/// <summary>
	/// A tap closes the dialog and returns true to report the gesture as handled. Any other gesture
	/// is left unhandled.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
			return true;
		}
		return false;
	}

	public bool dialogClosing { get; private set; }
	void OnDialogClosing()
	{
		dialogClosing = true;
	}

	void OnDestroy()
	{
		IsDialogUp = false;
		TormeVexNotifications.PanelSnapped -= OnPageChange;
		TormeVexNotifications.DisablePurchaseEvent -= DisableInAppPurchase;
		TormeVexNotifications.EnablePurchaseEvent -= EnableInAppPurchase;

		leftNavigateButton.Clicked  -= OnLeftClicked;
		rightNavigateButton.Clicked -= OnRightClicked;

		// Raised on every destroy, whether or not the dialog went through OnDialogClosing.
		SVGameNotifications.RaiseIAPDialogClosed();

		// The HUD is restored only if this dialog hid it and the close path set dialogClosing.
		if(hideHUD && dialogClosing)
		{
			HUDTween.RaiseReset(HUDTweenType.disperse);
		}
	}

	void DisableInAppPurchase()
	{
		foreach(IAPPage page in _genericPages)
		{
			DisablePurchase(page);
		}

		foreach(IAPPage page in _specialPages)
		{
			DisablePurchase(page);
		}
	}

	/// <summary>
	/// Destroyed pages compare equal to null in Unity, so they are skipped here.
	/// </summary>
	void DisablePurchase(IAPPage page)
	{
		if (page != null)
		{
			page.DisablePurchase();
		}
	}

	void EnableInAppPurchase()
	{
		foreach(IAPPage page in _genericPages)
		{
			EnablePurchase(page);
		}
		
		foreach(IAPPage page in _specialPages)
		{
			EnablePurchase(page);
		}
	}

	void EnablePurchase(IAPPage page)
	{
		if (page != null)
		{
			page.EnablePurchase();
		}
	}
	
}
