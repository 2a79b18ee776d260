using UnityEngine;

// DEPRECATED
public class SVAnimateDialogOnTap : MonoBehaviour 
{
    public SVDialog		        Dialog;		// We must set this because it all reverse cascades from that dialog object

	// Use this for initialization
	void Start () 
    {
        // The component switches itself off on start and its click handler is empty.
        enabled = false;
	}


	void OnClick()
	{
    }
}
