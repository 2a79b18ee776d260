using UnityEngine;

/// <summary>
/// Billboard script that rotates the X-Z plane to face the camera about the Y axis.
/// </summary>
public class CameraFacingBillboard : MonoBehaviour
{
        private Camera referenceCamera;
        private Transform myTransform;

        void Awake()
        {
            if ( !referenceCamera ) {
                referenceCamera = Camera.main;
            }

            myTransform = transform;
        }

        void Update()
        {
            Vector3 targetPos = referenceCamera.transform.position - myTransform.position;
            // Keeping only the height difference makes the look point the camera's X and Z at this
            // object's height, so it turns about Y only.
            targetPos.x = targetPos.z = 0f;
            myTransform.LookAt( referenceCamera.transform.position - targetPos );
        }
}
