using System;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// An appender for fan out.
	/// </summary>
	public interface IAppender
	{
		/// <summary>
		/// Writes the message.
		/// </summary>
		void WriteMessage(LogLevel level, string name, string message, Exception e = null);
	}
}
