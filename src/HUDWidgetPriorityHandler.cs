/*
 * Keeps at most one visible widget in each screen-corner group. Widgets report visibility through
 * the static HUDWidgetPriority.VisibilityChanged event. When a second widget in a group becomes
 * visible, the lower Priority value wins and the other is deactivated. When the tracked widget
 * hides, its slot clears and HudWidgetDisabled fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDWidgetPriorityHandler : MonoBehaviour {

    public static event System.Action HudWidgetDisabled;

    public enum HUDWidgetGroup
    {
        TOPLEFT,
        BOTTOMLEFT,
        TOPRIGHT,
        BOTTOMRIGHT
    }

    public List<HUDWidgetPriority> prioritizedHudElements = new List<HUDWidgetPriority>(0);

    Dictionary<HUDWidgetGroup, HUDWidgetPriority> _activeElements = new Dictionary<HUDWidgetGroup, HUDWidgetPriority>();

    void Awake()
    {
        HUDWidgetPriority.VisibilityChanged += HandleWidgetVisibilityChanged;

        // Seeding every group with null lets the handler read any group's entry without a
        // KeyNotFoundException.
        _activeElements[HUDWidgetGroup.TOPLEFT] = null;
        _activeElements[HUDWidgetGroup.BOTTOMLEFT] = null;
        _activeElements[HUDWidgetGroup.TOPRIGHT] = null;
        _activeElements[HUDWidgetGroup.BOTTOMRIGHT] = null;
    }

    void OnDestroy()
    {
        HUDWidgetPriority.VisibilityChanged -= HandleWidgetVisibilityChanged;
    }

    void HandleWidgetVisibilityChanged(HUDWidgetPriority hbp, bool visible)
    {
        if(hbp == null) { return; }

        if (visible == true)
        {
            if (_activeElements[hbp.Group] == null)
            {
                _activeElements[hbp.Group] = hbp;
            }
            else
            {
                // For example, with priority 3 active and priority 1 shown, the 3 is deactivated.
                // With equal priorities the widget already shown stays.
                if (_activeElements[hbp.Group].Priority > hbp.Priority)
                {
                    _activeElements[hbp.Group].gameObject.SetActive(false);
                    _activeElements[hbp.Group] = hbp;
                }
                else
                {
                    hbp.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Hiding a widget that is not the tracked one changes nothing and raises no event.
            if (_activeElements[hbp.Group] == hbp)
            {
                _activeElements[hbp.Group] = null;

                if (HudWidgetDisabled != null)
                    HudWidgetDisabled();
            }
        }

    }
}
