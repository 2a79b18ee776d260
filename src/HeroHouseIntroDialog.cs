/*
 * Introduces a hero house by showing its icon, title and description and moving the camera to the
 * house. A tap closes this dialog and opens the market for the same house id. The HUD is dispersed
 * on Start and reset on destroy.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;
[RequireComponent(typeof(SVDialog))]
public class HeroHouseIntroDialog : MonoBehaviour
{
	public UISprite Icon;
	public UILabel NameLabel;
	public UILabel DescriptionLabel;
	string _protoId;

	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
	}
	
	void OnDestroy()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
	
	public void Setup(string protoId)
	{
		_protoId = protoId;

		ProtoHeroHouse protoHouse = PelneVexDatabase.GetDataByTypeAndId<ProtoHeroHouse>(protoId);
		if (protoHouse == null)
		{
			// A missing house leaves the labels unset and the camera where it is.
			return;
		}

		UIHelper.SetIcon(protoHouse.icon, Icon);
		// A dialog text keyed by the house id takes precedence; otherwise the house's own name and
		// description are used.
		if (ZLoc.Exists("Dialogs" ,"HeroHouseIntro_Title_"+protoId))
		{
			NameLabel.text = ZLoc.T2("Dialogs" ,"HeroHouseIntro_Title_"+protoId, new object[0]);
		} else
		{
			NameLabel.text = protoHouse.GetItemName();
		}
		if (ZLoc.Exists("Dialogs" ,"HeroHouseIntro_Description_"+protoId))
		{
			DescriptionLabel.text = ZLoc.T2("Dialogs" ,"HeroHouseIntro_Description_"+protoId, new object[0]);
		}else
		{
			DescriptionLabel.text = protoHouse.GetItemDescription();
		}
		FocusCamera();
	}
	
	private void FocusCamera()
	{
		SVRtsCameraController svRtsCameraController = Camera.main.GetComponent<SVRtsCameraController>();
		if (svRtsCameraController != null)
		{
			HeroHouse house = HeroManager.Instance.GetHouse(_protoId);
			if (house != null)
			{
				// Only the x and y of the house's camera offset move the focus point; depth stays
				// at the house.
				Vector3 focusLocaion = house.transform.position + new Vector3(house.CameraOffset.x, house.CameraOffset.y, 0f);
				svRtsCameraController.FocusAtLocation(focusLocaion, house.CameraDistance);
			}
		}
	}
	
	private void OnTapButton()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
		Market.OpenDialog(_protoId);
	}
}
