/*
 * Logs a tap on this object to StatManager as a count of 1 under Counter and the five
 * classification fields. Nothing is logged when Counter is empty, and every gesture returns false.
 */
using System;

public class TapLogStat : SVTouchBehavior
{
    // Tap stats fields
    public String Counter;
    public String Kingdom;
    public String Phylum;
    public String Class;
    public String Family;
    public String Genus;

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if ((gesture is SVTapEvent) && !String.IsNullOrEmpty(this.Counter))
        {
            StatManager.Instance.TrackCount(this.Counter,
                                          this.Kingdom,
                                          this.Phylum,
                                          this.Class,
                                          this.Family,
                                          this.Genus,
                                          1);
        }
        return false;
    }
}
