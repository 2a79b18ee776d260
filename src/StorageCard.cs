/*
 * Shows one stored good, or a faded blank filler, as a touchable card in a storage grid.
 * StorageDialog.PopulateCell sets Dialog and OverrideAction and calls SetItem, which decides the
 * card's look and whether its delete button shows. A press shows a titled tooltip only when it
 * lands inside the card's box collider, and releasing hides it. A click selects the card and asks
 * the owning StorageDialog to deselect the others, then runs any override action; on the back
 * porch it closes the dialog and opens the market. OnCloseButtonClick opens a confirmation that
 * removes the whole stack from the currency inventory.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class StorageCard : SVTouchGridCell, IChoosableCell {
    public UILabel TitleLabel;
    public UILabel AmountLabel;
    public SVTooltip TooltipPrefab;
    public GameObject TooltipContainer;

    /// <summary>
    /// Null on filler cards because SetItem clears it for them, so every Item check below doubles
    /// as "is this a real good".
    /// </summary>
    protected ProtoData Item {
        get;
        private set;
    }

    /// <summary>
    /// Stack size from the last SetItem call with a real good; the delete confirmation names and
    /// removes this many units.
    /// </summary>
    protected int _amount;
    public UISprite ItemIcon;
    [HideInInspector]
    public Action OverrideAction;
    protected SVTooltip _tooltip;
    /// <summary>
    /// Base tooltip offsets read from the first tooltip shown, with zero meaning not yet read.
    /// Later shows add the extra offsets to this same base, so the offsets don't stack.
    /// </summary>
    protected float _toolTipInitX;
    protected float _toolTipInitY;

    /// <summary>
    /// Set only by Disabled; once it is true, OnClick ignores every click on this card.
    /// </summary>
    private bool _disableSelection;

    /// <summary>
    /// Found in Start as the panel above this card; OnClick uses it to ignore clicks on cards
    /// clipped out of view.
    /// </summary>
    private UIPanel _panel;
    protected FarmStorageType _type;
    /// <summary>
    /// Cached in Start; while the trading FTUE is active, ShowTooltip shows nothing.
    /// </summary>
    protected bool _ftueActive;
    public UISprite Selected;
    public UIButton closeButton;
    public GameObject enabledFrame;
    public GameObject disabledFrame;
    [HideInInspector]
    public GameObject Dialog;
    public double YToolTipOffset = 0.2;
    public float LeftToolTipOffset = 9;
    public bool IconPixelPerfect = true;

    /// <summary>
    /// Set to true by the first back porch click that closes the dialog, so later clicks neither
    /// close it again nor open a second market dialog.
    /// </summary>
    private bool _closing;

    private void Awake() {
        // Hidden at the start; SetItem only turns it on for a real good once storage is full
        // enough.
        if (closeButton != null)
            closeButton.gameObject.SetActive(false);
    }

    private void Start() {
        _ftueActive = SeafarerManager.IsTradingFTUEActive();
        _panel = UIPanel.Find(transform);
    }

    public virtual void ShowTooltip() {
        HideTooltip();
        // Fillers have a null Item, so they never get a tooltip.
        if (Item != null && TooltipPrefab != null && TooltipContainer != null && Dialog != null && !_ftueActive) {
            _tooltip = TitledTooltip.AddTooltip(
                TooltipContainer,
                TooltipPrefab.gameObject,
                Item.GetItemName(),
                Item.GetItemDescription());
            // Example: with LeftToolTipOffset 9 and an icon 90 wide, a card at local x 0 moves its
            // tooltip 0.1 away from the cached base x; cards elsewhere keep the prefab x.
            if (_toolTipInitX == 0)
                _toolTipInitX = _tooltip.offset.x;
            if (_toolTipInitY == 0)
                _toolTipInitY = _tooltip.offset.y;
            if (transform.localPosition.x == 0)
                _tooltip.offset.x = _toolTipInitX + LeftToolTipOffset / ItemIcon.width;
            // Y is always reset to the cached base plus YToolTipOffset, so the tooltip keeps the
            // same height on repeated shows.
            _tooltip.offset.y = _toolTipInitY + (float)YToolTipOffset;
        }
    }

    public void HideTooltip() {
        if (_tooltip != null) {
            _tooltip.Hide();
            _tooltip = null;
        }
    }

    public void ShowSelected() {
        if (Selected != null) {
            Selected.gameObject.SetActive(true);
            // StorageDialog then hides the selection frame on every other card in its grid.
            StorageDialog storageDialog = Dialog.GetComponent<StorageDialog>();
            if (storageDialog != null) {
                storageDialog.OnItemCardShowSelected(this);
            }
        }
    }
    
    public void HideSelected() {
        if (Selected != null) {
            Selected.gameObject.SetActive(false);
        }
    }

    private void OnDestroy() {
        HideTooltip();
    }

    /// <summary>
    /// Filler cells (itemInfo null) clear Item and their labels, hide the delete button and fade
    /// every child widget to alpha 0.5, then return without touching the icon. Real items restore
    /// alpha 1.
    /// </summary>
    public virtual void SetItem(ProtoData itemInfo, int amount, FarmStorageType type) {
        _type = type;
        if (Selected != null) {
            Selected.gameObject.SetActive(false);
        }
        
        if (itemInfo == null) {
            Item = null;
            if (TitleLabel != null) {
                TitleLabel.text = string.Empty;
            }

            if (AmountLabel != null) {
                AmountLabel.text = string.Empty;
            }

            if (closeButton != null) {
                closeButton.gameObject.SetActive(false);
            }

            UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in widgets) {
                Color c = widget.color;
                c.a = 0.5f;
                widget.color = c;
            }
            return;
        }
        Item = itemInfo;
        _amount = amount;

        foreach (UIWidget widget in gameObject.GetComponentsInChildren<UIWidget>()) {
            Color c = widget.color;
            c.a = 1f;
            widget.color = c;
        }

        // The delete button appears only when the fill ratio reaches the database threshold; with
        // a threshold of 0.9, for example, 90 of 100 slots must be used.
        if (closeButton != null && FarmStorageManager.Instance.FillRatio(_type) >= (float)PelneVexDatabase.GetSetting("VaultDeletionCapacityRatioThreshold")) {
            closeButton.gameObject.SetActive(true);
        }

        if (TitleLabel != null) {
            TitleLabel.text = Item.GetItemName();
        }

        AmountLabel.text = ZLoc.T2("Dialogs", "VaultCard_Quantity", "amount", amount);
        // Each back porch card stands for a single unit, so the quantity label is hidden.
        if (_type == FarmStorageType.BackPorch) {
            AmountLabel.gameObject.SetActive(false);
        }

        if (Item is ProtoInventoryItem) {
            UIHelper.SetIcon((Item as ProtoInventoryItem).Icon, ItemIcon, IconPixelPerfect);
        } else if (Item is IProtoItem) {
            UIHelper.SetIcon((Item as IProtoItem).icon, ItemIcon, IconPixelPerfect);
        }
    }

    public override void OnPress(bool pressed) {
        if (_type == FarmStorageType.BackPorch)
            return;

        if (pressed) {
            // The tooltip needs the UI camera's last hit point to fall inside this card's collider
            // bounds; a release hides it wherever it happens.
            Vector3 hit = UICamera.lastHit.point;
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            if (boxCollider != null) {
                if (boxCollider.bounds.Contains(hit)) {
                    ShowTooltip();
                }
            }
        } else {
            HideTooltip();
        }

        Animation anim = GetComponent<Animation>();
        // The press animation plays only on press-down, and only if this object's Animation has
        // that clip.
        if (pressed && anim != null && anim.GetClip("VaultCard_In") != null) {
            anim.Play("VaultCard_In");
        }
    }

    public override void OnHeld() {
    }

    public override void OnClick() {
        if (!_panel.IsVisible(transform.position)) {
            return;
        }
        if (_disableSelection) {
            return;
        }
        if (Item != null) {
            ShowSelected();
        }
        if (OverrideAction != null) {
            OverrideAction();
        }

        // On the back porch the click must land inside the collider, as in OnPress. The dialog
        // closes before the market opens on this item's id.
        if (Item != null && _type == FarmStorageType.BackPorch && !_closing && Dialog != null && Dialog.GetComponent<SVDialog>() != null) {
            Vector3 hit = UICamera.lastHit.point;
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            if (boxCollider != null) {
                if (boxCollider.bounds.Contains(hit)) {
                    _closing = true;
                    SVUIManager.Instance.CloseDialog(Dialog, false);
                    Market.OpenDialog(Item.id);
                }
            }
        }
    }

    private void OnCloseButtonClick() {
        // Item is non-null here because SetItem turns the delete button on only for real goods.
        // The one callback lines up by index with the one confirm button.
        string title = ZLoc.T2("Dialogs", "VaultDelete_Title", "item", Item.GetItemNameToken(_amount));
        string description = ZLoc.T2("Dialogs", "VaultDelete_Description", "item", Item.GetItemNameToken(_amount), "amount", _amount);
        string confirm = ZLoc.T("Dialogs", "VaultDelete_Confirm");
        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(title, description, new[] { confirm });
        dialog.SetButtonCallbacks(new Action[] { OnConfirmDelete });
        dialog.DismissOnFocusOutside = true;
        dialog.DismissOnAnyButton = true;
        dialog.ShowCloseButton = true;
    }

    private void OnConfirmDelete() {
        // Removes the whole stack in one call under the StorageDelete reason, then announces the
        // storage type, id and amount.
        InventoryHelper.Currency.Remove(Item.id, _amount, "StorageDelete", null);
        SVGameNotifications.RaiseStorageDeleteResource(_type, Item.id, _amount);
    }

    public void Disabled(string tipText) {
        // Blocks every later click and swaps the enabled frame for the disabled one.
        _disableSelection = true;

        if (enabledFrame != null)
        {
            enabledFrame.SetActive(false);
        }

        if (disabledFrame != null)
        { 
            disabledFrame.SetActive(true);
        }
    }
    /// <summary>
    /// Accepts every index and data value.
    /// </summary>
    public virtual bool DoesApply(int index, object data) {
        return true;
    }
}
