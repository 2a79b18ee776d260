/*
 * Holds the resource displays of one HUD and finds them by resource name. It keeps two lists: the
 * serialized concrete ResourceDisplays and a list of interface displays. Add and Remove keep the
 * two lists in step, touch the concrete list only for SVHudResourceDisplay instances, and never
 * add duplicates. Each lookup returns the first match in list order, or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class SVHud : MonoBehaviour
{
    public List<SVHudResourceDisplay> ResourceDisplays;
    public bool cacheMe;

    private List<ISVHudResourceDisplay> IHudResourceDisplays = new List<ISVHudResourceDisplay>();

    /// <summary>
    /// Null entries, such as destroyed displays still in the serialized list, are skipped.
    /// </summary>
    public SVHudResourceDisplay GetHudDisplayForResourceName(string resourceName)
    {
        foreach (SVHudResourceDisplay display in ResourceDisplays)
        {
            if (display != null && display.DisplaysResource(resourceName))
                return display;
        }
        return null;
    }

    /// <summary>
    /// Only sees displays that were registered through AddHudResourceDisplay, not ones that exist
    /// only in the serialized list.
    /// </summary>
    public ISVHudResourceDisplay GetIHudDisplayForResourceName(string resourceName)
    {
        foreach(ISVHudResourceDisplay display in IHudResourceDisplays)
        {
            if (display != null && display.DisplaysResource(resourceName))
                return display;
        }
        return null;
    }

    public void AddHudResourceDisplay(ISVHudResourceDisplay display)
    {
        if (display != null)
        {
            SVHudResourceDisplay oldDisplay = display as SVHudResourceDisplay;
            if(oldDisplay != null && !ResourceDisplays.Contains(oldDisplay))
            {
                ResourceDisplays.Add(oldDisplay);
            }

            if(!IHudResourceDisplays.Contains(display))
            {
                IHudResourceDisplays.Add(display);
            }
        }
    }

    public void RemoveHudResourceDisplay(ISVHudResourceDisplay display)
    {
        if (display != null)
        {
            SVHudResourceDisplay oldDisplay = display as SVHudResourceDisplay;
            if (oldDisplay != null && ResourceDisplays.Contains(oldDisplay))
            {
                ResourceDisplays.Remove(oldDisplay);
            }
            if (IHudResourceDisplays.Contains(display))
            {
                IHudResourceDisplays.Remove(display);
            }
        }
    }
}
