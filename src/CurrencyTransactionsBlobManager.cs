/*
 * Logs currency transactions as semicolon-separated key:value strings in a static list. The list
 * is saved as a JSON array to a local blob file, and entries are uploaded to a remote append blob
 * after each successful cloud sync. Awake creates the file accessor; Start reloads saved entries,
 * subscribes to the sync event, and starts a coroutine that writes to disk at most once per second
 * when asked. Because AddCurrencyTransaction and the write are static, all instances share one
 * list and one file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Legacy.Wellezo.Dravalin;

public class CurrencyTransactionsBlobManager : MonoBehaviour
{
	public void Awake()
	{
		// Created in Awake so it exists before Start reads it and before any static write uses it.
		currencyTransactionsBlobIO = new SVBlobIO(blobFileName, false);
	}

	public void Start()
	{
		gameManager = SVGameManager.Instance;

		if (gameManager != null)
		{
			gameManager.CloudSyncUploadedSuccessfully += UploadBlob;
		}

		// The list is cleared before loading, so entries already in memory are replaced by the
		// saved ones.
		currencyTransactionsBlobList.Clear();
		currencyTransactionsBlobIO.ReadContentsFromLocalStorageImmediate(true);

		if (currencyTransactionsBlobIO.Contents != null)
		{
			// The stored text must be a JSON array of strings; any other shape makes the cast
			// throw.
			var unpacked = (List<object>)ZMiniJSON.Json.Deserialize(currencyTransactionsBlobIO.Contents);

			if (unpacked != null)
			{
				foreach (var item in unpacked)
				{
					currencyTransactionsBlobList.Add((string)item);
				}
			}
		}

		StartCoroutine(PeriodicSaveBlob());
	}

	void OnDestroy()
	{
		if (gameManager != null)
		{
			gameManager.CloudSyncUploadedSuccessfully -= UploadBlob;
		}
	}

	private IEnumerator PeriodicSaveBlob()
	{
		while (true)
		{
			// Several additions within one second lead to a single disk write.
			if (requestSaveBlob)
			{
				WriteBlobToDisk();
				requestSaveBlob = false;
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	public static void AddCurrencyTransaction(string reason, string currency, int amount, string itemDescription = null)
	{
		Dictionary<string, string> currencyTransactionDictionary = new Dictionary<string, string>();
		currencyTransactionDictionary.Add("reason", reason);
		currencyTransactionDictionary.Add("currency", currency);
		currencyTransactionDictionary.Add("amount", WellezoConvert.ToStringInvariant(amount));
		currencyTransactionDictionary.Add("created_time", WellezoConvert.ToStringInvariant(SVTime.CurrentUnix())); // in seconds

		currencyTransactionDictionary.Add("id", SVSystemInfo.deviceUniqueIdentifier);

		currencyTransactionDictionary.Add("itemDescription", itemDescription);

		// total is added only when the currency inventory is available.
		if (InventoryHelper.Currency != null)
			currencyTransactionDictionary.Add("total", InventoryHelper.Currency.GetCount(currency).ToString());
		
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> kv in currencyTransactionDictionary)
		{
			// For example, reason "shop", currency "coins" and amount 5 begin the entry as
			// "reason:shop;currency:coins;amount:5;". A null itemDescription gives
			// "itemDescription:;".
			sb.Append(kv.Key + ":" + kv.Value + ";"); //; is the separator character
		}
		
		currencyTransactionsBlobList.Add(sb.ToString());

		requestSaveBlob = true;
	}

	private static void WriteBlobToDisk()
	{
		string serializedResult = ZMiniJSON.Json.Serialize(currencyTransactionsBlobList);
		currencyTransactionsBlobIO.Contents = serializedResult;
		currencyTransactionsBlobIO.CompressedContents = null;
		currencyTransactionsBlobIO.WriteContentsToLocalStorageImmediate();
	}

	public void UploadBlob()
	{
		// Only one upload runs at a time; a sync during an upload is skipped.
		if (uploading)
		{
			return;
		}

		int uploadCount = currencyTransactionsBlobList.Count;
		if (uploadCount <= 0)
		{
			return;
		}

		uploading = true;

		// Clearing both length and capacity lets the shared builder release its earlier buffer.
		_stringBuilder.Length = 0;
		_stringBuilder.Capacity = 0;
		foreach (var blobEntry in currencyTransactionsBlobList)
		{
			// Each entry is written as a JSON string followed by a comma, giving text such as
			// "a","b", with a trailing comma.
			_stringBuilder.Append(ZMiniJSON.Json.Serialize(blobEntry) + ",");
		}
		var blob = _stringBuilder.ToString();

		MobileStorageOpSuccessHandler successHandler = delegate(List<string> targetZids, Dictionary<string, object> blobData)
		{
			// Only the uploaded count is removed from the front, so entries added during the
			// upload stay queued.
			currencyTransactionsBlobList.RemoveRange(0, uploadCount);
			WriteBlobToDisk();
			uploading = false;
		};

		MobileStorageManager.Instance.SaveAppendBlob(blobName, blob, WellezoConvert.ToStringInvariant(SVGameManager.PlayerID), successHandler, SaveRequestsErrorCallback);
	}

	private void SaveRequestsErrorCallback(string statusCode, string statusDetail)
	{
		// On failure the entries remain and are sent again after the next successful sync.
		uploading = false;
	}

	private const string kLogGroup = "CurrencyTransactionsBlobManager";

	private bool uploading = false;

	private static readonly string blobFileName = "currency_transaction";
	private static List<string> currencyTransactionsBlobList = new List<string>(0);
	private static SVBlobIO currencyTransactionsBlobIO;
	private SVGameManager gameManager;
	private static bool requestSaveBlob = false;

	private static StringBuilder _stringBuilder = new StringBuilder();
	private static readonly string blobName = "currency_log";
}
