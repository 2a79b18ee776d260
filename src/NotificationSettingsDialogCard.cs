/*
 * One toggle row: Setup shows the localized label and the initial state. A click asks
 * OnToggleDelegate for the new state and displays what it returns; with no delegate, a click does
 * nothing.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class NotificationSettingsDialogCard : MonoBehaviour
{
    public SVTab toggle;
    public UILabel label;
    public Func<object, bool> OnToggleDelegate;

    private object _data;
    private string _locKey;

    public void Setup(object data, string locKey, bool currentToggle)
    {
        _data = data;
        _locKey = locKey;
        label.text = ZLoc.T("Dialogs", locKey);
        toggle.IsActive = currentToggle;
    }

    public void OnToggleClick()
    {
        if (OnToggleDelegate == null)
            return;
        bool newToggle = OnToggleDelegate(_data);
        toggle.IsActive = newToggle;
    }
}
