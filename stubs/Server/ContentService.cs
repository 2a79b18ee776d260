// Stands in for the game's server: the content server ({SVAssetManager.ContentServerUrl}) that
// serves the downloadable content newer than the game's own: the files a run puts in the content
// folder (the GAME_SERVER_CONTENT setting; none when unset).
using System;
using System.Collections.Generic;
using System.IO;

namespace Server
{
	/// <summary>
	/// GET content/manifest answers {"files": {path: version}}: each file of the content folder by its
	/// path under it ("ProtoDB/ProtoDB.bytes"), its version the time it was last written (ticks).
	/// GET content/{path} answers that file's bytes.
	/// </summary>
	public class ContentService
	{
		readonly string m_folder = Environment.GetEnvironmentVariable("GAME_SERVER_CONTENT");

		public void Answer(ServerExchange exchange)
		{
			string path = string.Join("/", exchange.Path.GetRange(1, exchange.Path.Count - 1));
			bool hasFolder = !string.IsNullOrEmpty(m_folder) && Directory.Exists(m_folder);
			string file = hasFolder ? Path.GetFullPath(Path.Combine(m_folder, path)) : null;
			if (exchange.Method == "GET" && path == "manifest")
			{
				Dictionary<string, object> files = new Dictionary<string, object>();
				foreach (string kept in hasFolder ? Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories) : new string[0])
				{
					files[Path.GetRelativePath(m_folder, kept).Replace('\\', '/')] = File.GetLastWriteTimeUtc(kept).Ticks;
				}
				exchange.ReplyJson(200, new Dictionary<string, object> { { "files", files } });
			}
			else if (exchange.Method == "GET" && file != null && file.StartsWith(Path.GetFullPath(m_folder), StringComparison.Ordinal) && File.Exists(file))
			{
				exchange.Reply(200, "application/octet-stream", File.ReadAllBytes(file), null);
			}
			else
			{
				exchange.ReplyError(404, "no such content: " + path);
			}
		}
	}
}
