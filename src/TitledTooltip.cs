using UnityEngine;


/// <summary>
/// Tooltip with a separate title label; setting the title resizes the tooltip.
/// </summary>
public class TitledTooltip : TTTooltip
{
    public UILabel TitleLabel;

    public string Title
    {
        get
        {
            return TitleLabel.text;
        }
        set
        {
            TitleLabel.text = value;
            refreshSize();
        }
    }

    public bool Equals(GameObject target, string title, string text)
    {
        return Equals(target, text) && Title == title;
    }

    public TTTooltip test;

    public new static SVTooltip AddTooltip(GameObject target, GameObject prefab, string title, string text)
    {
        SVTooltip tooltip = SVTooltip.AddTooltip(target, prefab, text);
        
        // If the prefab is not a TitledTooltip, null is returned even though a tooltip may have
        // been added.
        if(tooltip != null && tooltip is TitledTooltip) //check if a tooltip was found and added or an older tooltip with the correct text exists
        {
            (tooltip as TitledTooltip).Title = title;
            return tooltip;
        }

        return null;
    }
}
