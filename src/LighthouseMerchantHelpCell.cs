/*
 * A grid cell showing one icon for a named pin. SetIcon stores the name and places the icon
 * bottom-pivoted at its container's origin. Clicks pass the cell itself through the Click event,
 * while press and hold do nothing.
 */
using System;
using UnityEngine;

public class LighthouseMerchantHelpCell : SVTouchGridCell
{
    public GameObject IconContainer;
    public UISprite Icon;

    public string PinName;

    public event System.Action<LighthouseMerchantHelpCell> Click;

    public void SetIcon(string pinName, string iconName)
    {
        this.PinName = pinName;
        UIHelper.SetIcon(iconName, this.Icon, true);

        this.Icon.pivot = UIWidget.Pivot.Bottom;
        this.Icon.cachedTransform.localPosition = Vector3.zero;
    }

    public override void OnPress(bool pressed)
    {
    }

    public override void OnHeld()
    {
    }

    public override void OnClick()
    {
        if (this.Click != null)
        {
            this.Click(this);
        }
    }

    /// <summary>
    /// Scales the container to 1.2 when selected and back to 1 otherwise, over tweenDuration
    /// seconds.
    /// </summary>
    public void SetSelectedEffects(bool selected, float tweenDuration)
    {
        if (this.IconContainer != null)
        {
            TweenScale.Begin(this.IconContainer.gameObject, tweenDuration, selected ? Vector3.one * 1.2f : Vector3.one);
        }
    }
}
