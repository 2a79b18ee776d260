/*
 * Sends a social-buy gift when an in-app purchase carries a loot-table reward. It posts a
 * serialized Gift to the co-op notification chat, pushes notifications to other co-op members, and
 * then records tracking. Settings read from PelneVexDatabase decide whether the feature is on, how
 * many grants a gift carries, whether all members or only app friends are notified, and the offer
 * cooldown. The nested Gift class round-trips its loot table and amount through a JSON dictionary
 * under two shared keys, so Serialize and Deserialize must stay in step.
 */
using System;
using System.Collections.Generic;

public static class SocialBuyManager
{
	const string SETTING_SOCIAL_BUY_ACTIVE = "SocialBuyActive";
	const string SETTING_SOCIAL_BUY_GRANT_AMOUNT = "SocialBuyLootGrantAmount";
	const string SETTING_SOCIAL_BUY_ALL_COOP_MEMBERS = "SocialBuySendNotifToAllCoopMembers";
	const string SETTING_SOCIAL_BUY_OFFER_COOLDOWN = "SocialBuyOfferCooldown";
	const int DEFAULT_GRANT_AMOUNT = 1;

	const string STAT_CATEGORY_HUD = "hud_clicks";
	const string STAT_SUBCATEGORY_SOCIAL = "social";
	const string STAT_SUBCATEGORY_ACTION_TAKEN = "chat";
	const string STAT_ACTION_POST = "post";
	const string STAT_POST_SOCIAL_BUY = "socialbuy";

	const string CHAT_ACTION_NOTIF_SOCIAL_BUY = "notifSocialBuy";

	const int PUSH_NOTIF_APP_ID = 0;
	const string PUSH_NOTIF_SIMTYPE = "App";
	const string PUSH_NOTIF_KEY_TEMPLATE = "socialbuy_gift_notif";
	const string PUSH_NOTIF_STAT_CATEGORY = "farm_co-op";
	const string PUSH_NOTIF_STAT_SUBCATEGORY = "socialbuy_gift";

	const string KEY_CHAT_GIFT_LOOT_TABLE = "lootTable";
	const string KEY_CHAT_GIFT_LOOT_AMOUNT = "amount";

	static System.Action<string> OnSendResult;

	public static bool IsSocialBuyActive()
	{
		bool isActive = true;

		// Compares the evaluated setting to true. An expression that cannot be evaluated falls
		// back to false, so the feature then counts as inactive.
		return PelneVexDatabase.GetSetting(SETTING_SOCIAL_BUY_ACTIVE).expressionValue.EvaluateOrDefault(false) == isActive;
	}

	public static void TriggerGift(ProtoInAppPurchase iap, string uniqueId)
	{
		if (iap == null)
			return;
		if (string.IsNullOrEmpty(iap.socialBuyReward))
			return;
		// Stops when the reward id names no loot table, so an unknown reward sends no chat
		// message, push or stat.
		if (PelneVexDatabase.GetDataByTypeAndId<IProtoLootTable>(iap.socialBuyReward) == null)
			return;

		// Falls back to a grant amount of 1 when the setting cannot be evaluated.
		int grantAmount = PelneVexDatabase.GetSetting(SETTING_SOCIAL_BUY_GRANT_AMOUNT).expressionValue.EvaluateOrDefault(DEFAULT_GRANT_AMOUNT);

		SendCoopChatNotif(new Gift(iap.socialBuyReward, grantAmount));
		SendPushNotifs();

		AllianceManager.TrackGiftSent(null);
		StatManager.Instance.TrackCount(STAT_CATEGORY_HUD, STAT_SUBCATEGORY_SOCIAL, STAT_SUBCATEGORY_ACTION_TAKEN, STAT_ACTION_POST, STAT_POST_SOCIAL_BUY, 1);
	}

	static void SendCoopChatNotif(Gift gift)
	{
		if (gift == null)
			return;

		var serializedGift = gift.Serialize();

		var message = new AllianceChatMessage(CHAT_ACTION_NOTIF_SOCIAL_BUY)
		{
			Payload = serializedGift
		};

		// The callback ignores its error string, so a failed chat post does not stop the push
		// notifications that follow.
		AllianceManager.SendCustomMessageToChat(AllianceChatManager.NotifConversation, message, delegate(string error) 
		{
		});
	}

