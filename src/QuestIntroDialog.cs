/*
 * Shows a quest's intro dialog with its title, its description and the quest giver's character
 * model, and runs a stored callback once this dialog closes. Setup fills the labels through the
 * Title and Description properties, which also copy the text onto the labels. It then spawns the
 * hero's UI visual under npcContainer and can start an intro animation. Start subscribes to the
 * shared SVDialog.DialogClosing event and OnDestroy unsubscribes. The continue button only asks
 * the UI manager to close the dialog, so the action always runs through OnDialogClose.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Debug=UnityEngine.Debug;



public class QuestIntroDialog : SVQuestDialog
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public Transform npcContainer;
	public GameObject ContinueButton;
	
    Action _action;
	
	string _title;
	/// <summary>
	/// The setter stores the value even when no label is assigned, so the getter still returns it.
	/// </summary>
	string Title
	{
		get { return _title; }
		set
		{
			_title = value;
			if (TitleLabel != null)
				TitleLabel.text = _title;
		}
	}
	
	string _description;
	string Description
	{
		get { return _description; }
		set
		{
			_description = value;
			if (DescriptionLabel != null)
				DescriptionLabel.text = _description;
		}
	}
	///////////////////////////////////////////////////////////////////
	//Initialization 
	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
		SVDialog.DialogClosing += OnDialogClose;
	}

	void OnDestroy()
	{
		SVDialog.DialogClosing -= OnDialogClose;
	}

	public override void Setup(ProtoQuest quest, SVQuestDialogType dialogType, Action action)
	{
		// Without an ItemManager, Setup returns before anything is assigned, so the labels stay
		// empty and _action stays null, and closing runs nothing.
		ItemManager itemManager = ItemManager.Instance;
		if(itemManager == null)
			return;
		
		Title = quest.GetQuestIntroName();
      	// The description template gets a "farmName" entry whose value is the player's farm name,
      	// passed through ZLoc.TN together with the player's gender.
      	Description = quest.GetQuestIntroDescription(new Dictionary<string, object> { { "farmName", ZLoc.TN(SocialManager.Instance.FarmName, SocialManager.Instance.Gender) } });
		
		_action = action;
		
		ProtoHero hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(quest.giverName);
		if (hero != null) 
		{
			GameObject characterPrefab = SVAssetManager.Load<GameObject>(hero.GetVisualUI());
			GameObject character = Instantiate(characterPrefab) as GameObject;
			
			character.transform.parent = npcContainer.transform;
			if (SVUIHelper.IsTablet == true)
			{
				// Dividing by 0.8 enlarges the container by 1.25, so a scale of 1 becomes 1.25.
				npcContainer.localScale /= 0.8f; // tablet sprites build at higher scale, but we want them the same size as iPhone
			}
			// Setting transform.parent keeps the world transform, so the local position, scale and
			// rotation are set again explicitly.
			character.transform.localPosition = new Vector3(0,0,0);
			character.transform.localScale = characterPrefab.transform.localScale;
			character.transform.localRotation = Quaternion.identity;
			
			if (!string.IsNullOrEmpty(quest.giverIntroAnimation))
			{
				AnimationPlayer player = character.GetComponent<AnimationPlayer>();
				if (player != null)
				{
					player.CrossFade(quest.giverIntroAnimation, true);
				}
			}
		}
	}		

	void OnContinueButtonClick()
	{
		SVUIManager.Instance.CloseDialog(this.gameObject);
	}

	// if our close button was used, perform the action we were given to open
	void OnDialogClose(GameObject target, bool slide)
	{
		// DialogClosing fires for every dialog, so the target check stops other dialogs' closes
		// from running this action.
		if(this.gameObject == target && _action != null)
		{
			_action();
		}
	}
}
