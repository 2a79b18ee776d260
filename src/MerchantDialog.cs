/*
 * Runs the merchant dialog. Setup builds one offer cell per refreshed offer from the merchant
 * component, picks a cell prefab by how many items the offer holds, and wires each cell's sell,
 * dismiss and unveil events back to this dialog. Each callback asks the merchant for the offer at
 * the same index, updates or rebuilds the cell in place and raises OfferChanged. While the dialog
 * is open it keeps the mini HUD game state pushed; closing pops that state and resets the HUD
 * tween. The FTUE helpers lock every cell but one and point an arrow at it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Legacy.Wellezo.Dravalin.ZLocalization;


public class MerchantDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	public GameObject MerchantOfferCellPrefab;
	public GameObject MerchantBundleOfferCellPrefab;
	public GameObject MerchantPairOfferCellPrefab;
	public GameObject ItemGrid;
	public GameObject BundleItemGrid;
	public UILabel TitleLabel;
	public UILabel NameLabel;
	public UILabel IntroLabel;
	public GameObject SpeechBubblePos;
	public UIDragScrollView DragPanelContents;
	public AnimationRandomizer CharacterAnimation;
	public AnimationRandomizer AnimalAnimation;
	public string [] CharacterAnimationNames = {"idle_to_celebrate_01", "celebrate_01", "celebrate_to_idle_01"};
	public string AnimalAnimationName = "celebrate_01";
	public Vector2 HUDShift;
	public GameObject SpeechBubblePrefab;

	protected string _merchantId;
	protected MerchantManagerComponent _merchant;
	protected ProtoMerchant _merchantData;

	public GameObject FTUECharacter;
	public GameObject FTUESpeechBubble;
	
	/// <summary>
	/// Cells in the order they were added; unveil swaps a cell in place, so each slot keeps its
	/// position.
	/// </summary>
	protected List<MerchantOfferCell> _offerCells;
	public List<MerchantOfferCell> OfferCells
	{
		get
		{
			return _offerCells;
		}
	}

	/// <summary>
	/// Raised after every sell, dismiss or unveil handled here.
	/// </summary>
	public event System.Action OfferChanged;

	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);

		// The prevent flag is set only around the push, matching the pop in OnDialogClosing.
		HUDTween.MomentarilyPreventOtherTweens = true;
		SVGameStateManager.Instance.PushGameState(MiniHudState.Instance);
		HUDTween.MomentarilyPreventOtherTweens = false;
	}

	protected virtual void OnDestroy ()
	{
		HideSpeechBubble();
	}

	void OnDialogClosing()
	{
		if(_offerCells != null)
		{
			foreach(MerchantOfferCell offerCell in _offerCells.ToList()) // ToList since this may cause a SetData callback which modifies the list
			{
				if(offerCell != null)
					offerCell.UnveilCheck();
			}
		}
		HideSpeechBubble();
		var merchantState = SVGameStateManager.Instance;
		if (merchantState != null)
		{
			HUDTween.MomentarilyPreventOtherTweens = true;
			merchantState.PopGameState(MiniHudState.Instance);
			HUDTween.MomentarilyPreventOtherTweens = false;

			HUDTween.RaiseReset(HUDTweenType.disperse);
		}
	}
	
	public void ShowSpeechBubble(string text)
	{
		SpeechBubble.AttachSpeechBubble(SpeechBubblePrefab, SpeechBubblePos, text);
	}

	public void HideSpeechBubble()
	{
		SpeechBubble.RemoveSpeechBubble();
	}

	public virtual void Setup (MerchantManagerComponent merchant)
	{
		_merchant = merchant;
		_merchantId = merchant.merchantId;
		_offerCells = new List<MerchantOfferCell>(0);

		// With no merchant data or no item manager, Setup stops with an empty cell list and sets
		// no labels.
		_merchantData = _merchant.GetMerchant(string.Empty);

		if (_merchantData == null)
		{
			return;
		}

		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			return;
		}
	
		List<MerchantOffer> offers = null;

		offers = merchant.GetRefreshedOffers();

		if (NameLabel != null)
		{
			NameLabel.text = ZLoc.T("Item", _merchantData.id + "_name");
		}
		if (TitleLabel != null)
		{
			TitleLabel.text = _merchantData.GetItemName();
		}
		if (IntroLabel != null)
		{
			IntroLabel.text = ZLoc.T("Item", _merchantData.id + "_description");
		}

		if (offers != null)
		{
			foreach (MerchantOffer data in offers)
			{
				AddOfferCell(data);
			}

			// Counts the cells whose Checked flag is set; this count and the offer count are sent
			// with the view_dialog stat.
			int unrevealedCount = 0;
			if (_offerCells != null)
			{
				foreach (MerchantOfferCell offerCell in _offerCells)
				{
					if ((offerCell != null) && offerCell.Checked)
					{
						unrevealedCount++;
					}
				}
			}

			StatManager.Instance.TrackCount(
				"game_actions", 
				"merchants", 
				_merchantId, 
				"view_dialog",
				offers.Count.ToStringInvariant(), unrevealedCount.ToStringInvariant());

		}
	}

	public void ShowCharacterWithSpeechBubble(string zLocKey, float yOffset = 100f)
	{
		// Shown only while the FTUE runs and a character object is assigned. The bubble's x and z
		// offsets are fixed and only y comes from the caller.
		if (FTUEManager.IsFTUEActive() && (FTUECharacter != null))
		{
			FTUECharacter.SetActive(true);
			SpeechBubble bubble = SpeechBubble.AttachSpeechBubble(SpeechBubblePrefab, FTUESpeechBubble, ZLoc.T("Quest", zLocKey));
			bubble.Offset = new Vector3(-383f, yOffset, -320f);
		}
	}

	/// <summary>
	/// Drag and press events are forwarded to the drag scroll view, so a drag that starts on a
	/// button or icon still scrolls the list.
	/// </summary>
	protected void ForwardEventsForDrag(GameObject go)
	{
		if (go != null)
		{
			UIForwardEvents fwdEvt = go.AddComponent<UIForwardEvents>();
			fwdEvt.onDrag = true;
			fwdEvt.onPress = true;
			fwdEvt.target = DragPanelContents.gameObject;
		}
	}
	
	/// <summary>
	/// Read each time a cell is set up, so it compares the player's current level against the
	/// merchant's canDismissLevel.
	/// </summary>
	public bool DismissUnlocked
	{
		get
		{
			int playerLevel = SVLevelManager.Instance.Level;
			return (playerLevel >= this._merchantData.canDismissLevel);
		}
	}

	// override to create another kind of cell instead
	protected virtual MerchantOfferCell NewOfferCell (MerchantOffer data = null)
	{
		// One item uses the single cell in ItemGrid; two items use the pair cell and three or more
		// the bundle cell, both in BundleItemGrid. Zero items or a missing bundle grid fall back
		// to the single cell, so a three-item offer without BundleItemGrid gets a single cell.
		GameObject go = null;
		if (data.items.Length == 1)
		{
			go = NGUITools.AddChild(ItemGrid, MerchantOfferCellPrefab);
		}
		else if (data.items.Length == 2 && BundleItemGrid != null)
		{
			go = NGUITools.AddChild(BundleItemGrid, MerchantPairOfferCellPrefab);
		}
		else if (data.items.Length > 2 && BundleItemGrid != null)
		{
			go = NGUITools.AddChild(BundleItemGrid, MerchantBundleOfferCellPrefab);
		}
		else
		{
			go = NGUITools.AddChild(ItemGrid, MerchantOfferCellPrefab);
		}

		MerchantOfferCell cell = go.GetComponent<MerchantOfferCell>();
		cell.waitSeconds = _merchant.GetWaitSeconds();
		cell.MerchantId = _merchantId;
		cell.Setup(data, DismissUnlocked);
		// Callbacks are subscribed here for every cell, including cells built again on unveil.
		cell.Dismiss += this.OfferCellDismissCallback;
		cell.Sold += this.OfferCellSoldCallback;
		cell.Unveil += this.OfferCellUnveilCallback;

		ForwardEventsForDrag(cell.SellButton.gameObject);
		ForwardEventsForDrag(cell.BuyThroughButton.gameObject);

		if (cell.Icon1 != null)
		{
			ForwardEventsForDrag(cell.Icon1.gameObject);
		}

		if (cell.Icon2 != null)
		{
			ForwardEventsForDrag(cell.Icon2.gameObject);
		}

		if (cell.Icon3 != null)
		{
			ForwardEventsForDrag(cell.Icon3.gameObject);
		}
		
		return cell;
	}
	
	public void AddOfferCell(MerchantOffer data = null)
	{
		_offerCells.Add(NewOfferCell(data));
	}

	// Upon a successful purchase replace this cell with another random nonlocktimer cell
	public void OfferCellSoldCallback(MerchantOfferCell mo)
	{
		// mo item was purchased
		
		// get another random item
		MerchantOffer data = _merchant.NewOffer(mo.data.index);
		
		// The cell keeps its place; only its data is swapped for the merchant's new offer at the
		// same index.
		mo.data = data;

		// only animate if there is an animation
		if (CharacterAnimation != null)
		{
			CharacterAnimation.TriggerAnim(CharacterAnimationNames);
		}
		
		if (AnimalAnimation != null)
		{
			AnimalAnimation.TriggerAnim(new string[] { AnimalAnimationName });
		}

		// remove ftue arrow and mark cell as ftue locked
		if (FTUEManager.IsFTUEActive())
		{
			mo.FTUELocked = true;
			BouncyArrow.RemoveArrow();
			HideSpeechBubble();
		}

		if (OfferChanged != null)
		{
			OfferChanged();
		}
	}

	// Callback when that item was dismissed
	public void OfferCellDismissCallback(MerchantOfferCell mo)
	{
		// The merchant returns the offer now held at this index, and the same cell is set up again
		// with it.
		MerchantOffer data = _merchant.DismissOffer(mo.data.index);
		
		mo.Setup(data, DismissUnlocked);

		if (OfferChanged != null)
		{
			OfferChanged();
		}
	}
	
	public void OfferCellUnveilCallback(MerchantOfferCell mo)
	{
		int offerIdx = _offerCells.IndexOf(mo);
		MerchantOffer offer = mo.data;
		Vector3 position = mo.transform.localPosition;
		// Detached first because Unity defers Destroy to the end of the frame, so the old cell
		// leaves the grid at once. The new cell then takes its list slot and local position.
		mo.transform.parent = null;
		Destroy(mo.gameObject);
		offer.state = string.Empty;
		offer.dismissTime = 0;
		_offerCells[offerIdx] = NewOfferCell(offer);
		_offerCells[offerIdx].transform.localPosition = position;

		SVGameManager.RequestSaveUserBlob();
		if (OfferChanged != null)
		{
			OfferChanged();
		}
	}
	
	public void FTUEForceOfferCellInteraction(string itemId, BouncyArrow.ArrowDirection arrow = BouncyArrow.ArrowDirection.Right)
	{
		SVDialog dialog = this.gameObject.GetComponent<SVDialog>();
		// The scrim's tap handler has its Dialog reference cleared, so during the forced step it
		// has no dialog to act on.
		SVDismissDialogOnTap bg = dialog.dialogScrim.GetComponent<SVDismissDialogOnTap>();
		if (bg)
		{
			bg.Dialog = null;
		}

		//First lock all the cells
		foreach (MerchantOfferCell mo in _offerCells)
		{
			mo.FTUELocked = true;
		}
		// GetCellWithItem returns the first cell whose offer has this item id, or null. With null,
		// every cell stays locked and no arrow is shown.
		MerchantOfferCell targetMo = GetCellWithItem(itemId);
		//Unlock the cell with the item the user should interact with and point to it with an arrow
		if (targetMo != null)
		{
			targetMo.FTUELocked = false;
			BouncyArrow.AttachArrow(targetMo.SellButton.gameObject, arrow, 0.05f, 0, BouncyArrow.ArrowStyle.TapXL, 0f, BouncyArrow.ArrowFlipping.None);
			BouncyArrow.SetOffset(targetMo.SellButton.gameObject,new Vector3(0.0f, 0.0f, 400.0f));
		}

	}

	public MerchantOfferCell GetCellWithItem(string itemId)
	{
		foreach (MerchantOfferCell mo in _offerCells)
		{
			if (mo.data.itemId == itemId)
			{
				return mo;
			}
		}
		return null;
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		var gameStateManager = SVGameStateManager.Instance;
		if(gameStateManager != null && 
		   gameStateManager.CurrentState() == (SVGameState)ForcedQuestZaldeLin.Instance)
		{	// Don't allow the back button when showing forced quest flow
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
			flags.BackButtonEnabled = false;
		}
	}

}
