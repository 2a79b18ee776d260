/*
 * Pans the camera to a named target when one chosen lifecycle event fires. Each handler passes its
 * event to PanCamera, which ignores every event but eventID. It first looks up the target as a
 * land expansion. If that fails, it looks for a scene object by the plain name, then with
 * "(Clone)" appended, then with "Construction_" prepended.
 */
using UnityEngine;

public class PanCameraOnEvent : MonoBehaviour
{
    public enum EventID { Awake, Enable, Disable, Destroy, OnClick }
    public EventID eventID;
    public string targetGameObjectId;
    /// <summary>
    /// Makes Enable and Disable fire only on a real state change, so a repeated OnEnable or
    /// OnDisable does not pan twice.
    /// </summary>
    bool _enabled = false;

    void Awake()
    {
        PanCamera(EventID.Awake);
    }

    void OnDestroy()
    {
        PanCamera(EventID.Destroy);
    }

    void OnDisable()
    {
        if (_enabled)
        {
            _enabled = false;
            PanCamera(EventID.Disable);
        }
    }

    void OnEnable()
    {
        if (!_enabled)
        {
            _enabled = true;
            PanCamera(EventID.Enable);
        }
    }

    void OnClick()
    {
        PanCamera(EventID.OnClick);
    }

    private void PanCamera(EventID id)
    {
        if (id != this.eventID)
        {
            return;
        }
        if (targetGameObjectId.IsNullOrEmpty())
        {
            return;
        }

        // Starts at the origin and has the target position added, so the final value is that
        // position.
        Vector3 pos = Vector3.zero;
        ProtoLandExpansion landexp = LandExpansionManager.Instance.GetLandExpansion(targetGameObjectId);
        if (landexp != null)
        {
            pos += landexp.position;
        }
        else
        {
            GameObject o = GameActionUtils.FindObjectByName(targetGameObjectId);
            if (o == null)
            {
                o = GameActionUtils.FindObjectByName(targetGameObjectId + "(Clone)");
            }
            if (o == null)
            {
                // base game hack for tiki river
                o = GameActionUtils.FindObjectByName("Construction_" + targetGameObjectId);
            }
            // An object found at exactly the world origin is treated like a missing one: the error
            // is logged and no pan happens.
            if (o != null && o.transform.position != Vector3.zero)
            {
                pos += o.transform.position;
            }
            else
            {
                GameProtoActions.LogError("PanCameraBinder could not find target game object: " + targetGameObjectId);
                return;
            }
        }

        // Perform easeOutExpo panning effect
        GameActionUtils.PanCameraUninterrupted(pos);
    }
}
