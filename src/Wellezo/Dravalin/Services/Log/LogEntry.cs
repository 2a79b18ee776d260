using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
	/// <summary>
	/// One log entry: its level and its fields.
	/// </summary>
	public class LogEntry
	{
		public LogEntry(string level, Dictionary<string, string> entry)
		{
			this.Level = level;
			this.Entry = entry;
		}

		public string Level { get; private set; }

		public Dictionary<string, string> Entry { get; private set; }
	}
}
