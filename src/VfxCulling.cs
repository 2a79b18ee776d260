/*
 * Shows or hides its game object on each camera zoom event, using a cull distance read from
 * settings according to importance. It hides the object outright on low-quality devices when that
 * option is set.
 */
using UnityEngine;

public class VfxCulling : MonoBehaviour
{
    private int distance;

    private const string Level2DepthSettingId = "VfxCullingLevel2Depth";
    private const string Level1DepthSettingId = "VfxCullingLevel1Depth";

    [Tooltip("Always cull on low-end devices")]
    public bool cullOnLowEndDevices = false;

    [Tooltip("Importance of object. Major: Culled when far away, Minor: Aggressively culled")]
    public VfxVisibleImportance importance = VfxVisibleImportance.Major;

    void Start()
    {
        // Major reads the level 1 depth setting and Minor reads the level 2 depth setting.
        switch (importance)
        {
            case VfxVisibleImportance.Major:
            {
                distance = (int)PelneVexDatabase.GetSetting(Level1DepthSettingId);
            }
            break;

            case VfxVisibleImportance.Minor:
            {
                distance = (int)PelneVexDatabase.GetSetting(Level2DepthSettingId);
            }
            break;
        }

        SVRtsCameraController.CameraZoomed += OnCameraZoomed;
    }

    void OnDestroy()
    {
        SVRtsCameraController.CameraZoomed -= OnCameraZoomed;
    }

    void OnCameraZoomed(float cameraDistance)
    {
        if(gameObject == null)
            return;

        if(cullOnLowEndDevices && DeviceRatingController.IsDefconEnabled(DeviceCapability.LOW_QUALITY_SHADERS))
        {
            gameObject.SetActive(false);
            return;
        }

        // The comparison is strict: with distance 40, a camera distance of 39.9 shows the object
        // and 40 hides it. Nothing changes until the first zoom event arrives.
        if (cameraDistance < distance)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public enum VfxVisibleImportance
    {
        Major = 1,
        Minor = 2
    };
}
