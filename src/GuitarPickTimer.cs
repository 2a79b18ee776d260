/*
 * Each frame, after the base update, writes the whole seconds left until labelEndTime, floored at
 * zero, into timerText.
 */
using UnityEngine;

public class GuitarPickTimer : SVGuitarPick {
    public UILabel timerText;
    public long labelEndTime;

    protected override void Update()
    {
        base.Update();
        var display = Mathf.Max(0,(int)SVTime.SecondsUntil(labelEndTime));
        timerText.text = SVTime.SecondsAsFormattedString(display, 2, "dhms%");
    }
}
