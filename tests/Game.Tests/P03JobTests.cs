using System;
using System.Collections.Generic;
using System.IO;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 56 (save the game and load it back), 58 (switch the language) and 59 (localize text),
/// driven the way the Globals scene drives ZLocManager and the game manager drives SVBlobIO, in a
/// data folder of their own.
/// </summary>
public class P03JobTests : IDisposable
{
	readonly string _dataPath;

	public P03JobTests()
	{
		EngineLoop.Reset();
		_dataPath = Path.Combine(Path.GetTempPath(), "p03-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataPath);
		EngineLoop.DataPath = _dataPath;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.DataPath = null;
		try
		{
			Directory.Delete(_dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	static ZLocManager CreateZLocManager()
	{
		return new GameObject("ZLocManager").AddComponent<ZLocManager>();
	}

	static string SaveBlob(long xp, string farmName)
	{
		BlobSaveList visits = new BlobSaveList();
		visits.Add("friend1");
		visits.Add(3);
		return Json.Serialize(new BlobSaveDictionary
		{
			{ "MetaData", new BlobSaveDictionary { { "Details", new BlobSaveDictionary { { "xp", xp } } } } },
			{ "SocialManager", new BlobSaveDictionary { { "farmName", farmName }, { "visits", visits } } },
		});
	}

	/// <summary>
	/// Job 59: ZLocManager loads the locale's package from Resources, and ZLoc translates through
	/// the localizer it configured, counted nouns included.
	/// </summary>
	[Fact]
	public void TextIsLocalizedFromThePackageZLocManagerLoads()
	{
		ZLocManager manager = CreateZLocManager();
		EngineLoop.Run(1);

		Assert.Equal("en_US", manager.Locale);
		Assert.Equal("Choose Your Farm", ZLoc.T("Dialogs", "CloudSyncResolve_Title"));
		Assert.Equal("+3 coins", ZLoc.T2("App", "doober_positive", "count", 3, "thing", ZLoc.TK("Item", "coin_name", string.Empty, 3)));
		Assert.False(ZLoc.Exists("Dialogs", "NoSuchKey"));
	}

	/// <summary>
	/// Job 58: switching to a listed language reloads the text in it and tells the listeners;
	/// the same or an unlisted locale changes nothing.
	/// </summary>
	[Fact]
	public void SwitchingTheLanguageReloadsTheText()
	{
		ZLocManager manager = CreateZLocManager();
		EngineLoop.Run(1);
		int changes = 0;
		ZLocManager.LocaleChangedHandler handler = manager.AddLocalizeHandler(() => changes++, false);
		try
		{
			Assert.True(manager.SwitchLocale("fr_FR"));
			Assert.Equal("Erreur", ZLoc.T("Dialogs", "Error"));
			Assert.Equal(1, changes);
			Assert.False(manager.SwitchLocale("fr_FR"));
			Assert.False(manager.SwitchLocale("xx_XX"));
			Assert.Equal("fr_FR", manager.Locale);
		}
		finally
		{
			ZLocManager.LocaleChanged -= handler;
		}
	}

	/// <summary>
	/// Job 56: the save goes to the main file and a backup; a new store reads the same blob back.
	/// </summary>
	[Fact]
	public void TheSavedGameLoadsBack()
	{
		string blob = SaveBlob(120, "Sunny Acres");
		SVBlobIO store = new SVBlobIO();
		store.Contents = blob;
		store.WriteContentsToLocalStorageImmediate();

		Assert.True(File.Exists(Path.Combine(_dataPath, "UserBlob")));
		Assert.True(File.Exists(Path.Combine(_dataPath, "UserBlob_A")));

		SVBlobIO loaded = new SVBlobIO();
		loaded.ReadContentsFromLocalStorageImmediate(true);
		Dictionary<string, object> back = (Dictionary<string, object>)Json.Deserialize(loaded.Contents);
		Dictionary<string, object> social = (Dictionary<string, object>)back["SocialManager"];
		Assert.Equal("Sunny Acres", social["farmName"]);
		Assert.Equal(new List<object> { "friend1", 3L }, social["visits"]);
	}

	/// <summary>
	/// The backups take turns (A, then B), and a lost main file comes back from the backup with
	/// more progress.
	/// </summary>
	[Fact]
	public void ALostSaveComesBackFromTheBackupWithMoreProgress()
	{
		SVBlobIO store = new SVBlobIO();
		store.Contents = SaveBlob(10, "First");
		store.WriteContentsToLocalStorageImmediate();
		File.SetLastWriteTime(Path.Combine(_dataPath, "UserBlob_A"), DateTime.Now.AddMinutes(-5));
		store.CompressedContents = null;
		store.Contents = SaveBlob(20, "Second");
		store.WriteContentsToLocalStorageImmediate();
		Assert.True(File.Exists(Path.Combine(_dataPath, "UserBlob_B")));

		File.Delete(Path.Combine(_dataPath, "UserBlob"));
		SVBlobIO loaded = new SVBlobIO();
		loaded.ReadContentsFromLocalStorageImmediate(true);

		Dictionary<string, object> back = (Dictionary<string, object>)Json.Deserialize(loaded.Contents);
		Assert.Equal("Second", ((Dictionary<string, object>)back["SocialManager"])["farmName"]);
	}
}
