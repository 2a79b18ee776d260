/*
 * Icon and label slots, matched by index, for one reward layout.
 */
using UnityEngine;

public class FiveMaxRewardsGroup : MonoBehaviour
{
	public UISprite[] RewardIcons;
	public UILabel[] RewardLabels;
}