	static void SendPushNotifs()
	{
		const bool notifyAllOnWhitelist = true;

		var alliance = AllianceManager.CurrentAlliance;

		if (alliance == null)
			return;

		var pushNotifMgr = PushNotificationManager.Instance;
		if (pushNotifMgr == null)
			return;

		var socialManager = SocialManager.Instance;
		if (socialManager == null)
			return;

		var whitelist = new HashSet<string>();

		// When true, every member with friend info is notified and the whitelist stays empty.
		// Otherwise only members whose SNZID is among the local user's app friends are notified.
		var notifyAllCoopMembers = PelneVexDatabase.GetSetting(SETTING_SOCIAL_BUY_ALL_COOP_MEMBERS).expressionValue.EvaluateOrDefault(false) == notifyAllOnWhitelist;

		if (!notifyAllCoopMembers && socialManager.AppUserFriends != null)
		{
			foreach (var friend in socialManager.AppUserFriends.Values)
			{
				whitelist.Add(friend.SNZID);
			}
		}

		foreach (var member in alliance.Members)
		{
			// Members without friend info have no SNZID or locale to push to, so they are skipped.
			if (member.FriendInfo == null)
				continue;

			// Check whitelist
			if (!notifyAllCoopMembers && !whitelist.Contains(member.FriendInfo.SNZID))
				continue;

			// Skips the sender so the push reaches only the other members.
			if (member == alliance.LocalPlayer)
				continue;

			var templateVars = new Dictionary<string, object>
			{
				{ "friendName", socialManager.AnonymousPlayerName },
				{ "farmClubName", alliance.Name }
			};

			pushNotifMgr.PushNotification(member.FriendInfo.SNZID, PUSH_NOTIF_APP_ID, member.FriendInfo.LanguageLocale, PUSH_NOTIF_SIMTYPE, PUSH_NOTIF_KEY_TEMPLATE, templateVars, PUSH_NOTIF_STAT_CATEGORY, PUSH_NOTIF_STAT_SUBCATEGORY);
		}
	}

	static int GetCooldown()
	{
		return (int)PelneVexDatabase.GetSetting(SETTING_SOCIAL_BUY_OFFER_COOLDOWN);
	}

	public static bool IsInCooldown()
	{
		// Example: a last offer at 1000 with a cooldown of 600 is in cooldown at 1599 but not at
		// 1600.
		var currTime = SVTime.CurrentUnix();

		// Without a purchase tracker there is no last-offer timestamp, so the offer is treated as
		// out of cooldown.
		if (PlayerPurchaseTracker.Instance == null)
			return false;

		// Take the timestamp when last gift showed in the store, and add the cooldown.
		// If that time has passed, it operates like it has NOT been in cooldown / has been shown.
		return currTime < PlayerPurchaseTracker.Instance.LastSocialBuyOfferTimestamp + GetCooldown();
	}

	public class Gift
	{
		public string lootTable;
		public int amount;

		public Gift() {}

		public Gift(string lootTable, int amount)
		{
			this.lootTable = lootTable;
			this.amount = amount;
		}

		public bool IsValid()
		{
			// A gift is valid only with a non-empty loot table and a positive amount.
			return !string.IsNullOrEmpty(lootTable) && amount > 0;
		}

		public string Serialize()
		{
			return Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Serialize(new Dictionary<string, object>()
			{
				[KEY_CHAT_GIFT_LOOT_TABLE] = lootTable,
				[KEY_CHAT_GIFT_LOOT_AMOUNT] = amount
			});
		}

		public static Gift Deserialize(string payload)
		{
			if (string.IsNullOrEmpty(payload))
				return null;
			var dict = Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(payload) as Dictionary<string, object>;

			// JSON that is not an object, such as an array or malformed text, yields null here.
			if (dict == null)
				return null;

			var gift = new Gift();
			if (dict.ContainsKey(KEY_CHAT_GIFT_LOOT_TABLE))
				gift.lootTable = dict[KEY_CHAT_GIFT_LOOT_TABLE] as string;
			if (dict.ContainsKey(KEY_CHAT_GIFT_LOOT_AMOUNT))
				gift.amount = Convert.ToInt32(dict[KEY_CHAT_GIFT_LOOT_AMOUNT]);
			return gift;
		}
	}
}
