/*
 * Fills a dialog from an SVOopsConfiguration with localized title, body and button text, plus a
 * currency reward amount and icon. On closing it records the grant, sprays doobers for the
 * currency, stores the accepted version flags and deletes the stored blob. Setup must run first;
 * if it received no configuration, closing does nothing.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OopsDialog : MonoBehaviour
{
	public UILabel titleLabel;

	public UILabel bodyLabel;

	public UILabel rewardAmountLabel;

	public UISprite rewardIcon;

	public UILabel buttonLabel;

	private SVOopsConfiguration configuration;

	/// <summary>
	/// Tries the given locale, then en_US, and otherwise returns an empty string. In the text
	/// found, each {nl} token becomes a newline.
	/// </summary>
	private string GetLocalizedString(string locale, Dictionary<string, string> dict)
	{
		string value;
		if (dict.TryGetValue(locale, out value))
		{
			return value.Replace("{nl}", "\n");
		}
		if (dict.TryGetValue("en_US", out value))
		{
			return value.Replace("{nl}", "\n");
		}
		return string.Empty;
	}

	public void Setup(SVOopsConfiguration config)
	{
		configuration = config;
		if (configuration == null)
		{
			return;
		}
		// Falls back to en_US when no ZLocManager instance exists.
		string locale = "en_US";
		ZLocManager instance = ZLocManager.Instance;
		if (instance != null)
		{
			locale = instance.Locale;
		}
		if (titleLabel != null)
		{
			titleLabel.text = GetLocalizedString(locale, config.Title);
		}
		if (bodyLabel != null)
		{
			bodyLabel.text = GetLocalizedString(locale, config.Body);
		}
		if (buttonLabel != null)
		{
			buttonLabel.text = GetLocalizedString(locale, config.Button);
		}
		ItemManager itemManager = ItemManager.Instance;
		if (itemManager == null)
		{
			// A missing ItemManager or an unknown currency stops here and leaves the amount label
			// and icon unset.
			return;
		}
		ProtoInventoryItem item = itemManager.GetItem(config.Currency);
		if (item == null)
		{
			return;
		}
		if (rewardAmountLabel != null)
		{
			rewardAmountLabel.text = ZLoc.T2("Dialogs", "Oops_KeysAmount", new object[4]
			{
				"amount",
				WellezoConvert.ToStringInvariant(config.Amount),
				"itemName",
				item.GetItemNameToken(config.Amount)
			});
		}
		if (rewardIcon != null)
		{
			UIAtlas atlasForSpriteName = SVUIManager.Instance.GetAtlasForSpriteName(item.Icon);
			if (atlasForSpriteName != null)
			{
				rewardIcon.atlas = atlasForSpriteName;
				rewardIcon.spriteName = item.Icon;
				rewardIcon.MakePixelPerfect();
				Vector3 localScale = rewardIcon.transform.localScale;
				// Scale is a percentage of the pixel-perfect size: 150 makes the icon 1.5 times
				// larger, and 100 leaves it unchanged.
				localScale.x *= config.Scale / 100f;
				localScale.y *= config.Scale / 100f;
				rewardIcon.transform.localScale = localScale;
			}
		}
	}

	public void OnDialogClosing()
	{
		if (configuration == null)
		{
			return;
		}
		StatManager.Instance.TrackEconomy(configuration.Amount, configuration.Currency, "inflow", "oops_dialog_grant", configuration.Id, null);
		StatManager.Instance.TrackCount("hud_clicks", "oops_dialog", "click", configuration.Id, configuration.Currency, configuration.Amount);
		// The doober count is a tenth of the amount, with a minimum of one. For example, an amount
		// of 45 gives 4 doobers and an amount of 5 gives 1.
		SVUIManager.Instance.SprayUIDoobersForResource(configuration.Currency, configuration.Amount, Math.Max(1, configuration.Amount / 10), rewardIcon.transform.position, 0f, false, 0, default(Color), true, false, 0f);
		// Stores the accepted version and resets the sub-version to 0.
		InventoryHelper.SetFlag("lastAcceptedOopsVersion", configuration.Version);
		InventoryHelper.SetFlag("lastAcceptedOopsVersionSub", 0);
		SVOopsManager.DeleteOopsBlob();
	}
}
