using System.IO;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The save on the device, the settings (language, account) and the localized text, in
/// the started game: the HUD's settings button opens the settings dialog, and the player's taps
/// there switch the sound, the language and start a social network's sign-in.
/// </summary>
public class SaveAndSettingsTests : GameTest
{
	static GameObject OpenSettings()
	{
		Tap(Shown("SettingsButton"));
		GameObject dialog = Shown("GameSettingsDialog(Clone)");
		Assert.True(dialog != null, "the settings dialog did not open");
		return dialog;
	}

	/// <summary>
	/// The started game's text comes from the locale's package, counted nouns included.
	/// </summary>
	[Fact]
	public void TextIsLocalizedFromThePackageTheGameLoads()
	{
		StartGame();

		Assert.Equal("en_US", ZLocManager.Instance.Locale);
		Assert.Equal("Choose Your Farm", ZLoc.T("Dialogs", "CloudSyncResolve_Title"));
		Assert.Equal("+3 coins", ZLoc.T2("App", "doober_positive", "count", 3, "thing", ZLoc.TK("Item", "coin_name", string.Empty, 3)));
		Assert.False(ZLoc.Exists("Dialogs", "NoSuchKey"));
	}

	/// <summary>
	/// In the settings dialog the player switches the sound effects off, then picks French
	/// in the language picker: the game's text is French from then on, the dialog's own labels too,
	/// none of them a raw key or an unfilled placeholder.
	/// </summary>
	[Fact]
	public void TheSettingsDialogSwitchesTheSoundAndTheLanguage()
	{
		StartGame();
		GameObject dialog = OpenSettings();
		Assert.Equal("Settings", dialog.transform.Find("Title").GetComponent<UILabel>().text);

		Tap(Shown("SoundToggle"));
		Assert.True(SVSoundManager.Instance.GetGroupMute(ProtoSoundGroup.fx));
		Assert.False(SVSoundManager.Instance.GetGroupMute(ProtoSoundGroup.music));

		Tap(Shown("LanguageButton"));
		Assert.True(Shown("LanguagePicker(Clone)") != null, "the language picker did not open");
		LanguagePickerCell french = null;
		foreach (LanguagePickerCell cell in Object.FindObjectsOfType<LanguagePickerCell>())
		{
			if (cell.languageCode == "fr_FR")
			{
				french = cell;
			}
		}
		Assert.True(french != null, "the picker lists no French");
		Tap(french.gameObject);

		Assert.Equal("fr_FR", ZLocManager.Instance.Locale);
		Assert.Equal("Erreur", ZLoc.T("Dialogs", "Error"));
		Assert.Equal("Paramètres", dialog.transform.Find("Title").GetComponent<UILabel>().text);
		Assert.Null(Shown("LanguagePicker(Clone)"));
		foreach (UILabel label in dialog.GetComponentsInChildren<UILabel>(true))
		{
			Assert.DoesNotMatch(@"^\[\w+\]$|\{\w+\}", label.text ?? string.Empty);
		}

		// The quest log and the castle keep its achievements button opens read French too.
		Tap(dialog.transform.Find("CloseButton").gameObject);
		Tap(Shown("ButtonQuests"));
		Assert.True(EngineLoop.RunUntil(() => Shown("QuestLog(Clone)") != null, 60), "no quest log");
		Transform achievements = Shown("QuestLog(Clone)").transform.Find("ButtonAchievements");
		Assert.Equal("Succès", achievements.Find("Label").GetComponent<UILabel>().text);
		Tap(achievements.gameObject);
		Assert.True(EngineLoop.RunUntil(() => Shown("CastleKeepDialog(Clone)") != null, 60), "the achievements did not open");
		Assert.Equal("Obtenus", Shown("CastleKeepDialog(Clone)").transform.Find("Contents/Achievements/Toggles/Earned/Label").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// The account: the settings dialog's account page offers the social networks; the
	/// Facebook button signs the player in (waiting in the connecting dialog) and hides, also after a
	/// restart, which keeps the session; the Google Play button signs in and then offers to disconnect.
	/// (The restart keeps one network: the kept networks sign in again at once, and a second one's
	/// connect is refused while the first's runs.)
	/// </summary>
	[Fact]
	public void TheAccountPageSignsInToFacebookAndGooglePlay()
	{
		StartGame();
		OpenSettings();
		Tap(Shown("AccountButton"));
		Assert.True(Shown("AccountPage") != null, "the account page did not show");

		Tap(Shown("FacebookButton"));
		Assert.True(Shown("NetworkConnectingDialog(Clone)") != null, "the connect did not wait in its dialog");
		Assert.True(RunUntilAnswered(() => SocialManager.IsFacebookAuthenticated), "the Facebook connect did not sign in");
		Assert.True(RunUntilAnswered(() => Shown("NetworkConnectingDialog(Clone)") == null), "the connect never ended");
		Assert.True(RunUntilAnswered(() => Shown("FacebookButton") == null), "the page still offers the Facebook connect");

		// The game goes to the background (its save synced), then ends.
		bool uploaded = false;
		SVGameManager.Instance.CloudSyncUploadedSuccessfully += () => uploaded = true;
		EngineLoop.Pause(true);
		Assert.True(RunUntilAnswered(() => uploaded), "the save was not uploaded");
		Restart();
		Assert.True(RunUntilAnswered(() => SocialManager.IsFacebookAuthenticated), "the restart lost the Facebook session");
		OpenSettings();
		Tap(Shown("AccountButton"));
		EngineLoop.Run(1);
		Assert.Null(Shown("FacebookButton"));

		Tap(Shown("GooglePlayButton"));
		Assert.True(RunUntilAnswered(() => SocialManager.IsGoogleGamesAuthenticated), "the Google Play connect did not sign in");
		EngineLoop.Run(1);
		Assert.Equal("Disconnect", Shown("GooglePlayButton").transform.Find("State").GetComponent<UILabel>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// A declined sign-in: the player cancels Facebook's login; the connect ends in the
	/// error dialog, in English, and the game goes on unconnected.
	/// </summary>
	[Fact]
	public void ADeclinedFacebookSignInEndsInTheErrorDialog()
	{
		StartGame();
		OpenSettings();
		Tap(Shown("AccountButton"));
		Facebook.Unity.FB.PlayerDeclines = true;
		Tap(Shown("FacebookButton"));

		Assert.True(RunUntilAnswered(() => Shown("NetworkConnectingDialog(Clone)") == null), "the connect never ended");
		SVGenericMultifunctionDialog error = null;
		Assert.True(EngineLoop.RunUntil(() => (error = Object.FindObjectOfType<SVGenericMultifunctionDialog>()) != null, 90), "no error dialog");
		Assert.DoesNotContain("[", string.Join(" ", System.Array.ConvertAll(error.GetComponentsInChildren<UILabel>(), l => l.text)));
		Assert.False(SocialManager.IsFacebookAuthenticated);
	}

	/// <summary>
	/// The device's save: each save also goes to a backup (A and B in turn); when the main
	/// file is lost, the next start loads the backup with the most progress.
	/// </summary>
	[Fact]
	public void ALostSaveComesBackFromTheBackup()
	{
		StartGame();
		InventoryHelper.Currency.Add(SVInventory.SoftCurrency, 40, "test");
		EngineLoop.Pause(true);
		File.SetLastWriteTime(Path.Combine(EngineLoop.DataPath, "UserBlob_A"), System.DateTime.Now.AddMinutes(-5));
		InventoryHelper.Currency.Add(SVInventory.SoftCurrency, 2, "test");
		int coins = InventoryHelper.Currency.GetCount(SVInventory.SoftCurrency);
		EngineLoop.Pause(true);
		Assert.True(File.Exists(Path.Combine(EngineLoop.DataPath, "UserBlob_B")));

		File.Delete(Path.Combine(EngineLoop.DataPath, "UserBlob"));
		Restart();

		Assert.Equal(coins, InventoryHelper.Currency.GetCount(SVInventory.SoftCurrency));
	}

	/// <summary>
	/// The push soft prompt (opened as the player joins an alliance) shows its headline whole, and
	/// when another dialog's close closes all dialogs (as the wholesaler's completion does) it no
	/// longer holds back the dialogs that open after it.
	/// </summary>
	[Fact]
	public void ASoftPromptClosedWithAllDialogsHoldsBackNoLaterDialog()
	{
		StartGame();
		CreateAlliance("Sunny Acres");
		EngineLoop.Run(2);
		GameObject prompt = Shown("PushNotifSoftPrompt(Clone)");
		Assert.True(prompt != null, "the soft prompt was not shown");
		Assert.DoesNotContain("{", prompt.transform.Find("Headline").GetComponent<UILabel>().text);

		SVUIManager.Instance.CloseAllDialogs();
		Assert.True(EngineLoop.RunUntil(() => Shown("PushNotifSoftPrompt(Clone)") == null, kMaxFrames), "the prompt stayed");
		Assert.False(DialogManager.Instance.AnyQueuedDialogs());
	}

	/// <summary>
	/// The server's time (by which the social boosts' and gifts' end times and cooldowns go) is the
	/// server's clock, not the device's: with the server's clock an hour ahead, it is an hour ahead.
	/// </summary>
	[Fact]
	public void TheServerTimeIsTheServersClock()
	{
		System.Environment.SetEnvironmentVariable("GAME_SERVER_CLOCK_OFFSET", "3600");
		try
		{
			StartGame();
			Assert.True(RunUntilAnswered(() => System.Math.Abs(NetStatus.GetServerAuthoritativeTime("socialBoosts") - SVTime.CurrentUnix() - 3600) <= 2), "the server's clock was not taken");
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("GAME_SERVER_CLOCK_OFFSET", null);
		}
	}
}
