/*
 * Builds the proto data table at load. Downloaded database files are read from disk when any
 * exist; otherwise the bundled ProtoDB asset and then numbered event assets are loaded. Each
 * file's entries merge into one dictionary keyed by id, with later files replacing earlier ones.
 * The loaded string of each setting is then saved as its original before experiment overrides are
 * initialized, and static helpers read currency and plot names from settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using ProtoBuf;

public class GameProtoDatabase : PelneVexDatabase {
	public GameProtoDatabase() { }

	protected override void Load() {
		_protoDB = new ProtoDatabase();
		// _datas and _protoDB.datas are the same dictionary, so entries merged by LoadBytes appear
		// in both; the search caches are reset alongside.
		_datas = _protoDB.datas = new Dictionary<string, ProtoData>();
		_cachedSearches = new Dictionary<Type, System.Collections.IDictionary>();
		_cachedSOSearches = new Dictionary<Type, System.Collections.IDictionary>();

		int fileCount = SVAssetManager.DownloadedProtoDBPaths.Count;
		if (fileCount > 0) {
			//Load all the downloaded files
			foreach (string dbPath in SVAssetManager.DownloadedProtoDBPaths) {
				LoadBytes(dbPath, File.ReadAllBytes(dbPath));
			}
		} else {
			//If for any reason we didn't download anything from Assetmanager load them locally
			LoadAsset("ProtoDB/ProtoDB");
			// load ProtoDB/ProtoDB.bytes first. Then load ProtoDB/Event001.bytes - ProtoDB/Event998.bytes
			for (int i = 1; i < 999; i++) {
				// The loop stops at the first missing, empty or undeserializable event asset, so
				// Event005 is never tried if Event004 fails.
				if (!LoadAsset(string.Format("ProtoDB/Event{0:D3}", i))) {
					break;
				}
			}
		}
		
		//Cache initial values
		CacheInitialSettings();
		
		GameExperimentOverrideManager.Initialize();
	}

	private static void CacheInitialSettings() {
		SODictionary<ProtoSetting> overrides = PelneVexDatabase.GetSODictionaryByType<ProtoSetting>(true);
		foreach (KeyValuePair<string, System.Object> kvp in overrides) {
			if (kvp.Value != null && kvp.Value is ProtoSetting) {
				var setting = kvp.Value as ProtoSetting;
				// Copied on each load; BoostModAsymDrop reverts to this value when an override
				// string names no inventory item.
				setting.originalStringValue = setting.stringValue;
			}
		}
	}

	private bool LoadAsset(string assetName) {
		TextAsset binAsset = SVAssetManager.Load<TextAsset>(assetName);
		if (binAsset == null) {
			return false;
		}

		return LoadBytes(assetName, binAsset.bytes);
	}

	private bool LoadBytes(string filename, byte[] fileBytes) {
		// Empty input counts as a failed load, which also ends the event-asset loop in Load.
		if (fileBytes.Length == 0) {
			return false;
		}

		MemoryStream ms = new MemoryStream(fileBytes);
		PelneVexSerializer2 protoSerializer = new PelneVexSerializer2();

		ProtoDatabase db = protoSerializer.Deserialize(ms, null, typeof(ProtoDatabase)) as ProtoDatabase;
		if (db == null || db.datas == null) {
			return false;
		}
		foreach (KeyValuePair<string, ProtoData> entry in db.datas) {
			// Indexer assignment lets a later file overwrite an entry with the same key instead of
			// throwing.
			_datas[entry.Key] = entry.Value;
		}

		return true;
	}

	public static string GetSpecialCostCurrencyName() {
		return (string)GetSetting("SpecialCostCurrency");
	}

	public static string GetConsumablesCurrencyName() {
		return (string)GetSetting("ConsumablesCurrency");
	}

	public static string[] GetSpecialCostCurrencyNames() {
		string specialCurrencyNameString = (string)GetSetting("SpecialCostCurrencyNames");
		if (specialCurrencyNameString == null) {
			return null;
		}
		return specialCurrencyNameString.Split(';');
	}

	public static bool IsSpecialCurrency(string currency) {
		string[] specialCurrencyNames = GetSpecialCostCurrencyNames();
		if (specialCurrencyNames == null) {
			return false;
		}
		for (int i = 0; i < specialCurrencyNames.Length; i++) {
			if (currency == specialCurrencyNames[i]) {
				return true;
			}
		}
		return false;
	}

	public static bool IsCurrency(string currency) {
		// Hard and soft names match ignoring case, while special names use the exact comparison in
		// IsSpecialCurrency; null input returns false.
		return currency != null
			&& (currency.Equals(GetHardCostCurrencyName(), StringComparison.InvariantCultureIgnoreCase) 
			||	currency.Equals(GetSoftCostCurrencyName(), StringComparison.InvariantCultureIgnoreCase) 
			|| 	IsSpecialCurrency(currency));
	}

	public static string GetSpecialCurrencyDeckOfCardsKey() {
		return (string)GetSetting("SpecialCurrencyDeckOfCardsKey");
	}

	public static string GetSoftCostCurrencyName() {
		return (string)GetSetting("SoftCostCurrency");
	}

	public static string GetHardCostCurrencyName() {
		return (string)GetSetting("HardCostCurrency");
	}

	public static string GetFarmPlotName() {
		return (string)GetSetting("FarmPlot");
	}
}
