/*
 * Draws a full-screen loading texture on every GUI pass until no level is loading, then destroys
 * its own game object.
 */
using UnityEngine;

public class SVLoadingScreen : MonoBehaviour
{
	public Texture2D LoadingScreen;
	private bool loading = true;

	
	void OnGUI()
	{
		if (loading)
		{
			GUI.depth = 10;
			GUI.DrawTexture( new Rect(0,0, Screen.width, Screen.height), LoadingScreen, ScaleMode.ScaleAndCrop);
		}
		
		if (!Application.isLoadingLevel)
		{
			Destroy (this.gameObject);
			loading = false;
		}
	}
}
