/*
 * Builds the level-up popup. Setup fills the level labels and button text, then appends cells to
 * the shared _cells list in a fixed order: feature cells, then unlocked places, market items and
 * recipes, then rolled award items. That list drives the hint text, the icon scale, the snapped
 * scroll and a looping coroutine that animates one cell's icon at a time. Start announces the
 * dialog, scatters the HUD and blocks other HUD tweens; OnDialogClosing undoes that, updates the
 * TOS acknowledgement, and then either opens the market for the configured target or pans the
 * camera to it.
 */
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// The dialog shown when the player levels up
/// </summary>
public class LevelUpDialog : MonoBehaviour
{
    public delegate void LevelUpDialogShownHandler();

    /// <summary>
    /// Subscribers are notified from Start each time an instance of this dialog starts.
    /// </summary>
    public static event LevelUpDialogShownHandler LevelUpDialogShown;

    /// <summary>
    /// Invokes the static event when it has subscribers; with none it does nothing.
    /// </summary>
    public static void RaiseLevelUpDialogShown()
    {
        if (LevelUpDialogShown != null)
        {
            LevelUpDialogShown();
        }
    }

    public const string LevelUpDialogName = "LevelUpPopup";
    public const string TOSLevelUpDialogName = "TOSLevelUpPopup";

    const float BASE_SCALE = 0.8f;
    const float SMALL_SCALE = 0.6f;

    public UILabel LevelLabel;
    public UILabel LevelLabel2;
    public UILabel ButtonLabel;
    public UILabel HintLabel;
    public GameObject ItemGrid;
    public SVSnappedPanel SnappedPanel;
    public LevelUpItemCell ItemCell;
    public LevelUpItemCell FeatureCell;
    public LevelUpItemCell FeatureCellSmall;
    public UIDragScrollView dragPanel;

    private int _level;
    private ProtoCustomLevelUpDialog _data;
    private int _itemCount = 0;
    private List<LevelUpItemCell> _cells = new List<LevelUpItemCell>(0);

    /// <summary>
    /// Picks the TOS variant of the popup while the TOS dialog is still due, otherwise the plain
    /// one, and asks the UI manager for that prefab by name.
    /// </summary>
    public static SVDialog GetLevelUpDialogPrefab()
    {
        string name = TOSDialog.ShouldShowTOS() ? TOSLevelUpDialogName : LevelUpDialogName;
        SVDialog retVal = SVUIManager.Instance.GetCustomDialogPrefab(name);
        return retVal;
    }

    void Start()
    {
        RaiseLevelUpDialogShown();

        // Scatters the HUD and keeps other HUD tweens from running until OnDialogClosing clears
        // the flag and resets the disperse tween.
        HUDTween.RaiseTween(HUDTweenType.disperse, null);
        HUDTween.MomentarilyPreventOtherTweens = true;
    }

