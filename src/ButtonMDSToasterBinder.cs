//
// -------------------------------------------------------------------------
// Class: ButtonMDSToasterBinder
//

using UnityEngine;

public class ButtonMDSToasterBinder : UIBinderBase
{
    public float duration;

    /// <summary>
    /// Runs on the events enabled in bindEvents, for example a tap when bit 8 is set.
    /// </summary>
    protected override void OnBind()
    {
        ToasterHelper.ShowMDSToaster(duration);
    }
}
