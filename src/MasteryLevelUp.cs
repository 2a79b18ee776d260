/*
 * Fills the mastery level-up dialog for a ruin. It works out the level the ruin reaches once the
 * points from tending are added, and shows the description in either the partial or the completed
 * group. It then fills the star sliders and the next reward icons and plays a stinger. The
 * callback passed to Setup runs when this object is destroyed.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class MasteryLevelUp : MonoBehaviour
{
	public UISlider[] MasteryStars;
	public UISprite[] Rewards;
	public UILabel LevelLabel;
	public UILabel LevelLabelCompleted;

	public GameObject PartialGroup;
	public GameObject CompletedGroup;

	private RuinBehavior _ruinObject;
	private System.Action _destroyCallback;

	public void Setup(RuinBehavior ruinObject, System.Action destroyCallback)
	{
		_ruinObject = ruinObject;
		_destroyCallback = destroyCallback;

		int addedPoints = _ruinObject.GetMasteryAddedAfterTend();
		int newPoints = _ruinObject.MasteryPoints + addedPoints;
		int masteryLevel = _ruinObject.GetMasteryForPoints(newPoints).masteryLevel;
		ILocalizerToken stars = ZLoc.TK("Dialogs", "MasteryLevelUp_Description_Star", string.Empty, masteryLevel);
		string description = ZLoc.T2("Dialogs", "MasteryLevelUp_Description", "name", _ruinObject.ProtoData.GetItemNameToken(), "level", masteryLevel, "stars", stars);

		if (masteryLevel >= _ruinObject.GetHighestMasteryLevel())
		{
			PartialGroup.SetActive(false);
			CompletedGroup.SetActive(true);
			if (LevelLabelCompleted != null)
				LevelLabelCompleted.text = description;
		}
		else
		{
			PartialGroup.SetActive(true);
			CompletedGroup.SetActive(false);
			if (LevelLabel != null)
				LevelLabel.text = description;
		}

		// Stars below the new level are full, the star at the level shows progress to the next
		// one, and later stars are empty. At level 2 with five stars the values are 1, 1,
		// progress, 0, 0.
		for (int star = 0; star < MasteryStars.Length; star++)
		{
			float progressToNextLevel;
			if (star == masteryLevel)
			{
				progressToNextLevel = _ruinObject.GetMasteryProgressToNextLevel(newPoints);
			}
			else if (star < masteryLevel)
			{
				progressToNextLevel = 1f;
			}
			else
			{
				progressToNextLevel = 0f;
			}

			MasteryStars[star].value = progressToNextLevel;
		}

		ItemManager manager = ItemManager.Instance;
		if (manager == null)
		{
			// Without an item manager the reward icons are left as they are and no stinger plays.
			return;
		}
		int index = 0;
		var rewards = _ruinObject.GetMasteryNextRewards();
		// Unknown reward ids are skipped without using up a slot, and rewards past the last icon
		// are dropped.
		foreach (var item in rewards)
		{
			ProtoInventoryItem reward = manager.GetItem(item);
			if (reward == null)
			{
				continue;
			}

			if (index >= Rewards.Length)
			{
				break;
			}

			UISprite rewardIcon = Rewards[index];
			UIHelper.SetIcon(reward.Icon, rewardIcon, true);
			ItemTooltip tooltip = rewardIcon.gameObject.GetComponent<ItemTooltip>();
			if (tooltip != null)
			{
				tooltip.Item = reward;
			}

			++index;
		}

		// turn off reward icons we don't use
		for (; index < Rewards.Length; ++index)
		{
			Rewards[index].gameObject.SetActive(false);
		}

		GameSounds.PlayStinger("sndFHMastery");
	}

	void OnCloseClick()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	void OnDestroy()
	{
		if (_destroyCallback != null)
		{
			_destroyCallback();
		}
	}

}
