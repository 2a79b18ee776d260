using System;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Writes log messages to the process console: errors and warnings to standard error, the rest
	/// to standard output, as "[Level] name: message", then the exception if there is one.
	/// </summary>
	public class ConsoleAppender : IAppender
	{
		public void WriteMessage(LogLevel level, string name, string message, Exception e = null)
		{
			string line = "[" + level + "] " + name + ": " + message;
			if (e != null)
			{
				line += Environment.NewLine + e;
			}

			if (level >= LogLevel.Warn)
			{
				Console.Error.WriteLine(line);
			}
			else
			{
				Console.Out.WriteLine(line);
			}
		}
	}
}
