/*
 * Shows one achievement as a list cell. Setup fills its labels and sprites, wires tap targets to
 * tooltips and subscribes to progress notifications. FinalizeAchievement then turns the stored
 * progress into step and percent text and a meter target, and picks which one of four state
 * objects is shown. Update eases the meter and banner alpha toward their targets each frame. A tap
 * runs OnClick, which checks barn space and collects, then CollectReward drops the rolled loot as
 * doobers, refreshes the cell and plays its animation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class AchievementCell : MonoBehaviour
{
	public GameObject Locked;

	public GameObject InProgress;

	public GameObject Ready;

	public GameObject Earned;

	public UILabel[] Name;

	public UILabel[] Description;

	public UILabel[] Progress;

	public UISprite[] Icon;

	public UILabel[] RewardLabel;

	public UISprite[] RewardIcon;

	public UISlider[] Meter;

	public UISprite[] PlatformBackground;

	public UISprite[] GameCenterIcon;

	public UISprite[] GooglePlayIcon;

	public UIWidget[] Banners;

	public UIWidget[] Groups;

	public UILabel[] GroupLabels;

	public SVTooltip TooltipPrefab;

	public GameObject TooltipIconAnchor;

	public GameObject TooltipPlatformAnchor;

	public GameObject TooltipPlatformAnchorEarned;

	private SVTooltip _tooltip;

	private ProtoAchievement achievement;

	/// <summary>
	/// Meter target is the fraction still left to earn, so 1 means nothing done; Update moves
	/// meterValue toward it.
	/// </summary>
	private float targetMeterValue = 1f;

	private float meterValue = 1f;

	/// <summary>
	/// Eased toward 1 by Update; CollectReward sets it to -1 so banners stay hidden about one
	/// second, then fade back in.
	/// </summary>
	private float bannerAlpha = 1f;

	private string LootTableId
	{
		// Variant 3 of the keep dialog pays out altLoot; every other variant uses loot. Peeking,
		// rolling and the overflow check all read through this.
		get
		{
			return (CastleKeepDialog.AchievementVariant != 3) ? achievement.loot : achievement.altLoot;
		}
	}

	private Color32 GroupColor()
	{
		// Stays 0 if the localized text is not valid hex, which yields fully transparent black.
		int argb = 0;
		string colorText = ZLoc.T("Dialogs", "Achievements_Group_Color_" + achievement.group);
		int.TryParse(colorText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb);
		// Text is read as AARRGGBB, e.g. "FF336699" gives alpha 255, red 51, green 102, blue 153.
		// The & 0xFF masks undo sign extension when the alpha byte is 0x80 or more.
		int alpha = (argb >> 24) & 0xFF;
		int red = (argb >> 16) & 0xFF;
		int green = (argb >> 8) & 0xFF;
		int blue = (argb >> 0) & 0xFF;
		return new Color32((byte)red, (byte)green, (byte)blue, (byte)alpha);
	}

	public void Setup(GameObject panel, ProtoAchievement a)
	{
		// Reset before anything else so a recycled cell shows a full meter and opaque banners
		// instead of resuming the previous achievement's animation.
		meterValue = 1f;
		targetMeterValue = 1f;
		bannerAlpha = 1f;
		ItemManager instance = ItemManager.Instance;
		// An early return here leaves every widget and the stored achievement as they were from
		// the last Setup.
		if (instance == null)
		{
			return;
		}
		if (a == null)
		{
			return;
		}
		achievement = a;
		if (Name != null)
		{
			foreach (UILabel label in Name)
			{
				if (label)
				{
					label.text = ZLoc.T("Dialogs", "Achievements_Title_" + a.id);
				}
			}
		}
		if (Description != null)
		{
			foreach (UILabel label in Description)
			{
				if (label)
				{
					label.text = ZLoc.T("Dialogs", "Achievements_Description_" + a.id);
				}
			}
		}
		ProtoInventoryItem item = instance.GetItem(a.rewardItem);
		// With no reward item the method stops here, so icons, platform badges, the progress
		// subscription and FinalizeAchievement are all skipped for this achievement.
		if (item == null)
		{
			return;
		}
		if (RewardLabel != null)
		{
			// Peeked, not rolled, so building the label does not consume or change the loot
			// result.
			Dictionary<string, int> peekedLoot = LootTableManager.Instance.PeekDoobers(LootTableId);
			int count = 0;
			peekedLoot.TryGetValue(a.rewardItem, out count);
			Dictionary<string, object> tokens = new Dictionary<string, object>();
			tokens["count"] = WellezoConvert.ToStringInvariant(count);
			// A missing or zero count passes int.MinValue instead of the count.
			tokens["itemName"] = item.GetItemNameToken((count <= 0) ? int.MinValue : count);
			foreach (UILabel label in RewardLabel)
			{
				if (label)
				{
					label.text = ZLoc.T("Dialogs", "Achievements_RewardDescriptions", tokens);
				}
			}
		}
		if (Icon != null)
		{
			UIAtlas iconAtlas = SVUIManager.Instance.GetAtlasForSpriteName(a.icon);
			foreach (UISprite sprite in Icon)
			{
				if (sprite)
				{
					if (iconAtlas)
					{
						sprite.atlas = iconAtlas;
						sprite.spriteName = a.icon;
						sprite.MakePixelPerfect();
						// Scales the icon to fit a 128 x 128 box, keeping its aspect ratio: a 256
						// x 128 sprite has ratio 2 > 1, so scale is 128 / 256 and it becomes 128 x
						// 64.
						Vector2 targetSize = new Vector2(128f, 128f);
						Vector2 localSize = sprite.localSize;
						float scale = 1f;
						if (localSize.x / localSize.y > targetSize.x / targetSize.y)
						{
							scale = targetSize.x / localSize.x;
						}
						else
						{
							scale = targetSize.y / localSize.y;
						}
						sprite.width = (int)((float)sprite.width * scale);
						sprite.height = (int)((float)sprite.height * scale);
					}
					// These components are added only once, so a recycled cell reuses the same
					// collider and message sender on the sprite.
					if (sprite.gameObject.GetComponent<BoxCollider>() == null)
					{
						sprite.gameObject.AddComponent<BoxCollider>();
					}
					UIButtonMessage buttonMessage = sprite.gameObject.GetComponent<UIButtonMessage>();
					if (buttonMessage == null)
					{
						buttonMessage = sprite.gameObject.AddComponent<UIButtonMessage>();
					}
					// Releasing on the icon calls ShowIconTooltip on this cell.
					buttonMessage.target = base.gameObject;
					buttonMessage.functionName = "ShowIconTooltip";
					buttonMessage.trigger = UIButtonMessage.Trigger.OnRelease;
					UIForwardEvents forwardEvents = sprite.gameObject.GetComponent<UIForwardEvents>();
					if (forwardEvents == null)
					{
						forwardEvents = sprite.gameObject.AddComponent<UIForwardEvents>();
					}
					// Sets both onPress and onDrag to true, so presses and drags on the icon reach
					// the cell and from there the scrolling panel.
					bool forward = (forwardEvents.onPress = true);
					forwardEvents.onDrag = forward;
					forwardEvents.target = base.gameObject;
				}
			}
		}
		if (RewardIcon != null)
		{
			UIAtlas rewardAtlas = SVUIManager.Instance.GetAtlasForSpriteName(item.Icon);
			if (rewardAtlas)
			{
				foreach (UISprite sprite in RewardIcon)
				{
					if (sprite)
					{
						sprite.atlas = rewardAtlas;
						sprite.spriteName = item.Icon;
						sprite.MakePixelPerfect();
					}
				}
			}
		}
		if (GameCenterIcon != null)
		{
			foreach (UISprite sprite in GameCenterIcon)
			{
				if (sprite)
				{
					sprite.gameObject.SetActive(false);
				}
			}
		}
		if (GooglePlayIcon != null)
		{
			foreach (UISprite sprite in GooglePlayIcon)
			{
				if (sprite)
				{
					// Shown only for system achievements, and never on the Kindle client.
					sprite.gameObject.SetActive(SVAchievementManager.IsSystem(a.id) && WellezoConstants.ClientId != DRAVALINClientID.Kindle);
				}
			}
		}
		if (PlatformBackground != null)
		{
			foreach (UISprite sprite in PlatformBackground)
			{
				if (sprite)
				{
					sprite.gameObject.SetActive(SVAchievementManager.IsSystem(a.id) && WellezoConstants.ClientId != DRAVALINClientID.Kindle);
					BoxCollider boxCollider = sprite.gameObject.AddComponent<BoxCollider>();
					boxCollider.center = new Vector3(0f, -0.5f, 0f);
					boxCollider.size = new Vector3(1.28f, 1.45f, 1f);
					UIButtonMessage buttonMessage = sprite.gameObject.AddComponent<UIButtonMessage>();
					buttonMessage.target = base.gameObject;
					buttonMessage.functionName = "ShowPlatformTooltip";
					buttonMessage.trigger = UIButtonMessage.Trigger.OnRelease;
					UIForwardEvents forwardEvents = sprite.gameObject.AddComponent<UIForwardEvents>();
					bool forward = (forwardEvents.onPress = true);
					forwardEvents.onDrag = forward;
					forwardEvents.target = base.gameObject;
				}
			}
		}
		if (Meter != null)
		{
			foreach (UISlider slider in Meter)
			{
				if (slider)
				{
					slider.value = targetMeterValue;
				}
			}
		}
		if (Banners != null)
		{
			foreach (UIWidget widget in Banners)
			{
				if (widget)
				{
					widget.alpha = bannerAlpha;
				}
			}
		}
		if (Groups != null)
		{
			foreach (UIWidget widget in Groups)
			{
				if (widget)
				{
					widget.color = GroupColor();
				}
			}
		}
		if (GroupLabels != null)
		{
			foreach (UILabel label in GroupLabels)
			{
				if (label)
				{
					label.text = ZLoc.T2("Dialogs", "Achievements_Group_Label_" + achievement.group, new object[]
					{
						"num", achievement.sequence
					});
				}
			}
		}
		// Removing before adding keeps exactly one subscription when the same cell is set up
		// again.
		TormeVexNotifications.AchievementProgress -= OnAchievementProgress;
		TormeVexNotifications.AchievementProgress += OnAchievementProgress;
		UIForwardEvents cellForwardEvents = base.gameObject.GetComponent<UIForwardEvents>();
		if (cellForwardEvents == null)
		{
			cellForwardEvents = base.gameObject.AddComponent<UIForwardEvents>();
		}
		// Forwards the cell's presses and drags to the drag panel so the list still scrolls when a
		// drag starts on a cell.
		bool forwardToPanel = (cellForwardEvents.onPress = true);
		cellForwardEvents.onDrag = forwardToPanel;
		cellForwardEvents.target = panel;
		// Runs last so progress text, meter target and state reflect the achievement just stored.
		FinalizeAchievement();
	}

	private void OnDestroy()
	{
		// Unsubscribes so the static event does not call back into a destroyed cell.
		TormeVexNotifications.AchievementProgress -= OnAchievementProgress;
	}

	private void OnAchievementProgress(string id, float amount)
	{
		// The event is shared by all cells; each one refreshes only for its own id.
		if (achievement != null && achievement.id == id)
		{
			FinalizeAchievement();
		}
	}

	private void Update()
	{
		if (Meter != null)
		{
			float meterDelta = targetMeterValue - meterValue;
			// Moves only while the gap exceeds about 0.003 (squared 1e-5), and at most maxStep per
			// frame.
			if (meterDelta * meterDelta > 1E-05f)
			{
				float maxStep = (1f - targetMeterValue) * Time.deltaTime / 2f;
				meterDelta = Mathf.Clamp(meterDelta, 0f - maxStep, maxStep);
				meterValue = meterDelta + meterValue;
				foreach (UISlider slider in Meter)
				{
					if (slider)
					{
						slider.value = meterValue;
					}
				}
			}
		}
		if (Banners != null)
		{
			// Banner alpha rises by up to 1 per second; from -1 it takes about 2 seconds to reach
			// 1, and Max keeps the shown value at 0 for the first.
			float alphaDelta = 1f - bannerAlpha;
			if (alphaDelta * alphaDelta > 0.001f)
			{
				float alphaStep = Time.deltaTime / 1f;
				alphaDelta = Mathf.Clamp(alphaDelta, 0f - alphaStep, alphaStep);
				bannerAlpha = alphaDelta + bannerAlpha;
				float alpha = Mathf.Max(0f, bannerAlpha);
				foreach (UIWidget widget in Banners)
				{
					if (widget)
					{
						widget.alpha = alpha;
					}
				}
			}
		}
	}

	private void FinalizeAchievement()
	{
		// Progress is a percentage. With 37.4% and 10 steps, current is (int)(3.74 + 0.5) = 4 and
		// percent is 37; the meter target becomes 0.626.
		float progress = SVAchievementManager.GetProgress(achievement.id);
		int currentSteps = Mathf.Clamp((int)(progress * (float)achievement.steps * 0.01f + 0.5f), 0, achievement.steps);
		// Capped at 99, so the percent text never reads 100; 99.6 rounds to 100 and is shown as
		// 99.
		int percent = Mathf.Clamp((int)(progress + 0.5f), 0, 99);
		if (Progress != null)
		{
			foreach (UILabel label in Progress)
			{
				if (label)
				{
					label.text = ZLoc.T2("Dialogs", "Achievements_Progress_" + achievement.id, new object[]
					{
						"current", currentSteps,
						"max", achievement.steps,
						"percent", percent
					});
				}
			}
		}
		targetMeterValue = Mathf.Clamp(1f - progress / 100f, 0f, 1f);
		SVAchievementManager instance = SVAchievementManager.Instance;
		if (instance == null)
		{
			return;
		}
		// States in order: not unlocked shows Locked, unlocked but incomplete shows InProgress,
		// complete and collected shows Earned, complete but not collected shows Ready.
		if (!instance.IsUnlocked(achievement.id))
		{
			if (Locked)
			{
				Locked.SetActive(true);
			}
			if (InProgress)
			{
				InProgress.SetActive(false);
			}
			if (Ready)
			{
				Ready.SetActive(false);
			}
			if (Earned)
			{
				Earned.SetActive(false);
			}
		}
		else if (!instance.IsComplete(achievement.id))
		{
			if (Locked)
			{
				Locked.SetActive(false);
			}
			if (InProgress)
			{
				InProgress.SetActive(true);
			}
			if (Ready)
			{
				Ready.SetActive(false);
			}
			if (Earned)
			{
				Earned.SetActive(false);
			}
		}
		else if (instance.IsCollected(achievement.id))
		{
			if (Locked)
			{
				Locked.SetActive(false);
			}
			if (InProgress)
			{
				InProgress.SetActive(false);
			}
			if (Ready)
			{
				Ready.SetActive(false);
			}
			if (Earned)
			{
				Earned.SetActive(true);
			}
		}
		else
		{
			if (Locked)
			{
				Locked.SetActive(false);
			}
			if (InProgress)
			{
				InProgress.SetActive(false);
			}
			if (Ready)
			{
				Ready.SetActive(true);
			}
			if (Earned)
			{
				Earned.SetActive(false);
			}
		}
		// Runs one animation step at once so widgets move without waiting for the next frame.
		Update();
	}

	private void OnClick()
	{
		if (achievement == null)
		{
			return;
		}
		SVAchievementManager instance = SVAchievementManager.Instance;
		if (instance == null)
		{
			return;
		}
		TormeVexNotifications.RaiseSound("sndTap");
		// Storage is checked before Collect, so a full barn blocks collection and the reward is
		// paid only when Collect also succeeds.
		if (CheckOverflow() && instance.Collect(achievement.id, false))
		{
			CollectReward();
		}
	}

	private void DropDoober()
	{
		Transform origin = null;
		// The last active reward icon in the array is where the doobers start; with none active
		// nothing drops.
		foreach (UISprite sprite in RewardIcon)
		{
			if (sprite && sprite.gameObject.activeInHierarchy)
			{
				origin = sprite.transform;
			}
		}
		if (origin == null)
		{
			return;
		}
		int hardCurrencyCount = 0;
		string hardCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
		// Rolled here, at payout, while the label and overflow check only peek the same table.
		Dictionary<string, int> rolledLoot = LootTableManager.Instance.RollDoobers(LootTableId);
		foreach (KeyValuePair<string, int> item in rolledLoot)
		{
			for (int j = 0; j < item.Value; j++)
			{
				GameObject dooberObject = SVUIManager.Instance.CreateDooberForResource(item.Key, 1, origin.position);
				if (dooberObject)
				{
					SVDoober doober = dooberObject.GetComponent<SVDoober>();
					if (doober)
					{
						doober.transform.position = origin.position;
						doober.customSize = origin.localScale.x;
						// Units of one resource are staggered 0.2 s apart: three units pause 0.5,
						// 0.7 and 0.9 s.
						doober.PauseTime = 0.5f + (float)j * 0.2f;
						doober.DisperseOnMap = false;
						doober.TextColor = new Color(0f, 0f, 0f);
					}
				}
			}
			if (item.Key == hardCurrency)
			{
				hardCurrencyCount += item.Value;
			}
		}
		// Only hard currency amounts are reported to the economy and click stats.
		if (hardCurrencyCount > 0)
		{
			StatManager.Instance.TrackEconomy(hardCurrencyCount, hardCurrency, "inflow", "achievement");
			StatManager.Instance.TrackCount("hud_clicks", "farm_house", "achievements", "collect", achievement.id, hardCurrencyCount);
		}
	}

	private bool CheckOverflow()
	{
		Dictionary<string, int> inventory = LootTableManager.Instance.PeekDoobers(LootTableId);
		StorageCheckResult storageCheckResult = FarmStorageManager.Instance.CheckForOverflow(inventory);
		// During the first-time tutorial a full barn does not block collection and no upgrade
		// dialog opens.
		if (!storageCheckResult.success && !FTUEManager.IsFTUEActive())
		{
			FarmStorageManager.ShowUpgradeDialog(storageCheckResult, FarmStorageType.Barn);
			return false;
		}
		return true;
	}

	private void CollectReward()
	{
		// Set before FinalizeAchievement so its Update call hides the banners immediately.
		bannerAlpha = -1f;
		TormeVexNotifications.RaiseSound("sndCollectAchievement");
		DropDoober();
		FinalizeAchievement();
		Animation cellAnimation = GetComponent<Animation>();
		if (cellAnimation)
		{
			cellAnimation.Play();
		}
	}

	public void ShowIconTooltip()
	{
		SVAchievementManager instance = SVAchievementManager.Instance;
		if (instance == null)
		{
			return;
		}
		// Complete achievements get no icon tooltip.
		if (SVAchievementManager.Instance.IsComplete(achievement.id))
		{
			return;
		}
		// The key chosen depends on IsUnlocked, and the tooltip text gets the unlock level as
		// "level".
		string tooltipKey = "Achievements_Unlocked_Tooltip_";
		if (SVAchievementManager.Instance.IsUnlocked(achievement.id))
		{
			tooltipKey = "Achievements_Locked_Tooltip_";
		}
		if (achievement != null && TooltipPrefab != null && TooltipIconAnchor != null)
		{
			string tooltipText = ZLoc.T2("Dialogs", tooltipKey + achievement.id, new object[]
			{
				"level", achievement.levelUnlock
			});
			_tooltip = SVTooltip.AddTooltip(TooltipIconAnchor, TooltipPrefab.gameObject, tooltipText);
		}
	}

	public void ShowPlatformTooltip()
	{
		SVAchievementManager instance = SVAchievementManager.Instance;
		if (instance == null)
		{
			return;
		}
		GameObject tooltipParent = TooltipPlatformAnchor;
		// Collected cells show the Earned layout, so the tooltip anchors to that layout's anchor.
		if (instance.IsCollected(achievement.id))
		{
			tooltipParent = TooltipPlatformAnchorEarned;
		}
		if (achievement != null && TooltipPrefab != null && tooltipParent != null)
		{
			string tooltipText = ZLoc.T2("Dialogs", "Achievements_Platform_GooglePlay", new object[0]);
			_tooltip = SVTooltip.AddTooltip(tooltipParent, TooltipPrefab.gameObject, tooltipText);
		}
	}

	public void HideTooltip()
	{
		// Clears the reference so a second call does nothing.
		if (_tooltip)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
	}
}