    /// <summary>
    /// Must run before the dialog closes, since OnDialogClosing reads _data for the camera target.
    /// </summary>
    public void Setup(ProtoCustomLevelUpDialog data)
    {
        _level = data.level;
        _data = data;
        LevelLabel.text = _level.ToStringInvariant();
        LevelLabel2.text = _level.ToStringInvariant();
        // An explicit button text wins; otherwise unlocked-content dialogs get the default label
        // and every other type gets the action label.
        if (_data.buttonLocText != string.Empty)
        {
            ButtonLabel.text = ZLoc.T("Dialogs", _data.buttonLocText);
        }
        else if (_data.type == CustomLevelUpDialogType.UnlockedContent)
        {
            ButtonLabel.text = ZLoc.T("Dialogs", "LevelUp_Button_Default");
        }
        else
        {
            ButtonLabel.text = ZLoc.T("Dialogs", "LevelUp_Button_Action_Default");
        }

        bool isFeature = _data.type == CustomLevelUpDialogType.UnlockedFeatures;
        // Feature cells are added first, so their count can be read off _cells before any item
        // cell exists. They are created for any dialog type; isFeature only decides whether they
        // count as features and show the banner.
        SetFeaturesUnlocked(isFeature);

        int unlockedFeaturesCount = isFeature ? _cells.Count : 0;

        SetItemsUnlocked();
        // Example: an UnlockedFeatures dialog with 2 feature icons and 3 unlocked market items
        // gives 2 features and 3 items, so the features hint wins; for other types the feature
        // cells are counted as items.
        int unlockedItemsCount = _cells.Count - unlockedFeaturesCount;

        string hintKey = null;
        if (unlockedFeaturesCount > 0)
        {
            hintKey = "LevelUp_Unlock_Features";
        }
        else if (unlockedItemsCount > 0)
        {
            hintKey = "LevelUp_Unlock";
        }

        // The coroutine re-reads _cells.Count on each turn, so award cells added below join the
        // rotation, but if no cell exists yet it ends at once.
        StartCoroutine(PlayCellAnimationInTurns(3f));        

        if (!string.IsNullOrEmpty(_data.awardItemsLootTable))
        {
            // The award hint is used only when nothing was shown before the roll, at least one
            // award cell was made, and the Dialogs table has that key.
            bool isHintSet = _cells.Count > 0;
            SetItemsAwarded();
            if (!isHintSet && _cells.Count > 0 && ZLoc.Exists("Dialogs", "LevelUp_Hint_ItemAwards"))
            {
                hintKey = "LevelUp_Hint_ItemAwards";
            }
        }

        if (HintLabel != null)
        {
            bool hasContent = !string.IsNullOrEmpty(hintKey);
            HintLabel.gameObject.SetActive(hasContent);
            if (hasContent)
            {
                HintLabel.text = ZLoc.T2("Dialogs", hintKey);
            }
        }

        // With three or more cells every icon, including feature cells added at scale 1, is
        // brought down to BASE_SCALE.
        if (_cells.Count >= 3)
        {
            foreach(LevelUpItemCell cell in _cells)
            {
                cell.SetSpriteScale(BASE_SCALE);
            }
        }
    }

    void OnDialogClosing()
    {
        if (TOSDialog.ShouldShowTOS())
        {
            // Bump up highest acked version so that we do not wrongly show the TOS dialog
            TOSDialog.highestAckedVersion = TOSDialog.latestVersion;
        }

        HUDTween.MomentarilyPreventOtherTweens = false;
        HUDTween.RaiseReset(HUDTweenType.disperse);

        // Optionally pan camera to the unlocked thing
        if (_data != null && _data.cameraTarget != string.Empty)
        {
            // Get the proto data by id, check if it has its own special market action to handle, if so call it, and skip camera pan            
            IProtoMarketItem data = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(_data.cameraTarget);
            // A market item found under the target id opens the market and skips the pan, except a
            // ruin whose type is not PrizedAnimal, which falls through to the camera pan.
            if (data != null)
            {
                bool skipCameraCrap = true;
                if (data is ProtoRuin)
                {
                    // Only prized animals among ruins open the market
                    ProtoRuin ruinData = data as ProtoRuin;
                    if (ruinData.ruinType != RuinType.PrizedAnimal)
                    {
                        skipCameraCrap = false;
                    }
                }                

                if (skipCameraCrap)
                {
                    Market.OpenDialog(_data.cameraTarget);
                    return;
                }
            }

            // Looks up the scene object by the target name first, then by the same name with a
            // Construction_ prefix.
            GameObject target = GameActionUtils.FindObjectByName(_data.cameraTarget);

            if (target == null)
            {
                // if missing, try to find a object with the name prefixed by Construction_
                target = GameActionUtils.FindObjectByName("Construction_" + _data.cameraTarget);
            }
            
            bool isEnabled = true;

            if (!ProtoExpressionExtensions.IsNullOrEmpty(_data.cameraPanEnabledExpression))
            {
                // An empty expression leaves the pan enabled; otherwise the expression decides,
                // with true as its default.
                isEnabled = _data.cameraPanEnabledExpression.EvaluateOrDefault(true);
            }

            // No pan happens without a main camera and a found target, when the expression
            // disables it, or while FTUE debug mode is on.
            if (Camera.main != null && target != null && isEnabled && !FTUEManager.IsDebugMode())
            {
                SVRtsCameraController controller = Camera.main.GetComponent<SVRtsCameraController>();
                if (controller != null)
                {
                    // Prevent input during the camera pan
                    SVTouchManager.Instance.ProcessInput = false;
                    // A zoom of 0 means unset and falls back to 50.
                    int zoom = (_data.cameraZoom == 0) ? 50 : _data.cameraZoom;                    
                    // Input stays off for the whole pan and is turned back on in the completion
                    // callback; if autoTapAfterPan is set, the target's touch delegate then gets a
                    // synthetic tap.
                    controller.FocusAtLocation(target.transform.position, zoom, new System.Action(() =>
                    {
                        // Allow touches immediately to avoid skip to default gameplay
                        SVTouchManager.Instance.ProcessInput = true;

                        if (_data.autoTapAfterPan)
                        {
                            SVTouchDelegate actionScript = target.GetComponent<SVTouchDelegate>();
                            if (actionScript != null)
                            {
                                actionScript.OnTouch(new SVTapEvent(new TapGesture()));
                            }
                        }

                    }));               
                }                
            }
        }
    }

