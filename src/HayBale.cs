/*
 * A tap shows a five-second info toaster, with the request text for players in an unlocked
 * alliance and the join text otherwise; other gestures return false.
 */
using UnityEngine;

public class HayBale : SVTouchBehavior
{
    public GameObject FarmHand_Position;

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            string loc_key = "HayBale_Join";
            if (AllianceManager.IsUnlocked && AllianceManager.InAlliance)
            {
                loc_key = "HayBale_Request";
            }
            
            ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs",loc_key, null), 5.0f);

            return true;
        }

        return false;
    }
}
