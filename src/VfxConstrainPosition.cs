/*
 * Each frame, copies the chosen position axes, and optionally the rotation, of a followed
 * transform onto this object. With reparentOnStart, the current parent becomes the followed
 * transform and this object moves up the hierarchy, so it follows that parent without being its
 * child. Otherwise the inspector or Setup target is followed.
 */
using UnityEngine;

public class VfxConstrainPosition : MonoBehaviour, ITargetSetup
{
    public Transform target;
    public int reparentLevelsUp = 1;
    public bool reparentOnStart;
    public bool constrainX = true;
    public bool constrainY = true;
    public bool constrainZ = true;
    public bool constrainRotation;

    private Transform _transform;
    private Transform _realTarget;

    /// <summary>
    /// Setup swaps the target and reruns Start; in reparent mode the new target is not the one
    /// followed.
    /// </summary>
    public void Setup(GameObject newTarget)
    {
        if (newTarget == null)
        {
            return;
        }
        target = newTarget.transform;
        Start();
    }

    void Start()
    {
        _transform = transform;

        if (reparentOnStart)
        {
            _realTarget = transform.parent;
            Transform parentTransform = _realTarget;
            for (int i = 0; i < reparentLevelsUp; i++)
            {
                // Climbing stops at the root: with parent P under root G, one level or more both
                // end at G.
                parentTransform = parentTransform.parent ?? parentTransform;
            }
            _transform.parent = parentTransform;
        }
        else
        {
            _realTarget = target;
        }
    }

    void Update()
    {
        if (_realTarget != null)
        {
            Vector3 pos = _transform.position;
            Vector3 targetPos = _realTarget.position;

            Vector3 newPos = new Vector3(constrainX ? targetPos.x : pos.x, constrainY ? targetPos.y : pos.y, constrainZ ? targetPos.z : pos.z);
            _transform.position = newPos;

            if (constrainRotation)
            {
                _transform.rotation = _realTarget.rotation;
            }
        }
    }
}