    /// <summary>
    /// Steps through _cells once per interval seconds, starting each cell's icon animation and
    /// stopping the previous one. Cells without an animation still take a turn, and consecutive
    /// cells sharing one Animation are not restarted. The loop ends only if it finds the list
    /// empty; otherwise it runs until Unity stops the coroutine with the object.
    /// </summary>
    IEnumerator PlayCellAnimationInTurns(float interval = 2f)
    {
        Animation curAnim = null;
        for (int i = 0; i < _cells.Count;)
        {
            LevelUpItemCell cell = _cells[i];
            if (cell.IconAnimation != null)
            {
                if (curAnim == null || curAnim != cell.IconAnimation)
                {
                    if (curAnim != null)
                    {
                        curAnim.Stop();
                    }
                    cell.IconAnimation.CrossFade(cell.IconAnimation.clip.name);
                    curAnim = cell.IconAnimation;
                }
            }
            yield return new WaitForSeconds(interval);
            // Wraps to the start: with 3 cells the index goes 0, 1, 2, 0, 1 and so on.
            i = (i + 1) % _cells.Count;
        }
    }

    /// <summary>
    /// Adds one cell per place, market item and recipe unlocked at _level; place cells show the
    /// feature banner. The count only selects a narrower width from six cells up before centering.
    /// </summary>
    void SetItemsUnlocked()
    {
        int itemCount = 0;

        var roots = PlayerManager.GetUnlockedPOIToShowOnLevelUp(_level);
        for (int i = 0; i < roots.Count; i++)
        {
            ProtoRuin root = roots[i];
            AddCell(root.icon, root.GetItemName(), null, ItemCell.gameObject, isFeature: true);
            itemCount++;
        }

        var marketItems = PlayerManager.GetUnlockedMarketItemsToShowOnLevelUp(_level);
        for (int i = 0; i < marketItems.Count; i++)
        {
            IProtoMarketItem item = marketItems[i];
            // The farm plot cell shows, as its amount, how many plots this level unlocks.
            if (((ProtoMarketItem)item).id == GameProtoDatabase.GetFarmPlotName())
            {
                var numUnlockedFarmPlots = PlayerManager.GetUnlockedFarmPlotsToShowOnLevelUp(_level);
                AddCell(item.marketIcon, ((ProtoMarketItem)item).GetItemName(), null, ItemCell.gameObject, amountText: numUnlockedFarmPlots.ToStringInvariant());
            } else
            {
                AddCell(item.marketIcon, ((ProtoMarketItem)item).GetItemName(), null, ItemCell.gameObject);
            }
            itemCount++;
        }

        List<ProtoInventoryItem> recipes = PlayerManager.GetUnlockedRecipesToShowOnLevelUp(_level);
        for (int i = 0; i < recipes.Count; i++)
        {
            ProtoInventoryItem recipe = recipes[i];
            AddCell(recipe.Icon, recipe.GetItemName(), null, ItemCell.gameObject);
            itemCount++;
        }

        float cellWidth = itemCount >= 6 ? 125f : 165f;
        CenterCells(cellWidth);
    }

