using UnityEngine;

public static class SVMarketingDialogExtensions 
{
    /// <summary>
    /// Evalutes if the requirements are met or not.  If no requirements are supplied, the requirement is interpreted as 1 and is passed
    /// </summary>
    /// <returns></returns>
    public static bool eligible(this ProtoMarketingPopup q)
    {
        // A popup with no requirement expression defaults to eligible.
        return q.requirements.EvaluateOrDefault(true);
    }

    /// <summary>
    /// Executes the event expression attached to the marketing popup.  Only run this if the marketing popup is eligible; otherwise, it could throw
    /// an authentication/syntax error.
    /// </summary>
    public static void DoEvent(this ProtoMarketingPopup q)
    {
        // The action's string result is discarded; only the expression's side effects matter.
        q.action.EvaluateOrDefault((string)null);
    }

}
