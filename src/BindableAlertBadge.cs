//
// -------------------------------------------------------------------------
// Class: BindableAlertBadge
//


using UnityEngine;

/// <summary>
/// Binder component that lets a view-model value set which alert the badge shows.
/// </summary>
public class BindableAlertBadge : SVAlertBadge, IBindableComponent
{
    public void BindProperty(object propertyValue)
    {
        // Values that are not strings are ignored, leaving Key unchanged.
        if (propertyValue is string)
        {
            Key = propertyValue as string;
        }
    }
}
