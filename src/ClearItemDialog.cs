/*
 * Confirmation dialog. Setup fills in the cost and description and wires the action button, so
 * pressing it runs the stored callback.
 */
using System;
using UnityEngine;

public class ClearItemDialog : MonoBehaviour
{
    public SVButtonCallDelegate ActionButton;
    public UILabel CostLabel;
    public UILabel ActionLabel;
    public UISprite CostIcon;

    Action _callback;

    public void Setup(string description, int cost, string costType, Action callback)
    {
        ActionButton.OnActivateMethod = OnActivate;
        _callback = callback;
        CostLabel.text = cost.ToStringInvariant();

        // costType is looked up as an inventory item id. When no item or no icon is found,
        // CostIcon keeps its current sprite.
        ProtoInventoryItem wayStationGearItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(costType);
        if (wayStationGearItem != null && wayStationGearItem.icon != null)
        {
            CostIcon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(wayStationGearItem.Icon);
            CostIcon.spriteName = wayStationGearItem.Icon;
        }

        ActionLabel.text = description;
    }

    public void OnActivate(SVButtonCallDelegate dispatchingComponent)
    {
        // With a null callback, the button does nothing.
        if(_callback != null)
        {
            _callback();
        }
    }
}
