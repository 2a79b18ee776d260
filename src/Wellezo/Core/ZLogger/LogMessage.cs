using System;
using System.Diagnostics;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Log message.
	/// </summary>
	public class LogMessage
	{
		private readonly StackTrace logStackTrace;
		private readonly string logStackTraceAsString;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="LogMessage"/> class.
		/// </summary>
		/// <param name='level'>
		/// Level.
		/// </param>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='exception'>
		/// Exception.
		/// </param>
		/// <param name='logStackTrace'>
		/// Log stack trace.
		/// </param>
		/// <param name='timeOccurred'>
		/// Time occurred.
		/// </param>
		public LogMessage (LogLevel level, string name, string message, Exception exception, StackTrace logStackTrace, DateTime timeOccurred)
		{
			this.Level = level;
			this.Name = name;
			this.Message = message;
			this.Exception = exception;
			this.logStackTrace = logStackTrace;
			this.logStackTraceAsString = null;
			this.TimeOccurred = timeOccurred;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogMessage"/> class.
		/// </summary>
		/// <param name='level'>
		/// Level.
		/// </param>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='exception'>
		/// Exception.
		/// </param>
		/// <param name='logStackTraceAsString'>
		/// Log stack trace as string.
		/// </param>
		/// <param name='timeOccurred'>
		/// Time occurred.
		/// </param>
		public LogMessage (LogLevel level, string name, string message, Exception exception, string logStackTraceAsString, DateTime timeOccurred)
		{
			this.Level = level;
			this.Name = name;
			this.Message = message;
			this.Exception = exception;
			this.logStackTrace = null;
			this.logStackTraceAsString = logStackTraceAsString;
			this.TimeOccurred = timeOccurred;
		}

		/// <summary>
		/// Gets the level.
		/// </summary>
		/// <value>
		/// The level.
		/// </value>
		public LogLevel Level { get; private set; }
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name { get; private set; }
		/// <summary>
		/// Gets the message.
		/// </summary>
		/// <value>
		/// The message.
		/// </value>
		public string Message { get; private set; }
		/// <summary>
		/// Gets the exception.
		/// </summary>
		/// <value>
		/// The exception.
		/// </value>
		public Exception Exception { get; private set; }
		/// <summary>
		/// Gets the log stack trace.
		/// </summary>
		/// <value>
		/// The log stack trace.
		/// </value>
		public StackTrace LogStackTrace 
		{
			get
			{
				return this.logStackTrace;
			}
		}

		/// <summary>
		/// Gets the log stack trace as string.
		/// </summary>
		/// <value>
		/// The log stack trace as string.
		/// </value>
		public string LogStackTraceAsString 
		{
			get
			{
				// Exactly one of the two fields is set by each constructor; the StackTrace is
				// turned into text only when read, and this throws if both are null.
				return this.logStackTraceAsString ?? this.logStackTrace.ToString();
			}
		}
		
		/// <summary>
		/// Gets the time occurred.
		/// </summary>
		/// <value>
		/// The time occurred.
		/// </value>
		public DateTime TimeOccurred { get; private set; }
	}
}
