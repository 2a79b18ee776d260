/*
 * Tab that activates itself on click and calls OnActive only if it was inactive before.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class MFSTab : SVTab
{
    public Action<MFSTab> OnActive = null;

    private void OnClick()
    {
        if (IsActive == false)
        {
            IsActive = true;

            if (OnActive != null)
            {
                OnActive(this);
            }
        }
    }
}
