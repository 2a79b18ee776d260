using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prize box to open: a title and the rewards inside. Opening the box hands out the rewards
/// (they fly to the HUD) and calls back; the dialog then closes.
/// </summary>
public class GenericCollectDialog : MonoBehaviour
{
	public UILabel Title;

	/// <summary>
	/// Where the rewards fly from.
	/// </summary>
	public GameObject RewardOrigin;

	/// <summary>
	/// The rewards in the box, by item.
	/// </summary>
	public Dictionary<string, int> Rewards;

	private Action _onOpen;

	/// <summary>
	/// The box calls back when it is opened.
	/// </summary>
	public void SetupGiftBox(Action onOpen)
	{
		_onOpen = onOpen;
	}

	/// <summary>
	/// The box was tapped: the rewards are handed out.
	/// </summary>
	public void OnOpenClick()
	{
		Vector3 origin = RewardOrigin != null ? RewardOrigin.transform.position : transform.position;
		if (Rewards != null)
		{
			foreach (KeyValuePair<string, int> reward in Rewards)
			{
				UIHelper.DooberReward(reward.Key, reward.Value, origin);
			}
		}
		if (_onOpen != null)
		{
			_onOpen();
			_onOpen = null;
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
