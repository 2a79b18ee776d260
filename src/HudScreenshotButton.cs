using UnityEngine;

public class HudScreenshotButton : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Hooked to the button's click and only opens the screenshot dialog.
	/// </summary>
	public void OnClick()
	{
		SVUIManager.Instance.OpenCustomDialog<TakeScreenshotDialog>();
	}
	
}
