/*
 * Base for news cards: holds the bound ProtoGameNews and turns its id into localized title, body
 * and button text from the GameNews package, plus its icon path. Subclasses set GameNewsData and
 * override OnButtonClick.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SocialCenterNewsBaseCard : SocialCenterBaseCard
{
	private const string NEWS_LOC_PACKAGE = "GameNews";

	private ProtoGameNews gameNewsData;

	protected ProtoGameNews GameNewsData
	{
		get
		{
			return gameNewsData;
		}
		set
		{
			gameNewsData = value;
		}
	}

	public string TitleText
	{
		get
		{
			if (gameNewsData != null)
			{
				// The key is the id plus a suffix, so id "tip1" reads "tip1_Title". Missing data
				// or a missing key gives the empty string, as in BodyText and ButtonText.
				string key = gameNewsData.id + "_Title";
				if (ZLoc.Exists("GameNews", key))
				{
					return ZLoc.T2("GameNews", key);
				}
			}
			return string.Empty;
		}
	}

	public string BodyText
	{
		get
		{
			if (gameNewsData != null)
			{
				string key = gameNewsData.id + "_Body";
				if (ZLoc.Exists("GameNews", key))
				{
					return ZLoc.T2("GameNews", key);
				}
			}
			return string.Empty;
		}
	}

	public string ButtonText
	{
		get
		{
			if (gameNewsData != null)
			{
				string key = gameNewsData.id + "_Button";
				if (ZLoc.Exists("GameNews", key))
				{
					return ZLoc.T2("GameNews", key);
				}
			}
			return string.Empty;
		}
	}

	public string IconLocation
	{
		get
		{
			if (gameNewsData != null)
			{
				string icon = gameNewsData.icon;
				if (icon != null)
				{
					return icon;
				}
			}
			return string.Empty;
		}
	}

	public virtual void OnButtonClick()
	{
	}
}
