/*
 * Shows a tooltip for this object, either while it is held (Press style) or after a click (Click
 * style), using `TooltipText`. `OnPress` and `OnClick` each ignore input meant for the other
 * style. The component owns at most one tooltip, destroying and rebuilding it on each show and
 * destroying it in `OnDestroy`.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TooltipComponent : MonoBehaviour
{
    public GameObject TooltipAnchor;
    public GameObject TooltipPrefab;
    public Vector3 Offset;
    public enum TooltipStyle
    {
        Press,
        Click
    };
    public TooltipStyle Style;

    [HideInInspector]
    public string TooltipText;

    private SVTooltip _tooltip;

    void OnDestroy()
    {
        if (_tooltip != null)
        {
            _tooltip.Destroy();
            _tooltip = null;
        }
    }

    void ShowTooltip()
    {
        // Only one tooltip per component; an existing one is destroyed and rebuilt, so the
        // current TooltipText is shown.
        if (_tooltip != null)
        {
            _tooltip.Destroy();
            _tooltip = null;
        }
        // With no prefab assigned, nothing is shown.
        if (_tooltip == null && TooltipPrefab != null)
        {
            // With no anchor set, the tooltip attaches to this object.
            GameObject anchor = TooltipAnchor == null ? this.gameObject : TooltipAnchor;
            _tooltip = SVTooltip.AddTooltip(anchor, TooltipPrefab, TooltipText);
            _tooltip.offset = Offset;
            // A Press tooltip is not auto-dismissed, because releasing the press hides it through
            // `HideTooltip`. A Click tooltip has no release step, so it dismisses itself.
            if (Style == TooltipStyle.Press)
            {
                _tooltip.autoDismiss = false;
            }
            else
            {
                _tooltip.autoDismiss = true;
            }
        }
    }

    void HideTooltip()
    {
        if (_tooltip != null)
        {
            // Hide keeps the instance. The next `ShowTooltip` destroys it and builds a new one.
            _tooltip.Hide();
        }
    }

    public void OnPress(bool isPress)
    {
        if (Style != TooltipStyle.Press)
        {
            return;
        }

        if (isPress)
        {
            ShowTooltip();
        }
        else
        {
            HideTooltip();
        }
    }

    public void OnClick()
    {
        if (Style != TooltipStyle.Click)
        {
            return;
        }

        ShowTooltip();
    }
}
