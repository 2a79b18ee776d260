/*
 * Shows one reward's icon and amount label. When a press is released it opens a tooltip with the
 * item's name and hint, and that tooltip is destroyed along with the cell. Setup must run first,
 * because OnPress looks up the item id that Setup stores.
 */
using UnityEngine;

public class MerchantRewardCell : MonoBehaviour
{
    public UISprite Icon;
    public UILabel XPLabel;
    public GameObject TooltipTarget;
        
    private SVTooltip _tooltip;  
    private string _itemId;
    private GameObject _tooltipPrefab;

    public void Setup(string itemId, int amount, GameObject tooltipPrefab)
    {
        _itemId = itemId;
        _tooltipPrefab = tooltipPrefab;
		
		ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
        if (data != null)
        {
            if (Icon != null)
            {
				UIHelper.SetIcon(data.icon, Icon, true);
            }
			
            if (XPLabel != null)
            {
				// The "xp" item uses a localized XP-reward text with an amount token. Every other
				// item shows "+amount name", for example "+5 Wheat".
				if (itemId == "xp")
				{
					XPLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(ZString.Dialogs,
						"Wholesaler_XPReward", new object[] { "amount", amount});
				}
                else
				{
					XPLabel.text = "+" + amount.ToStringInvariant() + " " + data.GetItemName();
				}
            }
        }
    }
    
    void OnDestroy()
    {
        if (_tooltip != null)
        {
            UnityEngine.Object.Destroy(_tooltip.gameObject);
            _tooltip = null;
        }
    }

    /// <summary>
    /// The handler runs when pressed is false, which is the release. The tooltip is anchored to
    /// TooltipTarget, or to this cell when TooltipTarget is unset.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (!pressed)
        {
            ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_itemId);
            if (data != null)
            {
                string text = data.GetItemName() + "\n" + data.GetHintText();
                
                if (TooltipTarget == null)
                {
                    _tooltip = SVTooltip.AddTooltip(this.gameObject, _tooltipPrefab, text);
                }
                else
                {
                    _tooltip = SVTooltip.AddTooltip(TooltipTarget, _tooltipPrefab, text);
                }
            }
        }
    }
}
