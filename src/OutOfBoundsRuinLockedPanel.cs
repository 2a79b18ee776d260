/*
 * Fills a locked-expansion panel's three labels and hero sprite from an expansion id, and raises a
 * HUD disperse tween while the panel exists, resetting it on destroy.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class OutOfBoundsRuinLockedPanel : MonoBehaviour 
{
	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public UILabel LevelLockedLabel;
	public UISprite HeroSprite;
	
	private void Start() 
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
	}
	
	public void Setup(string expansionId, string spriteName)
	{
		// Each key is the expansion id plus a fixed suffix, so id "abc" gives "abc_intro_title";
		// any unassigned label or sprite is skipped.
		string title = expansionId + "_intro_title";
		if (TitleLabel != null)
		{
			TitleLabel.text = ZLoc.T2("Dialogs", title);
		}
		string body = expansionId + "_locked_msg1";
		if (BodyLabel != null)
		{
			BodyLabel.text = ZLoc.T2("Dialogs", body);			
		}
		string level = expansionId + "_locked_unlockLevel";
		
		if (LevelLockedLabel != null)
		{
			LevelLockedLabel.text = ZLoc.T2("Dialogs", level);
		}
		if (HeroSprite != null)
		{
			UIHelper.SetIcon(spriteName, HeroSprite);
		}
	}
	
	private void OnDestroy()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
}
