/*
 * Shows the intro for a ruin. Start disperses the HUD, clears the land expansion highlight and
 * plays a sound. Setup fills in name and description and pans the camera onto the ruin. OnDestroy
 * restores the HUD and pans back to the saved distance.
 */
using UnityEngine;

public class FarmIntro : MonoBehaviour
{
    public UILabel NameLabel;
    public UILabel DescriptionLabel;
    public float CameraDistance = 3500f;
    public Vector3 PanOffset;

    private string _ruinId;
    /// <summary>
    /// Saved before panning in, so the pan back restores the player's zoom.
    /// </summary>
    private float _oldCameraDistance;

    private void Start()
    {
        HUDTween.RaiseTween(HUDTweenType.disperse);
        SVGameNotifications.RaiseLandExpansionHighlight(null);
        TormeVexNotifications.RaiseSound("sndPOIstart");
    }

    private void OnDestroy()
    {
        HUDTween.RaiseReset(HUDTweenType.disperse);
        // Pans back only if Setup ran, which _ruinId shows, and a main camera still exists.
        if (_ruinId != null && Camera.main != null)
        {
            PanCamera(false);
        }
    }

    private void PanCamera(bool into)
    {
        SVRtsCameraController controller = Camera.main.GetComponent<SVRtsCameraController>();
        if (controller != null)
        {
            if (into)
            {
                _oldCameraDistance = controller.GetPerspectiveDistance();
                HeroManager heroManager = HeroManager.Instance;
                RuinBehavior ruin = heroManager.GetRuin(_ruinId);
                if (ruin != null)
                {
                    controller.FocusAtLocation(ruin.transform.position + PanOffset, CameraDistance, 1f, true, null);
                }
            }
            else
            {
                // Going back keeps the current focus point and changes only the distance.
                controller.FocusAtLocation(controller.GetCameraFocus(), _oldCameraDistance, 1f, true, null);
            }
        }
    }

    public void Setup(string ruinId)
    {
        _ruinId = ruinId;
        ProtoRuin protoRuin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(ruinId);
        NameLabel.text = protoRuin.GetItemName();
        DescriptionLabel.text = protoRuin.GetItemDescription();
        PanCamera(true);
    }
}
