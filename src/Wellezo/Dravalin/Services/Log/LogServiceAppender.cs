/*
 * Turns log messages into string dictionaries and forwards them to an ILogService, acting as an
 * IAppender. WriteMessage first drops messages from unsampled players and logging-related
 * messages. It then builds one LogMessage per exception, or a single one with a captured stack
 * trace when there is no exception, and passes each to Send. Send fills the standard fields, adds
 * exception details, lets every registered modifier alter the dictionary and posts it without
 * waiting on the result.
 */
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Common;

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Wellezo.Dravalin.Services.Log
{
	/// <summary>
	/// Log service appender.
	/// </summary>
	public class LogServiceAppender : IAppender
	{
		/// <summary>
		/// Registered modifiers run in registration order on every outgoing entry, after the
		/// built-in fields are set, so they can add or overwrite any key.
		/// </summary>
		public interface IEntryModifier
		{
			void Modify(Dictionary<string, string> entry);
		}

		private readonly ILogService logService;
		private readonly LogSampler logSampler;


		private readonly List<IEntryModifier> modifiers = new List<IEntryModifier>();

		/// <summary>
		/// Gives the wire name used both as the logLevel field and as the level passed to
		/// ILogService.Log. A level missing from this map makes Send throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<LogLevel, string> logLevelToString = new Dictionary<LogLevel, string>()
		{
			{ LogLevel.Trace, "trace" },
			{ LogLevel.Debug, "debug" },
			{ LogLevel.Info,  "info" },
			{ LogLevel.Warn,  "warn" },
			{ LogLevel.Error, "error" },
		};

		public LogServiceAppender(LogSampler logSampler, ILogService logService, IEnumerable<IEntryModifier> entryModifiers = null)
		{
			this.logSampler = logSampler;
			this.logService = logService;

			if (entryModifiers != null)
			{
				foreach (IEntryModifier modifier in entryModifiers)
				{
					this.AddEntryModifier(modifier);
				}
			}
		}

		public void WriteMessage(LogLevel level, string name, string message, Exception e = null)
		{
			// Sampling is decided per Config.PlayerId, and an unsampled player sends nothing at
			// all.
			if (logSampler != null && logSampler.IsSampled(Config.PlayerId) == false)
			{
				return;
			}

			// filter out any logging related messages, otherwise we end up with an infinite log loop
			if (message.Contains("log/v1") || message.Contains("Dropping log messages") || name.Contains(typeof(LogServiceAppender).Namespace))
			{
				return;
			}

			if (e == null)
			{
				StackTrace logStackTrace;
				// If no exception, generate a stack trace.
				// Start at 1 to exclude this method in the stack trace.
				logStackTrace = new StackTrace(1, true);
				LogMessage logMessage = new LogMessage(level, name, message, null, logStackTrace, TimeUtil.CurrentDateTime());
				this.Send(logMessage);
			}
			else
			{
				AggregateException aggregateException = e as AggregateException;
				if (aggregateException != null)
				{
					// Flattening lifts nested aggregates. An aggregate holding one exception plus
					// another aggregate of two therefore sends three messages, all with the same
					// text.
					AggregateException flattenedAggregateException = aggregateException.Flatten();
					foreach (Exception innerException in flattenedAggregateException.InnerExceptions)
					{
						LogMessage logMessage = new LogMessage(level, name, message, innerException, (string)null, TimeUtil.CurrentDateTime());
						this.Send(logMessage);
					}
				}
				else
				{
					LogMessage logMessage = new LogMessage(level, name, message, e, (string)null, TimeUtil.CurrentDateTime());
					this.Send(logMessage);
				}
			}
		}

		public void AddEntryModifier(IEntryModifier modifier)
		{
			this.modifiers.Add(modifier);
		}

		private void Send(LogMessage logMessage)
		{
			long timeOccurredTs = TimeUtil.DateTimeToTimestamp(logMessage.TimeOccurred);
			string timeOccurredString = logMessage.TimeOccurred.ToString("yyyy-MM-dd HH:mm:sszzz");

			Dictionary<string, string> dict = new Dictionary<string, string> {
					{ "logName", logMessage.Name },
					{ "logLevel", logLevelToString[logMessage.Level] },
					{ "message", logMessage.Message },
					{ "occurredAtTime", timeOccurredString },
					{ "occurredAtTs", timeOccurredTs.ToString() }
			};

			if (logMessage.LogStackTrace != null)
			{
				dict["stackTrace"] = logMessage.LogStackTrace.ToString();
			}

			if (logMessage.Exception != null)
			{
				// Track the exception's type as well as all inner exception's types.
				Exception e = logMessage.Exception;
				// For a TargetInvocationException wrapping a NullReferenceException this gives
				// "TargetInvocationException-NullReferenceException", while the message and stack
				// trace come from the innermost exception.
				string exceptionType = e.GetType().Name;
				while (e.InnerException != null)
				{
					e = e.InnerException;
					exceptionType += "-" + e.GetType().Name;
				}

				dict["exceptionType"] = exceptionType;
				dict["exceptionMessage"] = e.Message;
				dict["stackTrace"] = e.StackTrace;
			}

			foreach (IEntryModifier modifier in this.modifiers)
			{
				modifier.Modify(dict);
			}

			// Errors from the returned task are ignored, so delivery is fire-and-forget.
			logService.Log(logLevelToString[logMessage.Level], dict).IgnoreErrors();
		}
	}
}
