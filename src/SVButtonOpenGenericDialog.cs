using UnityEngine;

// Success/Fail description dialog
public class SVButtonOpenGenericDialog : SVButtonOpenDialog
{
    public string Description;
    public string ActionButtonText;

    // =====================================================================
    protected override void OpenDialog()
    {
        // Opens SVGenericDialog with an empty first argument, so dialogPrefab and isQueued go
        // unused.
        SVGenericDialog.Open(string.Empty, Description, ActionButtonText);
    }

    // =====================================================================
}
