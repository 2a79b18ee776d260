using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The platform services from the start, as host/ starts the game: notifications and their settings,
/// experiments and runtime settings.
/// </summary>
public class NotificationAndExperimentTests : GameTest
{
	static bool IsScheduled(string uniqueId, long trigger)
	{
		return LocalNotificationManager.CurrentlyScheduledNotifs.FindAll(notif => notif.UniqueId == uniqueId).Count == 1
			&& LocalNotificationManager.CurrentlyScheduledNotifs.Exists(notif => notif.UniqueId == uniqueId && notif.TriggerTimeSeconds == trigger);
	}

	/// <summary>
	/// The settings dialog opens the notification settings; the player switches the
	/// "ready to collect" card off, which disables its tiers, so the game's tier-4 notification is
	/// not scheduled when the game goes to the background; switched on again, it is.
	/// </summary>
	[Fact]
	public void TheNotificationSettingsSwitchATiersNotificationsOffAndOn()
	{
		StartGame();
		Tap(Shown("SettingsButton"));
		Tap(Shown("NotificationSettingsButton"));
		Assert.True(Shown("NotificationSettingsDialog(Clone)") != null, "the notification settings did not open");
		NotificationSettingsDialogCard timers = null;
		foreach (NotificationSettingsDialogCard card in UnityEngine.Object.FindObjectsOfType<NotificationSettingsDialogCard>())
		{
			if (card.label.text == "Ready to Collect")
			{
				timers = card;
			}
		}
		Assert.True(timers != null, "no card for the timers");
		long trigger = SVTime.CurrentUnix() + 3600;
		LocalNotificationManager.Instance.SetLocalNotification(new LocalNotif("crops_ready", 4, "Your crops are ready", trigger));

		Tap(timers.transform.Find("Toggle").gameObject);
		EngineLoop.Pause(true);
		Assert.False(LocalNotificationManager.IsTierEnabled(4));
		Assert.False(LocalNotificationManager.IsTierEnabled(5));
		Assert.False(IsScheduled("crops_ready", trigger));

		Tap(timers.transform.Find("Toggle").gameObject);
		EngineLoop.Pause(true);
		Assert.True(LocalNotificationManager.IsTierEnabled(4));
		Assert.True(IsScheduled("crops_ready", trigger));
	}

	/// <summary>
	/// The scheduling rules: notifications of several tiers are scheduled together (tier 4 and tier
	/// 5), and a notification set again with another time replaces the one set before.
	/// </summary>
	[Fact]
	public void NotificationsOfSeveralTiersAreScheduledAndAChangedOneReplacesItsOldTime()
	{
		StartGame();
		LocalNotificationManager manager = LocalNotificationManager.Instance;
		long now = SVTime.CurrentUnix();
		manager.SetLocalNotification(new LocalNotif("crops_ready", 4, "Your crops are ready", now + 3600));
		manager.SetLocalNotification(new LocalNotif("boat_back", 5, "Your boat is back", now + 5400));
		manager.SetLocalNotification(new LocalNotif("crops_ready", 4, "Your crops are ready", now + 4000));
		EngineLoop.Pause(true);

		Assert.True(IsScheduled("crops_ready", now + 4000));
		Assert.True(IsScheduled("boat_back", now + 5400));
	}

