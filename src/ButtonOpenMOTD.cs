/*
 * Opens a custom MOTD of the configured card type and forwards the three check flags. When
 * checkOnline is set and the device is offline, it shows a toaster instead.
 */
using UnityEngine;

public class ButtonOpenMOTD : SVButtonAction
{

    public MotdCardType motdCardType = MotdCardType.SiloIntro;

    public bool checkRequirements = false;
    public bool checkExperiment = false;
    public bool checkLevel = false;

    public string optionalCardProtoDataId;
    public string optionalMotdId;

    public bool checkOnline;

    protected override void PerformAction()
    {
        bool canOpenMOTD = !checkOnline || NetStatus.IsOnline();
        if (!canOpenMOTD)
        {
            ToasterHelper.ShowMDSToaster(5f);
            return;
        }

        // Empty optional ids are passed as null, so an unset inspector string behaves like an
        // empty one.
        MotdMainDialog.OpenCustomMotd(motdCardType, checkRequirements, checkExperiment, checkLevel, string.IsNullOrEmpty(optionalCardProtoDataId) ? null : optionalCardProtoDataId, string.IsNullOrEmpty(optionalMotdId) ? null : optionalMotdId);
    }
}
