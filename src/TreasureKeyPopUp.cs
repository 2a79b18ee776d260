/*
 * Offers treasure keys for hard currency in two bundles, a low one priced at the key item's own
 * price per key and a high one at a per-key price from a setting. On Start it loads the key item
 * and settings, fills the quantity and cost labels, and records a view stat. Each buy button runs
 * the inventory purchase flow and, on success, sprays key visuals and records stats. Opening
 * through OpenDialogStatic hides the game-of-chance reward bubbles and raises
 * TreasureKeyPopUpOpened, and destroying the pop-up shows the bubbles again.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class TreasureKeyPopUp : MonoBehaviour
{
    public static event Action TreasureKeyPopUpOpened;
    public UILabel keyQuantityLabelLow;
    public UILabel costLabelLow;
    public UILabel keyQuantityLabelHigh;
    public UILabel costLabelHigh;

    private ProtoInventoryItem key;
    private int numKeysToBuyLow;
    private int numKeysToBuyHigh;

    private int costPerKeyHigh;
    private int costPerKeyLow;
    private string hardCurrency;


    private const string NUM_BUY_KEYS_LOW_SETTING_ID = "GOC_KeyPopUpBuyAmountLow";
    private const string NUM_BUY_KEYS_HIGH_SETTING_ID = "GOC__KeyPopUpBuyAmountHigh";
    private const string BUY_KEYS_HIGH_SETTING_KEY_COST = "GOC__KeyPopUpDiscountPricePerKey";

    /// <summary>
    /// GetSettings reads key.hardCashPrice, so the key lookup must come first; SetupButtons needs
    /// the settings.
    /// </summary>
    private void Start()
    {
        key = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>("treasure_key");
        GetSettings();
        SetupButtons();

        //No point in doing this if these haven't been setup.
        if (costLabelLow != null && costLabelHigh != null && costLabelHigh.text != null)
        {
            // The view stat is recorded only when both cost labels are assigned.
            StatManager.Instance.TrackCount("hud_clicks", "out_of_currency", "view_dialog", "game_of_chance", key.id);
        }
    }

    /// <summary>
    /// Every count and price is clamped to at least 1, so a missing or zero setting still yields a
    /// bundle of one key at cost 1.
    /// </summary>
    public void GetSettings()
    {
        numKeysToBuyLow = Mathf.Max((int)PelneVexDatabase.GetSetting(NUM_BUY_KEYS_LOW_SETTING_ID), 1);
        numKeysToBuyHigh = Mathf.Max((int)PelneVexDatabase.GetSetting(NUM_BUY_KEYS_HIGH_SETTING_ID), 1);
        costPerKeyHigh = Mathf.Max((int)PelneVexDatabase.GetSetting(BUY_KEYS_HIGH_SETTING_KEY_COST), 1);
        costPerKeyLow = Mathf.Max(key.hardCashPrice, 1);
        hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
    }

    public void SetupButtons()
    {
        if(keyQuantityLabelLow != null)
        {
            string keyQuantityLow = ZLoc.T2("Dialogs", "TreasureKeyPopUp_KeyQuantity", "amount", numKeysToBuyLow);
            keyQuantityLabelLow.text = keyQuantityLow;
        }

        if(costLabelLow != null)
        {
            // Label cost is bundle size times per-key price, e.g. 5 keys at 10 each shows 50.
            costLabelLow.text = WellezoConvert.ToStringInvariant(numKeysToBuyLow * costPerKeyLow);
        }

        if(keyQuantityLabelHigh != null)
        {
            string keyQuantityHigh = ZLoc.T2("Dialogs", "TreasureKeyPopUp_KeyQuantity", "amount", numKeysToBuyHigh);
            keyQuantityLabelHigh.text = keyQuantityHigh;
        }

        if (costLabelHigh != null)
        {
            costLabelHigh.text = WellezoConvert.ToStringInvariant(numKeysToBuyHigh * costPerKeyHigh);
        }
    }

    /// <summary>
    /// Buys the high bundle at the per-key price from the setting. It does nothing if the player or
    /// their currency inventory is missing; on success it sprays the keys from the high quantity
    /// label and records the spend as a negative hard-currency outflow.
    /// </summary>
    public void OnBuyButtonClickedHigh()
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory currency = player != null ? player.GetInventory("currency") : null;

        if(currency == null)
        {
            return;
        }

        int itemCost = costPerKeyHigh;

        InventoryHelper.BuyItemFlow("treasure_key", numKeysToBuyHigh, hardCurrency, itemCost * numKeysToBuyHigh, currency, () => 
        {
            SVUIManager.Instance.SprayUIDoobersForResource("treasure_key", numKeysToBuyHigh, 1, keyQuantityLabelHigh.transform.position, 0.0f, false, 0);
            StatManager.Instance.TrackCount("hud_clicks", "out_of_currency", "click_dialog", "game_of_chance", key.id, WellezoConvert.ToStringInvariant(itemCost * numKeysToBuyHigh));
            StatManager.Instance.TrackEconomy(itemCost * numKeysToBuyHigh * -1, hardCurrency, "outflow", "buythrough_resources", "game_of_chance", null, key.id);
        }, "game_of_chance");
    }

    /// <summary>
    /// Buys the low bundle at the key item's hardCashPrice per key, with the same success handling
    /// as the high bundle but anchored on the low quantity label.
    /// </summary>
    public void OnBuyButtonClickedLow()
    {
        SVPlayer player = SVPlayer.Instance;
        SVInventory currency = player != null ? player.GetInventory("currency") : null;

        if(currency == null)
        {
            return;
        }

        int itemCost = key.hardCashPrice;

        InventoryHelper.BuyItemFlow("treasure_key", numKeysToBuyLow, hardCurrency, itemCost * numKeysToBuyLow, currency, () => 
        {
            SVUIManager.Instance.SprayUIDoobersForResource("treasure_key", numKeysToBuyLow, 1, keyQuantityLabelLow.transform.position, 0.0f, false, 0);
            StatManager.Instance.TrackCount("hud_clicks", "out_of_currency", "click_dialog", "game_of_chance", key.id, WellezoConvert.ToStringInvariant(itemCost * numKeysToBuyLow));
            StatManager.Instance.TrackEconomy(itemCost * numKeysToBuyLow * -1, hardCurrency, "outflow", "buythrough_resources", "game_of_chance", null, key.id);
        }, "game_of_chance");
    }

    /// <summary>
    /// Opens the pop-up only if it is not already open and the key item exists; it then hides the
    /// reward bubbles and notifies subscribers.
    /// </summary>
    public static void OpenDialogStatic()
    {
        ProtoInventoryItem itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>("treasure_key");

        if (!SVUIManager.isDialogOpen("TreasureKeyPopUp") && itemData != null)
        {
            SVUIManager.Instance.OpenDialogByName("TreasureKeyPopUp");
            ToggleRewardBubbles(false);

            if(TreasureKeyPopUpOpened != null)
            {
                TreasureKeyPopUpOpened();   //Let subscribers know it was opened.
            }
        }
    }

    /// <summary>
    /// Looks for GridPremium first; otherwise it uses the parent of GameOfChancePrizeBox_01. If
    /// neither is found, it does nothing.
    /// </summary>
    private static void ToggleRewardBubbles(bool show)
    {
        GameObject bubbles = GameObject.Find("GridPremium");
        
        if(bubbles == null)
        {
            bubbles = GameObject.Find("GameOfChancePrizeBox_01");
            if (bubbles == null)
                return;

            bubbles = bubbles.gameObject.transform.parent.gameObject;
        }

        // Including inactive children means a later call with true finds and reactivates bubbles
        // hidden by an earlier call.
        MeshRenderer[] rewards = bubbles.GetComponentsInChildren<MeshRenderer>(true);

        foreach(MeshRenderer bubble in rewards)
        {
            if (bubble != null)
                bubble.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Restores the reward bubbles hidden when the pop-up was opened.
    /// </summary>
    public void OnDestroy()
    {
        ToggleRewardBubbles(true);
    }

    public void OpenDialog()
    {
        OpenDialogStatic();
    }
}