	/// <summary>
	/// An item that self-destructs two hours after it is gained gets its reminder
	/// scheduled for the hour before it goes.
	/// </summary>
	[Fact]
	public void AGainedSelfDestructingItemSchedulesItsReminderAnHourBeforeItGoes()
	{
		StartGame(() => PelneVexDatabase.instance.datas["melting_snowman"] = new ProtoInventoryItem { id = "melting_snowman", selfDestructSeconds = 7200 });
		long before = SVTime.CurrentUnix();
		InventoryHelper.Currency.Add("melting_snowman", 1, "test");
		long after = SVTime.CurrentUnix();
		EngineLoop.Pause(true);

		LocalNotif reminder = Assert.Single(LocalNotificationManager.CurrentlyScheduledNotifs.FindAll(notif => notif.UniqueId == "SelfDestruct_Notif_melting_snowman"));
		Assert.InRange(reminder.TriggerTimeSeconds, before + 3600, after + 3600);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Push: joining an alliance asks the player (the soft prompt) to take push
	/// notifications; declined, it closes and is not asked again for the same reason.
	/// </summary>
	[Fact]
	public void JoiningAnAllianceAsksForPushNotificationsOnce()
	{
		StartGame();
		CreateAlliance("Sunny Acres");
		EngineLoop.Run(2);
		GameObject prompt = Shown("PushNotifSoftPrompt(Clone)");
		Assert.True(prompt != null, "the soft prompt was not shown");
		Assert.Equal("Want to know when your alliance needs you?", prompt.transform.Find("Message").GetComponent<UILabel>().text);

		Tap(prompt.transform.Find("DeclineButton").gameObject);
		Assert.True(EngineLoop.RunUntil(() => Shown("PushNotifSoftPrompt(Clone)") == null, kMaxFrames), "the prompt stayed");
		Assert.False(PushNotificationManager.Instance.SoftPromptIsOpen);
		PushNotificationManager.Instance.ShowPushNotifSoftPrompt(PushNotificationManager.PushNotifSoftPromptReason.BeachClub);
		EngineLoop.Run(2);
		Assert.Null(Shown("PushNotifSoftPrompt(Clone)"));
	}

	/// <summary>
	/// At the start the game asks the server for the experiments its data names (both
	/// kinds) and for its runtime settings; the variants and settings set up on the server are
	/// those the game reads, and the notification settings the EOS experiment's variant 2 turns off
	/// are not offered in the settings dialog. A saved game whose likely-to-lapse flow ended long ago
	/// sends the flow's experiment result, and the new flow its view, to the server's track service.
	/// </summary>
	[Fact]
	public void TheStartReadsTheExperimentsAndRuntimeSettingsFromTheServer()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", "exp_server_test=2;tt_ln_customization=2");
		Environment.SetEnvironmentVariable("GAME_SERVER_RUNTIME", "PlayerSupportURL=http://support.test/?id=");
		WriteSavedGame(new Dictionary<string, object> { { "RUXManager", new Dictionary<string, object> { { "ltl", SVTime.CurrentUnix() - 30 * 86400 } } } });
		try
		{
			StartGame(() =>
			{
				PelneVexDatabase.instance.datas["exp_server_test"] = new ProtoExperiment { id = "exp_server_test", fetchFromServer = true };
				PelneVexDatabase.instance.datas["RUXLikelyToLapseExpression"] = new ProtoSetting { id = "RUXLikelyToLapseExpression", expressionValue = new ProtoExpression { rpnStream = new[] { "1" } } };
			});
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", null);
			Environment.SetEnvironmentVariable("GAME_SERVER_RUNTIME", null);
		}
		Assert.True(ExperimentManager.Instance.ExperimentsLoaded);
		Assert.Equal(2, ExperimentManager.Instance.GetExperimentVariant("exp_server_test"));
		Assert.Equal("Variant2", EosManager.Instance.GetExperimentVariant("tt_ln_customization"));
		Assert.Equal("http://support.test/?id=", SVZRuntime.GetOrDefault("PlayerSupportURL", string.Empty));
		foreach (string eosEvent in new[] { "result", "view" })
		{
			Assert.True(AnalyticsTests.RunUntilTracked(call => AnalyticsTests.Field(call, "counter") == "eos_experiment" && AnalyticsTests.Field(call, "kingdom") == "tt_rux_ltl"
				&& AnalyticsTests.Field(call, "class") == eosEvent, 20), "the experiment's " + eosEvent + " never reached the server");
		}

		Tap(Shown("SettingsButton"));
		Assert.True(Shown("SupportButton") != null, "the settings dialog did not open");
		Assert.Null(Shown("NotificationSettingsButton"));
	}
}
