using UnityEngine;

public class SVNewParent : MonoBehaviour
{
	void OnEnable()
	{
		// Reparents upward past every ancestor carrying SVTransferChild until one without it is
		// reached.
		if (gameObject.transform.parent) // If the object has a parent
		{	
			SVTransferChild transferChild = gameObject.transform.parent.gameObject.GetComponent<SVTransferChild>(); // Get the SVTransferChild
			if (transferChild != null)
			{
				if (transferChild.NewParent != null) // If it has a new parent specified
					gameObject.transform.parent = transferChild.NewParent.transform; // Put into new parent
				else // No new parent specified
					gameObject.transform.parent = gameObject.transform.parent.parent; // Put in the grandparent or whatever it's originally parented to
	            // Recursion repeats the check against the new parent; a NewParent chain that loops
	            // back would never terminate.
	            OnEnable();
			}
		}
	}
}
