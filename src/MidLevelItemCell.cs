/*
 * Displays one mid-level reward. The icon is rescaled to keep its aspect within its original
 * scale, the label shows a localized amount, and a tooltip stays open while pressed. DropDoober
 * spawns a doober at the icon and records the grant in stats.
 */
using UnityEngine;

public class MidLevelItemCell : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Label;
    public GameObject TooltipAnchor;
    public GameObject TooltipPrefab;

    private SVTooltip _tooltip;
    private string _tooltipText;
    private string itemId;
    private int amount;

    public void Setup(string itemId, int amount, string toolText = null)
    {

        this.itemId = itemId;
        this.amount = amount;

        var itemManager = ItemManager.Instance;

        ProtoInventoryItem proto = itemManager.GetItem(itemId);

        // Uses the passed text if given, else the item's name. A null result disables the tooltip
        // in OnPress.
        _tooltipText = toolText ?? (proto != null ? proto.GetItemName() : null);

        if (Icon != null && itemManager != null && proto != null)
        {
			string spriteName = proto.Icon ;
				
            var atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName, null);
            var originalScale = Icon.transform.localScale;

            if (atlas != null)
            {
                Icon.atlas = atlas;
                Icon.spriteName = spriteName;
                Icon.MakePixelPerfect();

                
                // MakePixelPerfect gives the sprite's native proportions; the larger original side
                // is then kept and the other side is scaled to the same ratio. Example: original
                // (100,100) and native (200,100) give (100,50).
                if ( Icon.transform.localScale.x > Icon.transform.localScale.y)
                {
                    originalScale.y = originalScale.x*Icon.transform.localScale.y/Icon.transform.localScale.x;
                }
                else
                {
                    originalScale.x = originalScale.y*Icon.transform.localScale.x/Icon.transform.localScale.y;
                }
                Icon.transform.localScale = originalScale;

            }

        }

        if (Label != null && proto != null)
        {
            Label.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(ZString.Dialogs, "MidLevel_Reward", new object[] {
                    "amount", amount,
                    "itemName",proto.GetItemNameToken(amount),
            });
        }
    }

    /// <summary>
    /// Opens the tooltip on press and destroys it on release.
    /// </summary>
    void OnPress(bool state)
    {
        if (state && TooltipPrefab != null && TooltipAnchor != null && !string.IsNullOrEmpty(_tooltipText))
        {
            _tooltip = SVTooltip.AddTooltip(TooltipAnchor, TooltipPrefab, _tooltipText);
        }
        else if (!state && _tooltip != null)
        {
            _tooltip.Destroy();
        }
    }

    void OnDestroy()
    {
        if (_tooltip != null)
        {
            _tooltip.Destroy();
        }
    }

    /// <summary>
    /// Spawns the doober at the icon's world position, sized from the icon's x scale.
    /// </summary>
    public void DropDoober(int i)
	{
        var hudIcon = Icon.transform;
        var doober = SVUIManager.Instance.CreateDooberForResource(itemId, amount, hudIcon.position,0,0 ,false);

        if (doober != null)
        {
            var dooberBehavior = doober.GetComponent<SVDoober>();
            if (dooberBehavior != null)
            {
                dooberBehavior.transform.position = hudIcon.position;
                dooberBehavior.customSize = hudIcon.localScale.x;
                
                // Each later reward waits 0.4 s longer, so index 2 pauses 2.0 s.
                dooberBehavior.PauseTime = 1.2f + i * 0.4f;
                dooberBehavior.DisperseOnMap = false;
                dooberBehavior.TextColor = new Color(1f, 1f, 1f);

                
                // Collection stats are recorded only when the doober has an SVDoober component.
                StatManager.Instance.TrackCount("game_actions", "mid_level_dialog", "collect_mid_level_rewards", itemId, amount);
                StatManager.Instance.TrackSpecialInventoryGain(itemId, amount, "mid_level_up", "level_" + SVLevelManager.Instance.Level);
            }
        }
		
		// The economy inflow is tracked whenever itemId matches the SoftCostCurrency setting,
		// whether or not a doober was created.
		string currency = (string) PelneVexDatabase.GetSetting("SoftCostCurrency");
        if (itemId == currency)
        {
			StatManager.Instance.TrackEconomy(amount, currency, "inflow", "game_grant", "mid_level_dialog");
		}
    }
}