    /// <summary>
    /// Rolls the award loot table once and adds a cell for each rolled id with its localized
    /// quantity. Inventory items get a name and are credited to the currency inventory and tracked
    /// as a level-up gain. Market items get only an icon and are not credited here. Any other data
    /// gets neither icon nor name.
    /// </summary>
    void SetItemsAwarded()
    {
        if (string.IsNullOrEmpty(_data.awardItemsLootTable))
        {
            return;
        }

        // Roll Doobers
        Dictionary<string, int> items = LootTableManager.Instance.RollDoobers(_data.awardItemsLootTable);
        int itemCount = 0;
        foreach (KeyValuePair<string, int> kvp in items)
        {
            KeyValuePair<string, int> kvp2 = kvp;
            ProtoData item = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(kvp2.Key);
            string icon = null;
            string itemName = null;
            string amount = ZLoc.T2("Dialogs", "Crafting_Quantity", "amount", kvp2.Value.ToString());

            IProtoMarketItem marketItem = item as IProtoMarketItem;
            ProtoInventoryItem invItem = item as ProtoInventoryItem;
            if (marketItem != null)
            {
                icon = marketItem.marketIcon;
            } else if (invItem != null)
            {
                icon = invItem.icon;
                itemName = ZLoc.T2("App", "ItemNameToFriendlyItemName", "itemName", invItem.GetItemNameToken(kvp2.Value));
            }
            LevelUpItemCell createdCell = AddCell(icon, itemName, null, ItemCell.gameObject, amountText: amount);

            // Credit follows only a created cell, so every credited item has a visible cell.
            if (invItem != null && createdCell != null)
            {
                InventoryHelper.Currency.Add(invItem.id, kvp2.Value, "LevelUpDialog- " + _data.id, true);
                StatManager.Instance.TrackSpecialInventoryGain(invItem.id, kvp2.Value, "level_up", "level_" + SVLevelManager.Instance.Level);
            }

            itemCount++;
        }

        float cellWidth = _cells.Count >= 4 ? 155f : 165f;
        CenterCells(cellWidth);
    }

    /// <summary>
    /// Adds one or two feature cells at full scale from the parallel featureIcons and
    /// featureLocTexts arrays. Each cell is gated by its matching expression when one exists. Any
    /// other icon count adds nothing, and featureLocTexts must be at least as long as featureIcons.
    /// </summary>
    void SetFeaturesUnlocked(bool isFeature)
    {
        if (_data.featureIcons.Length == 1)
        {
            AddCell(
                _data.featureIcons[0],
                ZLoc.T2("Dialogs", _data.featureLocTexts[0]),
                null,
                ItemCell.gameObject,
                1f,
                _data.featureEnabledExpressions.Length > 0 ? _data.featureEnabledExpressions[0] : null,
                null,
                isFeature);
        }
        else if (_data.featureIcons.Length == 2)
        {
            AddCell(
                _data.featureIcons[0],
                ZLoc.T2("Dialogs", _data.featureLocTexts[0]),
                null,
                ItemCell.gameObject,
                1f,
                _data.featureEnabledExpressions.Length > 0 ? _data.featureEnabledExpressions[0] : null,
                null,
                isFeature);

            AddCell(
                _data.featureIcons[1],
                ZLoc.T2("Dialogs", _data.featureLocTexts[1]),
                null,
                ItemCell.gameObject,
                1f,
                _data.featureEnabledExpressions.Length > 1 ? _data.featureEnabledExpressions[1] : null,
                null,
                isFeature);
        }
    }

    /// <summary>
    /// Once more than five cells exist, turns on the snapped scroll panel and selects the third
    /// cell so the panel snaps to it.
    /// </summary>
    void CenterCells(float cellWidth)
    {
        if (_cells.Count > 5 && SnappedPanel != null)
        {
            SnappedPanel.enabled = true;
            SnappedPanel.SelectedItem = (_cells[2]).transform;
        }
    }

    /// <summary>
    /// Returns null and adds nothing when a non-empty expression evaluates false. Otherwise it
    /// instantiates the prefab under ItemGrid, sets it up and appends it to _cells; this is the
    /// only place that list grows.
    /// </summary>
    LevelUpItemCell AddCell(string icon, string text, string toolText, GameObject prefab, float scale = BASE_SCALE, ProtoExpression expression = null, string amountText = null, bool isFeature = false)
    {
        if ((expression != null) && !expression.IsNullOrEmpty() && !expression.EvaluateOrDefault(true))
        {
            return null;
        }
        LevelUpItemCell cell = NGUITools.AddChild(ItemGrid.gameObject, prefab).GetComponent<LevelUpItemCell>();
        cell.Setup(icon, text, toolText, dragPanel, scale, amountText: amountText, isFeature: isFeature);
        _itemCount += 1;
        _cells.Add(cell);
        return cell;
    }
}
