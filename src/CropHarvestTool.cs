/*
 * Drag tool that sends a harvest request to the crops it passes over and stops the drag once one
 * is accepted; it destroys its dragged model when the crop seed window is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CropHarvestTool : CropToolBase
{
    public void Setup(Transform _parent, HashSet<GameObject> mapObjects, GameObject targetObject)
    {
        _Setup(_parent, mapObjects, null, false);
        CropSeedWindow.CropWindowDestroyed += HandleCropWindowDestroyed;
    }

    protected override void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
    {
        if (interactDelegate.OnInteract("harvest_drag_tool"))
        {
            shouldInterruptDrag = true;
        }
    }

    private void HandleCropWindowDestroyed()
    {
        if (_modelContainer != null)
        {
            Destroy(_modelContainer);
        }
    }

    private void OnDestroy()
    {
        CropSeedWindow.CropWindowDestroyed -= HandleCropWindowDestroyed;
    }
}
