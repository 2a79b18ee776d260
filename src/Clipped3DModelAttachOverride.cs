/*
 * On attach, pushes clipping settings into each active Clipped3DModel under the attached object.
 * Depending on the settings, it either disables each model or overrides its shader name and tint.
 */
using UnityEngine;

public class Clipped3DModelAttachOverride : BaseAttachAction
{
    public Color Clipped3DModelTintOverride = Color.white;
    public int RenderQueueAddAmount = 1;
    /// <summary>
    /// Null leaves each model's shaderNameOverride untouched.
    /// </summary>
    public string Clipped3DModelShaderNameOverride = null;
    public bool UseTintOverride = false;
    public Transform ClippingSpace;
    public UIWidget DrawCallTarget;
    public bool DisableClipped3DModel;

    // * Set the tint amount.
    // * Set a new shader target.

	protected override void OnAttach (GameObject obj){
		// Inactive children are skipped, because GetComponentsInChildren excludes them by default.
		Clipped3DModel[] children = obj.GetComponentsInChildren<Clipped3DModel>();
	    if (children != null)
	    {
	        for (var i = 0; i < children.Length; i++)
	        {
	            var child = children[i];
	            if (DisableClipped3DModel)
	            {
	                child.enabled = false;
	            }
                else
	            {
	                if (Clipped3DModelShaderNameOverride != null)
	                {
	                    child.shaderNameOverride = Clipped3DModelShaderNameOverride;
	                }
	                if (UseTintOverride)
	                {
	                    child.tint = Clipped3DModelTintOverride;
	                }
	            }
	            // The clipping space, draw-call target and render-queue amount are set even on
	            // models that were just disabled.
	            child.ClippingSpace = ClippingSpace;
	            child.DrawCallTarget = DrawCallTarget;
	            child.RenderQueueAddAmount = RenderQueueAddAmount;
	        }
	    }
	}
}
