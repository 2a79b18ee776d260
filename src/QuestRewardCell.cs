using UnityEngine;

// A cell for the social message with one icon + amount. Example: quest complete message.

public class QuestRewardCell : MonoBehaviour
{
	public UILabel _amountLabel = null;
	public UISprite _iconSprite = null;
	public BaseReward _baseReward = null;

	/// <summary>
	/// Null or empty iconName keeps whatever icon the sprite already shows; the label is updated
	/// even when amountText is empty.
	/// </summary>
	public void Setup(string amountText, string iconName, BaseReward baseReward = null)
	{
		if ( _amountLabel != null )
		{
			_amountLabel.text = amountText;
		}

		if ( _iconSprite != null && !string.IsNullOrEmpty(iconName) )
		{
			UIHelper.SetIcon(iconName, _iconSprite, true);
		}

		_baseReward = baseReward;
	}
}
