/*
 * Fills a help dialog for a ruin's prized animal. It sets the tend and earned texts from mastery
 * points, fills star sliders with mastery progress, and shows icons and tooltips for next-level
 * rewards. It also places a looping animated model under AnimalContainer, replacing any children
 * already there. Setup must be given the ruin before anything is shown, and OnClosed is invoked
 * when the component is destroyed.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using UnityEngine;

public class PrizedAnimalHelp : MonoBehaviour
{
	public UISlider[] MasteryStars;
	public UISprite[] Rewards;
	public UILabel TendLabel;
	public UILabel EarnedLabel;
	public UILabel NextLevelLabel;
	public GameObject AnimalContainer;
	private RuinBehavior _ruinObject;
	public string AnimalAnimation = "ready_proud_01";
	private GameObject _animalObject;

	//external hook
	public Action OnClosed;

	public void Setup(RuinBehavior ruinObject)
	{
		var dialog = GetComponent<SVDialog>();
		// Moves the modal dimmer to local z 0, keeping its x and y.
		if (dialog != null && dialog.ModalDimmer != null)
		{
			var pos = dialog.ModalDimmer.transform.localPosition;
			pos.z = 0;
			dialog.ModalDimmer.transform.localPosition = pos;
		}

		_ruinObject = ruinObject;
		int masteryPointsEarned;
		var masteryPointsToNextLevel = _ruinObject.GetMasteryPointsToNextLevel(_ruinObject.MasteryPoints, out masteryPointsEarned);

		// Zero points earned and zero needed means max mastery, which switches both texts to their
		// finished variants.
		if (masteryPointsEarned == 0 && masteryPointsToNextLevel == 0)
		{
			//at max mastery
			TendLabel.text = ZLoc.T2("Dialogs", "PrizedAnimalHelp_Tend_Ribbons", new object[] { "name", _ruinObject.ProtoData.GetItemNameToken() });
			EarnedLabel.text = ZLoc.T("Dialogs", "PrizedAnimalHelp_Earned_All_Done");
		}
		else
		{
			TendLabel.text = ZLoc.T2("Dialogs", "PrizedAnimalHelp_Tend", new object[] { "name", _ruinObject.ProtoData.GetItemNameToken() });
			EarnedLabel.text = ZLoc.T2("Dialogs", "PrizedAnimalHelp_Earned", new object[] { "earned", masteryPointsEarned, "total", masteryPointsToNextLevel });
		}

		//fill percentage
		for (int i = 0; i < MasteryStars.Length; i++)
		{
			float starFillPercent;
			// Stars below the current level are full, the star at the level shows fractional
			// progress and later stars are empty. At level 2 with three stars the values are 1, 1
			// and the progress.
			if (i == _ruinObject.MasteryLevel)
			{
				starFillPercent = _ruinObject.GetMasteryProgressToNextLevel(_ruinObject.MasteryPoints);
			}
			else if (i < _ruinObject.MasteryLevel)
			{
				starFillPercent = 1;
			}
			else
			{
				starFillPercent = 0;
			}
			MasteryStars[i].value = starFillPercent;
		}

		if (AnimalContainer != null)
		{
			AttachAnimalModel(AnimalContainer);
		}

		//fill rewards
		var itemManager = ItemManager.Instance;
		// Without an ItemManager, Setup stops here and leaves the reward sprites and
		// NextLevelLabel unchanged.
		if (itemManager == null)
			return;

		//for rewards, first get number of items
		int rewardCount = 0;
		var nextLevelRewards = _ruinObject.GetMasteryNextRewards();
		foreach (var reward in nextLevelRewards)
		{
			var itemReward = itemManager.GetItem(reward);
			if (itemReward == null)
				continue;

			// Unknown ids are skipped before they take a slot, so shown rewards are packed from
			// slot 0. Rewards beyond the sprite count are dropped.
			if (rewardCount >= Rewards.Length)
				continue; //nope

			UISprite rewardSprite = Rewards[rewardCount];
			UIHelper.SetIcon(itemReward.Icon, rewardSprite, true);
			var tooltip = rewardSprite.gameObject.GetComponent<ItemTooltip>();
			if (tooltip != null)
				tooltip.Item = itemReward;
			rewardCount++;
		}

		// Next-level text appears only when a reward was shown and a higher star exists. For
		// example, level 1 with three stars shows level 2.
		if (rewardCount > 0 && _ruinObject.MasteryLevel < MasteryStars.Length)
		{
			int starLevel = _ruinObject.MasteryLevel + 1;
			var starLoc = ZLoc.TK("Dialogs", "PrizedAnimalHelp_Next_Star", string.Empty, starLevel);
			NextLevelLabel.text = ZLoc.T2("Dialogs", "PrizedAnimalHelp_Next", new object[] { "level", starLevel, "stars", starLoc });
		}
		else
		{
			NextLevelLabel.text = string.Empty;
		}

		//turn off unused sprites
		for (; rewardCount < Rewards.Length; rewardCount++)
		{
			// Continues from the first unfilled slot and hides every sprite after the last shown
			// reward.
			Rewards[rewardCount].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the parent's children, instantiates the proto's visualUI model under it with the
	/// model's local transform and the parent's layer, then loops AnimalAnimation.
	/// </summary>
	private void AttachAnimalModel(GameObject parent)
	{
		//destroy all children
		while (parent.transform.childCount > 0)
		{
			Transform child = parent.transform.GetChild(0);
			// Unparenting first makes childCount drop at once, so the while loop advances even if
			// destruction is deferred.
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}

		//make sure there is an animal in the protodata
		var proto = _ruinObject.ProtoData;
		if (proto == null || string.IsNullOrEmpty(proto.visualUI))
			return;

		//try to retrieve it from the asset manager
		GameObject model = SVAssetManager.Load<GameObject>(proto.visualUI);
		if (model == null)
			return;

		_animalObject = UnityEngine.Object.Instantiate((UnityEngine.Object)model) as GameObject;
		if (_animalObject == null)
			return;

		_animalObject.transform.parent = parent.transform;
		_animalObject.transform.localPosition = model.transform.localPosition;
		_animalObject.transform.localRotation = model.transform.localRotation;
		_animalObject.transform.localScale = model.transform.localScale;
		UIHelper.MoveToLayer(_animalObject.transform, parent.layer);

		if (_animalObject.GetComponent<Animation>() != null)
		{
			// Clearing the clip and turning off autoplay leaves only AnimalAnimation playing, set
			// to loop below.
			_animalObject.GetComponent<Animation>().Stop();
			_animalObject.GetComponent<Animation>().clip = null;
			_animalObject.GetComponent<Animation>().playAutomatically = false;
			// If the default clip is missing but a clip with the spaced name exists, that name is
			// used instead. Other names are left as they are.
			if (_animalObject.GetComponent<Animation>()[AnimalAnimation] == null && AnimalAnimation == "ready_proud_01" && _animalObject.GetComponent<Animation>()["ready _proud_01"] != null)
				AnimalAnimation = "ready _proud_01";

			_animalObject.GetComponent<Animation>().wrapMode = WrapMode.Loop;
			_animalObject.GetComponent<Animation>().Play(AnimalAnimation);
		}
	}

	/// <summary>
	/// OnClosed fires on destroy, so it runs however the dialog was closed.
	/// </summary>
	void OnDestroy()
	{
		if (OnClosed != null)
			OnClosed();
	}
}
