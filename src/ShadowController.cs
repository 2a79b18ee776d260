using UnityEngine;

// Moves and can mirror a second object to those of a target object, exactly.

public class ShadowController : MonoBehaviour {
    [Tooltip("Match Rotation + Position + Mirror Scale to this object's transform.")]
    public Transform Target;
    [Tooltip("Mirror the object's scale for the Z axis in the shadow object.")]
    public bool MirrorScale;

    private Vector3 pos0;
    private Vector3 targetPos0;
    private Vector3 targetPos;

    private Quaternion rot0;
    private Quaternion targetRot0;
    private Quaternion targetRot;

    private Vector3 scale0;
    private Vector3 targetScale;

    void Awake() {
        // Starting poses are captured only when a target is set in the scene; setting it later
        // leaves them at defaults.
        if (Target != null) {
            pos0 = transform.localPosition;
            rot0 = transform.localRotation;
            scale0 = transform.localScale;

            targetPos0 = Target.localPosition;
            targetRot0 = Target.localRotation;
        }
    }

    void LateUpdate() {
        if (Target != null) {
            // // // Update Position if it Changed // // //
            if (Target.localPosition != targetPos) {
                targetPos = Target.localPosition;
                Vector3 targetPosOffset = targetPos - targetPos0;
                // Y is dropped so the shadow stays on its plane while the target rises or falls.
                transform.localPosition = pos0 +
                    new Vector3(targetPosOffset.x, 0, targetPosOffset.z);
            }

            // // // Update Rotation if it Changed // // //
            if (Target.localRotation != targetRot) {
                targetRot = Target.localRotation;
                // These are the directions the objects are facing before
                // rotational transformations. I borrowed this idea from:
                // http://answers.unity.com/answers/552723/view.html
                Vector3 targetOrigFace = targetRot0 * Vector3.forward;
                Vector3 targetCurFace = targetRot * Vector3.forward;
                // Base the axial rotation only about the horizontal Y-axis
                targetOrigFace.y = 0;
                targetCurFace.y = 0;
                transform.localRotation = Quaternion.FromToRotation(
                  targetOrigFace, targetCurFace) * rot0;
                // If the rotation of the Target changes, we're transforming
                // about the Y-axis by the exact same degree. If this is true,
                // we still needn't care about how far the Target is rotated
                // from the true Y-axis, we just want to rotate this object
                // by the amount that we know is exactly the same.
            }

            // // // Update Scale if it Changed // // //
            if (MirrorScale && (Target.localScale != targetScale)) {
                targetScale = Target.localScale;
                // The shadow object must extended/shrunk by the same
                // scaling factor as the target object on the
                // desired axis regardless of the Target object's
                // initial scaling on that axis.
                transform.localScale = new Vector3(
                    scale0.x * targetScale.x,
                    scale0.y * targetScale.z,
                    scale0.z
                );
            }
        }
    }
}
