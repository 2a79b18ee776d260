/*
 * Fills the Facebook COGS button from the active Twitter package when there is one. It then shows
 * the two-button group if that button's object is active after UpdateVisibility, and the
 * one-button group otherwise.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// panel variant controller
/// </summary>
public class TwitterPanelVariant : MonoBehaviour {

	public int experimentVariant;

	public ButtonPostCOGS FBCOGSButton;
	public GameObject OneButtonGroup;
	public GameObject TwoButtonGroup;

	public void Start()
	{
		var package = TwitterManager.Instance.GetActivePackage();
		if ( package != null )
		{
			FBCOGSButton.FBObjectID = package.cogs;
			FBCOGSButton.TrackID = package.id;
			FBCOGSButton.UpdateVisibility();
		}

		if(FBCOGSButton.gameObject.activeSelf)
		{
			OneButtonGroup.SetActive(false);
			TwoButtonGroup.SetActive(true);
		}
		else
		{
			OneButtonGroup.SetActive(true);
			TwoButtonGroup.SetActive(false);
			
		}
	  
	}
}
