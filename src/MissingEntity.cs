using UnityEngine;

/// <summary>
/// This class defines the behavior for a placeholder that denotes an inactive feature.  
/// </summary>
public class MissingEntity : MonoBehaviour
{
    /// <summary>
    /// Opens the player support page; hooked up as a UI click handler.
    /// </summary>
    public void OnPlayerSupportClick()
    {
        GameSettingsDialog.ShowPlayerSupportPage(false);
    }
}
