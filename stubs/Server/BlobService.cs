// Stands in for the game's server: the players' saved-game blobs ({DapiUrl}/blob/{playerId}/{blobType}).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
	/// <summary>
	/// One blob per player and blob type, with a version (CAS) raised on each store. GET answers
	/// the blob with its version in X-CAS, or 404. PUT stores the body when If-Match names the
	/// current version (none when the player has no blob yet) and answers 200 with the new X-CAS;
	/// when the version moved on it answers 409 and keeps what it has.
	/// </summary>
	public class BlobService
	{
		class StoredBlob
		{
			public byte[] Bytes;
			public long Version;
		}

		readonly Dictionary<string, StoredBlob> m_blobs = new Dictionary<string, StoredBlob>();
		long m_lastVersion;

		public void Answer(ServerExchange exchange)
		{
			string playerId = exchange.Part(2);
			string blobType = exchange.Part(3);
			if (string.IsNullOrEmpty(playerId) || blobType == null)
			{
				exchange.ReplyError(400, "blob/{playerId}/{blobType}");
				return;
			}
			string key = playerId + "/" + blobType;
			StoredBlob stored;
			m_blobs.TryGetValue(key, out stored);
			if (exchange.Method == "GET")
			{
				if (stored == null)
				{
					exchange.ReplyError(404, "no blob");
					return;
				}
				exchange.Reply(200, "application/octet-stream", stored.Bytes, CasHeader(stored));
			}
			else if (exchange.Method == "PUT")
			{
				string ifMatch = exchange.Header("If-Match");
				string current = stored != null ? stored.Version.ToString(CultureInfo.InvariantCulture) : null;
				if (!string.IsNullOrEmpty(ifMatch) ? ifMatch != current : current != null)
				{
					exchange.ReplyError(409, "version moved on");
					return;
				}
				stored = new StoredBlob { Bytes = exchange.Body, Version = ++m_lastVersion };
				m_blobs[key] = stored;
				exchange.Reply(200, "application/json", new byte[0], CasHeader(stored));
			}
			else
			{
				exchange.ReplyError(405, exchange.Method);
			}
		}

		static Dictionary<string, string> CasHeader(StoredBlob stored)
		{
			return new Dictionary<string, string> { { "X-CAS", stored.Version.ToString(CultureInfo.InvariantCulture) } };
		}
	}
}
