/*
 * Lists the goods held in one FarmStorageType as cards in a streaming scroll panel, with a
 * capacity meter, an upgrade section and a slide-in upgrade panel. Start either shows the locked
 * panel for a locked back porch and stops there, or it finds the enclosing SVDialog, picks the
 * FTUE mode, pushes the mini HUD state, calls Populate and subscribes to upgrade and resource
 * notifications. Populate rebuilds _items through GetItemsToShow and pads it with blank entries.
 * PerformFetch hands out slices of _items, and PopulateCell fills each StorageCard from one entry.
 * Cards report their selection back through OnItemCardShowSelected, and OnDestroy removes the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using System.Linq;
using StreamingScrollPanelListExtension;

public class StorageDialog : MonoBehaviour, ISVStreamingScrollPanel {
    public FarmStorageType Type;
    public SVStreamingScrollPanelDataManager StreamingScrollPanelDataManager;
    public UISlider CapacityBar;
    public SVLocLabel TotalLabel;
    public SVLocLabel EmptyLabel;
    public GameObject postUpgradeParticles;
    public StorageUpgradeDialog upgradeDialog;
    public Transform upgradeDialogDeployMarker;
    public Transform upgradeDialogRetractMarker;
    public GameObject UpgradeSectionPrefab;
    public GameObject UpgradeSectionAnchor;
    public GameObject UpgradeButtonOn;
    public GameObject UpgradeButtonOff;

    /// <summary>
    /// Cleared in Start whenever an FTUE is active; while it is false, PopulateCell hides each
    /// card's delete button and detaches it.
    /// </summary>
    public bool AllowItemRemoval = true;
    /// <summary>
    /// Minimum number of silo cards; Populate adds blank entries up to this count.
    /// </summary>
    public int NumDefaultSlots = 9;
    private StorageUpgradeDialog _upgradeSection;
    /// <summary>
    /// Rebuilt by each Populate and null before the first one, so PerformFetch does nothing until
    /// then.
    /// </summary>
    private List<ProtoData> _items;
    private SVDialog _dialog;
    private Collider _upgradeDialogCollider;

    public delegate void OverrideActionDelegate(string selectedItem);
    public delegate bool FilterDelegate(ProtoInventoryItem item);
    /// <summary>
    /// Returns the count to show for an item, and zero hides it. When it is set, GetItemsToShow
    /// ignores showInStorage and Filter, and PopulateCell uses it to adjust the displayed amount.
    /// </summary>
    public delegate int FilterAndCountDelegate(ProtoInventoryItem item, int count);

    public OverrideActionDelegate OverrideAction;
    public FilterDelegate Filter;
    public FilterAndCountDelegate BackFortyFilter;
    /// <summary>
    /// Replaces the x of the drag panel's clip region at the end of each Populate.
    /// </summary>
    public float ClippingCenterX;

    public GameObject LockedPanel;
    public GameObject UnlockedPanel;

    protected virtual void Start() {
        // A locked back porch only swaps panels. Nothing is subscribed or populated, and Populate
        // returns early while LockedPanel is active.
        if (Type == FarmStorageType.BackPorch && !BackPorchManager.Instance.IsUnlocked()) {
            if (UnlockedPanel != null) {
                UnlockedPanel.SetActive(false);
            }
            if (LockedPanel != null) {
                LockedPanel.SetActive(true);
            }
        } else {
            FarmStorageManager.Instance.LoadSilo();

            _dialog = null;
            // Walks up from this object, itself included, to the first object with SVDialog;
            // _dialog stays null if none is found.
            for (Transform t = transform; _dialog == null && t != null; t = t.parent) {
                _dialog = t.gameObject.GetComponent<SVDialog>();
            }

            // The trading FTUE is checked before the back porch FTUE, and only the back porch one
            // shows speech and blocks the dialog.
            if (SeafarerManager.IsTradingFTUEActive()) {
                _ftueActive = FTUE.Trading;
            } else if (BackPorchManager.IsFtueActive()) {
                _ftueActive = FTUE.BackPorch;
                SpeechForFTUE("backporch_ftue_welcome");

                if (_dialog != null) {
                    UIHelper.DisableTapOutside(_dialog.gameObject);
                    // During the back porch FTUE, tap-outside is disabled and a full-screen
                    // collider, with its center moved to z -100, sends its clicks to
                    // OnTapBackPorch. Any tap then closes the dialog and clears the FTUE prompt
                    // and arrow.
                    BoxCollider _bgCollider = SVUIManager.Instance.AddFullScreenCollider(_dialog);
                    if (_bgCollider != null) {
                        _bgCollider.center = new Vector3(_bgCollider.center.x, _bgCollider.center.y, -100);
                        UIButtonMessage message = _bgCollider.gameObject.AddComponent<UIButtonMessage>();
                        if (message != null) {
                            message.trigger = UIButtonMessage.Trigger.OnClick;
                            message.target = gameObject;
                            message.functionName = "OnTapBackPorch";
                        }
                    }
                }
            } else {
                _ftueActive = FTUE.None;
            }

            if (_ftueActive != FTUE.None) {
                AllowItemRemoval = false;
            }

            // Toasts stay off while the dialog is open; OnDialogClosing and OnDestroy turn them
            // back on.
            FarmStorageManager.Instance.ToasterEnabled = false;

            if (gameObject.GetComponent<SVDialog>() != null || gameObject.GetComponentInParent<SVDialog>() != null) {
                if (SVGameStateManager.Instance != null) {
                    MiniHudState.Instance.SetPosition(MiniHudState.MiniHudPosition.Right, false);
                    // The mini HUD state is pushed only if it isn't already current, and
                    // OnDialogClosing pops it.
                    if (SVGameStateManager.Instance.CurrentState() != MiniHudState.Instance) {
                        HUDTween.RaiseTween(HUDTweenType.disperse, null);
                        SVGameStateManager.Instance.PushGameState(MiniHudState.Instance);
                    }
                }
            }

            if (upgradeDialog != null && Type == FarmStorageType.BackPorch) {
                upgradeDialog.Setup();
                _upgradeDialogCollider = upgradeDialog.GetComponent<Collider>();
            }
            Populate();
            // OnDestroy removes these handlers even on the locked path, where they were never
            // added; removing a handler that was never added has no effect.
            SVGameNotifications.StorageUpgrade += OnStorageUpgrade;
            TormeVexNotifications.ResourceChanged += OnResourceChange;
            if (postUpgradeParticles != null) {
                postUpgradeParticles.SetActive(false);
            }
        }
    }

    private void OnTapBackPorch() {
        if (_ftueActive == FTUE.BackPorch) {
            if (_dialog != null) {
                SVUIManager.Instance.CloseDialog(_dialog.gameObject, false);
            }
            FTUENotifDialog.HideDialog();
            BouncyArrow.RemoveArrow();
        }
    }

    private void SpeechForFTUE(string locKey) {
        // Speech shows only during the back porch FTUE.
        if (_ftueActive == FTUE.BackPorch) {
            string characterImage = "Marie_Merryweather_01";
            FTUENotifDialog.ShowDialog("Dialogs", locKey, characterImage, false, null);
            if (FTUENotifDialog.Instance != null) {
                FTUENotifDialog.Instance.transform.localPosition = new Vector3(0, -25, 0);
            }
        }
    }

    private enum FTUE {
        None = 0,
        Trading,
        BackPorch
    }
    
    private FTUE _ftueActive;
    private StorageCard _ftueCell;

    private bool _ftueWasEmpty;

    /**
     * @return true if storage dialog was empty at the start of the FTUE, false otherwise
     */
    public bool StartFTUE() {
        // True only while an FTUE mode is active and GetItemsToShow found no real goods during it;
        // _ftueWasEmpty is only ever set to true.
        return (_ftueActive != FTUE.None ? _ftueWasEmpty : false);
    }

    protected virtual void OnResourceChange(string inventoryName, string itemName, int curAmount, int delta,
        bool updateHud = true) {
        // Stored goods live in the currency inventory, which StorageCard.OnConfirmDelete also
        // removes from, so any non-coin currency change rebuilds the list.
        if (inventoryName == "currency" && itemName != "coin") {
            Populate();
        }
    }

    private void OnDialogClosing() {
        // Undoes what Start set: toasts come back on, the mini HUD state is popped and the HUD
        // disperse tween is reset.
        FarmStorageManager.Instance.ToasterEnabled = true;
        if (SVGameStateManager.Instance != null) {
            SVGameStateManager.Instance.PopGameState(MiniHudState.Instance);
        }
        HUDTween.RaiseReset(HUDTweenType.disperse, null);
    }

    protected virtual void OnDestroy() {
        if (FarmStorageManager.Instance != null) {
            FarmStorageManager.Instance.ToasterEnabled = true;
        }
        SVGameNotifications.StorageUpgrade -= OnStorageUpgrade;
        TormeVexNotifications.ResourceChanged -= OnResourceChange;
    }

    private void OnStorageUpgrade(FarmStorageType type) {
        // The upgraded type is not compared with Type, so every subscribed dialog refreshes its
        // meter and shows its particles.
        RefreshStorageMeter();
        if (postUpgradeParticles != null) {
            postUpgradeParticles.SetActive(true);
        }
        // Repopulate the back porch every time we upgrade
        if (Type == FarmStorageType.BackPorch) {
            Populate();
        }
    }

    public void DeployUpgradeDialog() {
        if (upgradeDialog != null && upgradeDialogDeployMarker != null) {
            upgradeDialog.Setup();
            // _upgradeDialogCollider is only assigned in Start for the back porch; other types
            // fetch it here on first deploy.
            if (_upgradeDialogCollider == null) {
                _upgradeDialogCollider = upgradeDialog.GetComponent<Collider>();
            }
            // The enabled collider lets the panel take clicks while it is shown;
            // RetractUpgradeDialog disables it again.
            _upgradeDialogCollider.enabled = true;
            ZTween.MoveTo(upgradeDialog.gameObject, upgradeDialogDeployMarker.position, 0.3f, ZTween.Ease.EaseOutQuad);
        }
    }

    private void RetractUpgradeDialog() {
        if (upgradeDialog != null && upgradeDialogRetractMarker != null) {
            // Needs _upgradeDialogCollider to have been set by Start or by DeployUpgradeDialog.
            _upgradeDialogCollider.enabled = false;
            ZTween.MoveTo(upgradeDialog.gameObject, upgradeDialogRetractMarker.position, 0.3f, ZTween.Ease.EaseInQuad);
        }
    }

    private void OnCancelUpgradeButtonClick() {
        // An enabled collider means the panel is deployed, so cancel retracts only a panel that is
        // out.
        if (upgradeDialog != null && _upgradeDialogCollider != null && _upgradeDialogCollider.enabled) {
            RetractUpgradeDialog();
        }
    }

    private void OnUpgradePanelClick() {
        RetractUpgradeDialog();
    }

    private void OnUpgradeButtonClick() {
        DeployUpgradeDialog();
    }

    protected virtual List<ProtoData> GetItemsToShow() {
        List<ProtoData> items = new List<ProtoData>(0);
        // For every type, ids with a zero count or no database entry are skipped.
        foreach (KeyValuePair<string, int> kvp in FarmStorageManager.Instance.GetItems(Type)) {
            string id = kvp.Key;
            int count = kvp.Value;
            // Don't show if nothing in store
            if (count == 0) {
                continue;
            }
            ProtoData itemRef = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(id);
            if (itemRef == null) {
                continue;
            }

            // On the back porch each unit of a market item becomes its own entry, so 3 units give
            // 3 cards. Ids that are not market items are dropped.
            if (Type == FarmStorageType.BackPorch) {
                IProtoMarketItem pmi = itemRef as IProtoMarketItem;
                if (pmi != null) {
                    for (int i = 0; i < count; ++i) {
                        items.Add(itemRef);
                    }
                }
                continue;
            }

            ProtoInventoryItem item = itemRef as ProtoInventoryItem;
            if (item != null) {
                // Here the filtered count only decides whether to drop the item; PopulateCell
                // applies the filter again to get the displayed amount.
                if (BackFortyFilter != null) {
                    count = BackFortyFilter(item, count);
                    if (count == 0) {
                        continue;
                    }
                } else if (item.showInStorage == false) {
                    continue;
                } else if (Filter != null && !Filter(item)) {
                    continue;
                }

                items.Add(itemRef);
            }
        }

        // Records that an FTUE started with no real goods; the check runs before Populate adds
        // padding.
        if (_ftueActive != FTUE.None && items.Count == 0) {
            _ftueWasEmpty = true;
        }

        if (Type == FarmStorageType.BackPorch) {
            // Back porch entries appear in the reverse of the storage's enumeration order.
            items.Reverse();
        } else {
            ProtoThemedContent _theme = null;

            string activeTheme = ThemedContentManager.GetActiveThemeId();
            if (!string.IsNullOrEmpty(activeTheme)) {
                _theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeTheme);
            }

            // Items in the active theme's topSortedStoredItems come first, and after that higher
            // stored counts lead: an item with 12 sorts before one with 5. List.Sort is not
            // stable, so ties can come in any order.
            items.Sort((a, b) => {
                if (_theme != null && _theme.topSortedStoredItems != null) {
                    if (_theme.topSortedStoredItems.Contains(a.id) && !_theme.topSortedStoredItems.Contains(b.id)) {
                        return -1;
                    }
                    if (!_theme.topSortedStoredItems.Contains(a.id) && _theme.topSortedStoredItems.Contains(b.id)) {
                        return 1;
                    }
                }
                return FarmStorageManager.Instance.GetItemCount(b.id).CompareTo(FarmStorageManager.Instance.GetItemCount(a.id));
            });
        }

        return items;
    }

    private void RefreshStorageMeter() {
        // The upgrade button shows its active state only when no FTUE is running.
        bool test = _ftueActive == FTUE.None;

        if (UpgradeButtonOn != null) {
            UpgradeButtonOn.SetActive(test);
        }

        if (UpgradeButtonOff != null) {
            UpgradeButtonOff.SetActive(!test);
        }

        int total = FarmStorageManager.Instance.GetTotalItemsCount(Type);
        int limit = FarmStorageManager.Instance.CurrentItemLimit(Type);
        if (TotalLabel != null) {
            TotalLabel.Localize("current", total, "max", limit);
        }

        // A zero limit leaves the bar as it was; otherwise 45 of 60 gives a value of 0.75.
        if (CapacityBar != null && limit > 0) {
            CapacityBar.value = (float) total / (float) limit;
        }
    }

    public void Populate() {
        if (LockedPanel != null && LockedPanel.activeSelf) {
            return;
        }

        // The upgrade section is created once under its anchor, and later calls only run its Setup
        // again.
        if (UpgradeSectionPrefab != null) {
            if (_upgradeSection != null) {
                _upgradeSection.Setup();
            } else {
                var child = NGUITools.AddChild(UpgradeSectionAnchor, UpgradeSectionPrefab);
                var section = child.GetComponent<StorageUpgradeDialog>();
                if (section != null) {
                    section.Type = Type;
                    section.Setup();
                    _upgradeSection = section;
                }
            }
        }

        RefreshStorageMeter();

        _items = GetItemsToShow();

        // Silo padding: 4 goods with 9 default slots add 5 blank ProtoInventoryItem entries.
        if (_items.Count < NumDefaultSlots && Type == FarmStorageType.Silo) {
            int size = NumDefaultSlots - _items.Count;
            for (int i = 0; i < size; ++i) {
                _items.Add(new ProtoInventoryItem());
            }
        }

        // The back porch is padded up to its current item limit with blank ProtoDecoration
        // entries, so every slot shows a card.
        if (Type == FarmStorageType.BackPorch) {
            int limit = FarmStorageManager.Instance.CurrentItemLimit(Type);
            if (_items.Count < limit) {
                int size = limit - _items.Count;
                for (int i = 0; i < size; ++i) {
                    _items.Add(new ProtoDecoration());
                }
            }
        }

        // Because of the padding, this label shows only when nothing at all, padding included,
        // ended up in the list.
        if (EmptyLabel != null) {
            EmptyLabel.gameObject.SetActive(_items.Count == 0);
        }

        StreamingScrollPanelDataManager.Reset(true);

        // Update clipping center
        if (StreamingScrollPanelDataManager.StreamingPanel.DragPanel != null) {
            // Only the clip region's x changes; its y and its size are kept.
            UIPanel panel = StreamingScrollPanelDataManager.StreamingPanel.DragPanel.gameObject.GetComponent<UIPanel>();
            if (panel != null) {
                panel.baseClipRegion = new Vector4(
                    ClippingCenterX,
                    panel.baseClipRegion.y,
                    panel.baseClipRegion.z,
                    panel.baseClipRegion.w);
            }
        }
    }

    public void PopulateCell(GameObject cellGameObject, object data) {
        GameObject dialog = gameObject;
        // Stops at the first object with SVDialog, or at the root if there is none above.
        while (dialog != null && dialog.GetComponent<SVDialog>() == null && dialog.transform.parent != null) {
            dialog = dialog.transform.parent.gameObject;
        }

        ProtoData itemInfo = (ProtoData)data;
        StorageCard card = cellGameObject.GetComponent<StorageCard>();
        if (card != null) {
            GameObject scrollableHitZone = StreamingScrollPanelDataManager.StreamingPanel.ScrollableHitZone;
            // Null entries and entries with a null id are treated as fillers.
            if (itemInfo == null || itemInfo.id == null) {
                card.Dialog = dialog;
                card.SetItem(null, 0, Type);
                if (scrollableHitZone != null) {
                    // A recycled cell reuses the forwarder it already has.
                    UIForwardEvents forwarder = card.gameObject.GetComponent<UIForwardEvents>();
                    if (forwarder == null) {
                        forwarder = card.gameObject.AddComponent<UIForwardEvents>();
                    }
                    // Drag, press, click and scroll go on to the scrollable hit zone, so a drag
                    // that starts on a card can still scroll the panel.
                    forwarder.onDrag = true;
                    forwarder.onPress = true;
                    forwarder.onClick = true;
                    forwarder.onScroll = true;
                    forwarder.target = scrollableHitZone;
                }
            } else {
                ProtoInventoryItem protoInventoryItem = (data as ProtoInventoryItem);
                // The amount comes from this storage type and is then adjusted by BackFortyFilter
                // for inventory items. The back porch forces 1 because each unit has its own card.
                int amount = FarmStorageManager.Instance.GetItemCount(Type, itemInfo.id);
                if (BackFortyFilter != null && protoInventoryItem != null) {
                    amount = BackFortyFilter(protoInventoryItem, amount);
                }
                if (Type == FarmStorageType.BackPorch) {
                    amount = 1;
                }
                card.Dialog = dialog;
                card.SetItem(itemInfo, amount, Type);
                // Setting the card's closeButton to null stops SetItem from turning the button
                // back on when this card is reused.
                if (!AllowItemRemoval && card.closeButton != null) {
                    card.closeButton.gameObject.SetActive(false);
                    card.closeButton = null;
                }

                // Back forty items that are not available on web are disabled, with the web level
                // and item name put into a localized message.
                if (BackFortyFilter != null && protoInventoryItem != null && !BackFortyManager.Instance.IsAvailableOnWeb(protoInventoryItem.id)) {
                    int webLevel = BackFortyManager.Instance.GetWebLevel(protoInventoryItem.id);
                    string disabledLoc = ZLoc.T2("Dialogs", "backforty_disabled_on_web", "levelNum", webLevel, "itemName", protoInventoryItem.GetItemName());
                    card.Disabled(disabledLoc);
                }

                if (OverrideAction != null) {
                    // The wrapper captures this entry's id and checks OverrideAction again at
                    // click time, in case it has been cleared since.
                    card.OverrideAction = () => {
                        if (OverrideAction != null) {
                            OverrideAction(itemInfo.id);
                        }
                    };
                }
                if (scrollableHitZone != null) {
                    UIForwardEvents forwarder = card.gameObject.GetComponent<UIForwardEvents>();
                    if (forwarder == null) {
                        forwarder = card.gameObject.AddComponent<UIForwardEvents>();
                    }
                    forwarder.onDrag = true;
                    forwarder.onPress = true;
                    forwarder.onClick = true;
                    forwarder.onScroll = true;
                    forwarder.target = scrollableHitZone;
                    // A tap sound component is added only once and set to play sndTap on click.
                    PlaySoundOnEvent playSoundOnEvent = card.gameObject.GetComponent<PlaySoundOnEvent>();
                    if (playSoundOnEvent == null) {
                        playSoundOnEvent = card.gameObject.AddComponent<PlaySoundOnEvent>();
                    }
                    playSoundOnEvent.eventID = PlaySoundOnEvent.EventID.OnClick;
                    playSoundOnEvent.soundID = "sndTap";
                }
            }
        }
    }

    public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback) {
        if (_items != null && callback != null) {
            // Returns the requested slice under the same offset and limit, boxed as objects for
            // the panel.
            List<ProtoData> dataList = _items.GetRangeSafe(fetchOffset, fetchLimit);
            List<System.Object> objectList = new List<System.Object>(dataList.Cast<System.Object>());
            callback(fetchOffset, fetchLimit, objectList);
        }
    }

    public void OnItemCardShowSelected(StorageCard invoker) {
        UIGrid cellContainer = StreamingScrollPanelDataManager.StreamingPanel.Grid;
        // StorageCard.ShowSelected calls this; it checks every StorageCard under the grid and
        // clears the selection on all but the caller.
        StorageCard[] itemCards = cellContainer.GetComponentsInChildren<StorageCard>();
        foreach (StorageCard itemCard in itemCards) {
            if (invoker != itemCard) {
                itemCard.HideSelected();
            }
        }
    }

    public void OnItemCardShowTooltip(StorageCard invoker) {
        UIGrid cellContainer = StreamingScrollPanelDataManager.StreamingPanel.Grid;
        // Same check as for selection, but it hides the tooltips of all other cards.
        StorageCard[] itemCards = cellContainer.GetComponentsInChildren<StorageCard>();
        foreach (StorageCard itemCard in itemCards) {
            if (invoker != itemCard) {
                itemCard.HideTooltip();
            }
        }
    }

    public SVDialog HelpDialogPrefab;
    public GameObject HelpDialogCellPrefab;
    
    /// <summary>
    /// The silo and barn help buttons use the same prefabs and differ only in storage type.
    /// </summary>
    public void OnHelpButtonPressed() {
        ShowStorageHelpDialog(HelpDialogPrefab, HelpDialogCellPrefab, FarmStorageType.Silo);
    }

    public void OnBarnHelpButtonPressed() {
        ShowStorageHelpDialog(HelpDialogPrefab, HelpDialogCellPrefab, FarmStorageType.Barn);
    }

    /// <summary>
    /// Opens the help dialog and adds one StorageUpgradeRequirementCell under its first UIGrid for
    /// each level-up requirement of the type. Each cell gets the item looked up by its id and the
    /// number paired with it.
    /// </summary>
    public static void ShowStorageHelpDialog(SVDialog HelpDialogPrefab, GameObject HelpDialogCellPrefab, FarmStorageType type) {
        GameObject dialogObj = SVUIManager.Instance.OpenDialog(HelpDialogPrefab);
        if (dialogObj != null) {
            UIGrid cellContainer = dialogObj.GetComponentInChildren<UIGrid>();
            if (cellContainer != null) {
                KeyValuePair<string, int>[] requirements = FarmStorageManager.Instance.LevelUpRequirements(type);
                foreach (KeyValuePair<string, int> kvp in requirements) {
                    GameObject cellObj = NGUITools.AddChild(cellContainer.gameObject, HelpDialogCellPrefab);
                    StorageUpgradeRequirementCell cell = cellObj.GetComponent<StorageUpgradeRequirementCell>();
                    if (cell != null) {
                        cell.Setup(PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key), kvp.Value, type);
                    }
                }
            }
        }
    }
}
