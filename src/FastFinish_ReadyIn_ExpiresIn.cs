/*
 * Specializes FastFinish for an item that expires. Setup and ShowFastFinishPrompt replace the
 * caller's body text key and prefab with the values set on this component. Each widget update
 * writes the time left into the "timeToLive" replacement before the base class draws the widget.
 */
using System.Collections.Generic;
using UnityEngine;

public class FastFinish_ReadyIn_ExpiresIn : FastFinish
{
    public ExpiresInBehavior ExpiresIn;
    public GameObject PickWindowPrefab;
    public string BodyTextLocKey;

    public override void Setup (string bodyTextLocKey, string currency, int overrideCost,
		Dictionary<string, object> bodyTextLocReplacements = null, string picURL = null,
		string itemDescription = null, bool isTitleBoosted = false, string titleKeyOverride = null)
    {
        // Passes the BodyTextLocKey field, not the bodyTextLocKey argument, so the key set on the
        // component takes effect.
        base.Setup (BodyTextLocKey, currency, overrideCost, bodyTextLocReplacements, picURL, itemDescription, isTitleBoosted, titleKeyOverride);
    }

    public override void ShowFastFinishPrompt (string prefab)
    {
        // The prefab argument is ignored; PickWindowPrefab is always used.
        base.ShowFastFinishPrompt (PickWindowPrefab);
    }

    protected override void UpdateFastFinishWidget ()
    {
        if (ExpiresIn != null) {
            // Time left is the ExpiresIn timestamp minus the current Unix time.
            long secondsLeft = ExpiresIn.ExpirationTimestamp - SVTime.CurrentUnix ();
            if (_bodyTextReplacements == null) {
                _bodyTextReplacements = new Dictionary<string, object> ();
            }

            // Shows one time component at or above SVTime.SECONDS_PER_DAY and two below it.
            int maxComponents = (secondsLeft >= SVTime.SECONDS_PER_DAY) ? 1 : 2;
            _bodyTextReplacements ["timeToLive"] = SVTime.SecondsAsFormattedString ((int) secondsLeft, maxComponents, "dhms%");
        }

        base.UpdateFastFinishWidget ();
    }
}
