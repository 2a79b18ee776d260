using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The platform jobs from the start, as host/ starts the game: notification settings, experiments.
/// </summary>
public class P02JobTests : GameTest
{
	/// <summary>
	/// Job 57: a row of the notification settings dialog switched off disables each of its tiers
	/// for the local notifications; switched again, it enables them.
	/// </summary>
	[Fact]
	public void NotificationSettingsSwitchARowsTiersOffAndOn()
	{
		StartGame();
		GameObject go = new GameObject("NotificationSettingsDialog");
		NotificationSettingsDialog dialog = go.AddComponent<NotificationSettingsDialog>();
		dialog.SettingsGrid = new GameObject("Grid").AddComponent<UIGrid>();
		dialog.NotifNames = new[] { "Crops", "Friends" };
		dialog.NotifEnableTiers = new[] { "3,4", "5" };
		EngineLoop.Run(1);

		Assert.False(dialog.ToggleTier(0));

		Assert.False(LocalNotificationManager.IsTierEnabled(3));
		Assert.False(LocalNotificationManager.IsTierEnabled(4));
		Assert.True(LocalNotificationManager.IsTierEnabled(5));

		Assert.True(dialog.ToggleTier(0));

		Assert.True(LocalNotificationManager.IsTierEnabled(3));
		Assert.True(LocalNotificationManager.IsTierEnabled(4));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 57: a local notification set on the manager is scheduled with the device at the
	/// manager's next update (every ten seconds of play); one set again unchanged stays once.
	/// </summary>
	[Fact]
	public void ALocalNotificationSetIsScheduledAtTheNextUpdate()
	{
		StartGame();
		LocalNotificationManager manager = LocalNotificationManager.Instance;
		long trigger = SVTime.CurrentUnix() + 3600;
		manager.SetLocalNotification(new LocalNotif("crops_ready", 4, "Your crops are ready", trigger));
		manager.SetLocalNotification(new LocalNotif("crops_ready", 4, "Your crops are ready", trigger));

		DateTime deadline = DateTime.UtcNow.AddSeconds(15);
		Predicate<LocalNotif> isCrops = notif => notif.UniqueId == "crops_ready";
		while (!LocalNotificationManager.CurrentlyScheduledNotifs.Exists(isCrops) && DateTime.UtcNow < deadline)
		{
			EngineLoop.Step();
			System.Threading.Thread.Sleep(20);
		}

		LocalNotif scheduled = Assert.Single(LocalNotificationManager.CurrentlyScheduledNotifs.FindAll(isCrops));
		Assert.Equal(trigger, scheduled.TriggerTimeSeconds);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Job 61: at the start the game asks the server for the experiments its data names, and the
	/// variant the server set up is the one the game reads.
	/// </summary>
	[Fact]
	public void TheStartReadsTheExperimentsVariantFromTheServer()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", "exp_p02_test=2");
		try
		{
			StartGame();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_EXPERIMENTS", null);
		}
		Assert.True(ExperimentManager.Instance.ExperimentsLoaded);
		Assert.Equal(2, ExperimentManager.Instance.GetExperimentVariant("exp_p02_test"));
	}
}
