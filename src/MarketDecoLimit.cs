/*
 * Enforces a decoration cap by comparing the number of decoration-category world entities with a
 * database setting. While enabled, it shrinks the scroll panel's clip height and shifts the panel
 * down, and disabling undoes both, so enable and disable must stay paired.
 */
using UnityEngine;

using Wellezo.Core.Util;

public class MarketDecoLimit : ViewModelBase
{
    public const string LimitKey = "MarketDecoPlacedLimit";

    public static bool LimitReached
    {
        get
        {
            // True once the placed count equals or exceeds the setting, so a limit of 0 counts as
            // reached at once.
            return Current >= Limit;
        }
    }

    public static int Limit
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting(LimitKey);
        }
    }

    public static int Current
    {
        get
        {
            return SVEntitiesManager.GetWorldEntityCountByMarketCategory((int)MarketCategory.DECORATION);
        }
    }

    public UIPanel scrollPanel;
    public int scrollPanelOffset = 50;

    public void Start()
    {
        if (!IsInitialized)
        {
            Initialize();
        }
    }

    public void OnEnable()
    {
        Vector4 clipRegion = scrollPanel.baseClipRegion;
        // Example with offset 50: the clip height loses 50 and the panel moves down 25 (integer
        // half). OnDisable adds back the same amounts.
        clipRegion.w -= scrollPanelOffset;
        scrollPanel.baseClipRegion = clipRegion;

        Vector3 position = scrollPanel.transform.localPosition;
        position.y -= (scrollPanelOffset / 2);
        scrollPanel.transform.localPosition = position;
    }

    public void OnDisable()
    {
        Vector4 clipRegion = scrollPanel.baseClipRegion;
        clipRegion.w += scrollPanelOffset;
        scrollPanel.baseClipRegion = clipRegion;

        Vector3 position = scrollPanel.transform.localPosition;
        position.y += (scrollPanelOffset / 2);
        scrollPanel.transform.localPosition = position;
    }
}
