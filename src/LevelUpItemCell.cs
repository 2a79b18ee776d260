/*
 * One cell of the level-up grid. Setup sets the name, amount label and feature banner, swaps in
 * the icon sprite, and routes drag events to the scroll view; pressing shows a tooltip, which is
 * removed on release or when the cell is destroyed.
 */
using UnityEngine;

/// <summary>
/// A single item unlocked within a level up dialog
/// </summary>
public class LevelUpItemCell : MonoBehaviour
{
    public UILabel NameLabel;
    public UILabel AmountLabel;
    public Animation IconAnimation;
    public GameObject IconAnchor;
    public GameObject Background;
    public GameObject TooltipAnchor;
    public GameObject TooltipPrefab;
    public GameObject FeatureBanner;

    private UISprite _iconSprite;
    public UISprite iconSprite
    {
        get
        {
            return this._iconSprite;
        }
    }

    public void Setup(string icon, string text, string toolText, UIDragScrollView dragPanel = null, float scale = 1f, string amountText = null, bool isFeature = false)
    {
        // The tooltip falls back to the display name when no tooltip text is given.
        _tooltipText = toolText ?? text;
        if (NameLabel != null)
        {
            NameLabel.text = text;
        }

        UIForwardEvents forwarder = GetComponent<UIForwardEvents>();
        if (forwarder != null && dragPanel != null)
        {
            // Forwarding events to the drag panel lets a drag that starts on a cell scroll the
            // grid.
            forwarder.target = dragPanel.gameObject;
        }
        if (IconAnchor != null)
        {
            UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(icon);
            if (atlas != null)
            {
                // IconAnchor needs at least one child here, and its first child is replaced. The
                // new sprite is made pixel perfect before scaling, so the scale applies to its
                // native size. When no atlas holds the icon, the old child stays and iconSprite
                // remains null.
                Transform sprite = IconAnchor.transform.GetChild(0);
                if (sprite != null)
                {
                    NGUITools.Destroy(sprite.gameObject);
                }

                _iconSprite = NGUITools.AddSprite(IconAnchor, atlas, icon, int.MaxValue);
                _iconSprite.depth = 7;
                _iconSprite.MakePixelPerfect();
                _iconSprite.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        if (AmountLabel != null)
        {
            bool hasContent = !string.IsNullOrEmpty(amountText);
            // The amount label is hidden when there is no amount text.
            AmountLabel.gameObject.SetActive(hasContent);
            if (hasContent)
            {
                AmountLabel.text = amountText;
            }
        }

        if (null != FeatureBanner)
        {
            FeatureBanner.SetActive(isFeature);
        }
    }

    /// <summary>
    /// Resets the icon to native size before applying the new uniform scale, so repeated calls
    /// don't compound.
    /// </summary>
    public void SetSpriteScale(float scale)
    {
        if (_iconSprite != null)
        {
            _iconSprite.MakePixelPerfect();
            _iconSprite.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    public void HideBackground()
    {
        if (Background != null)
        {
            Background.SetActive(false);
        }
    }

    private SVTooltip _tooltip;
    private string _tooltipText;
    /// <summary>
    /// A press creates the tooltip and the release destroys it.
    /// </summary>
    private void OnPress(bool state)
    {
        // Create tooltip
        if (state && TooltipPrefab != null)
        {            
            _tooltip = SVTooltip.AddTooltip(TooltipAnchor, TooltipPrefab, _tooltipText);
        }
        else if (_tooltip != null)
        {            
            _tooltip.Destroy();
        }
    }

    private void OnDestroy()
    {        
        // Destroy tooltip
        if (_tooltip != null)
        {            
            _tooltip.Destroy();
        }
    }   
}
