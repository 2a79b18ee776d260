using System;
using System.Globalization;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// A named log, usually one per class (see <see cref="Log{T}"/>). Each message goes to the
	/// appenders that the current <see cref="Config"/> enables for this name and level. Messages
	/// are format strings with {0}, {1}... filled from the arguments.
	/// </summary>
	public class Logger
	{
		public Logger(Type type)
		{
			this.Name = type.FullName;
		}

		/// <summary>
		/// The log's name, the full name of its type; the config's patterns match against it.
		/// </summary>
		public string Name { get; private set; }

		public void Error(string message)
		{
			Write(LogLevel.Error, null, message, null);
		}

		public void Error<A>(string message, A a)
		{
			Write(LogLevel.Error, null, message, new object[] { a });
		}

		public void Error<A, B>(string message, A a, B b)
		{
			Write(LogLevel.Error, null, message, new object[] { a, b });
		}

		public void Error<A, B, C>(string message, A a, B b, C c)
		{
			Write(LogLevel.Error, null, message, new object[] { a, b, c });
		}

		public void ErrorParams(string message, params object[] substitutions)
		{
			Write(LogLevel.Error, null, message, substitutions);
		}

		[Obsolete("Use ErrorParams(Exception, string, params object[])")]
		public void ErrorParams(string message, Exception e, params object[] substitutions)
		{
			Write(LogLevel.Error, e, message, substitutions);
		}

		public void ErrorParams(Exception e, string message, params object[] substitutions)
		{
			Write(LogLevel.Error, e, message, substitutions);
		}

		[Obsolete("Use Error(Exception, string)")]
		public void Error(string message, Exception e)
		{
			Write(LogLevel.Error, e, message, null);
		}

		public void Error(Exception e, string message)
		{
			Write(LogLevel.Error, e, message, null);
		}

		[Obsolete("Use Error(Exception, string, A)")]
		public void Error<A>(string message, Exception e, A a)
		{
			Write(LogLevel.Error, e, message, new object[] { a });
		}

		public void Error<A>(Exception e, string message, A a)
		{
			Write(LogLevel.Error, e, message, new object[] { a });
		}

		[Obsolete("Use Error(Exception, string, A, B)")]
		public void Error<A, B>(string message, Exception e, A a, B b)
		{
			Write(LogLevel.Error, e, message, new object[] { a, b });
		}

		public void Error<A, B>(Exception e, string message, A a, B b)
		{
			Write(LogLevel.Error, e, message, new object[] { a, b });
		}

		[Obsolete("Use Error(Exception, string, A, B, C)")]
		public void Error<A, B, C>(string message, Exception e, A a, B b, C c)
		{
			Write(LogLevel.Error, e, message, new object[] { a, b, c });
		}

		public void Error<A, B, C>(Exception e, string message, A a, B b, C c)
		{
			Write(LogLevel.Error, e, message, new object[] { a, b, c });
		}

		/// <summary>
		/// Formats the message and hands it to each appender the config enables for this log and
		/// level. A message that does not fit its arguments is written unformatted.
		/// </summary>
		private void Write(LogLevel level, Exception e, string message, object[] substitutions)
		{
			uint appenders = Config.Current.GetAppenders(Name, level);
			if (appenders == 0)
			{
				return;
			}

			string text = message ?? string.Empty;
			if (substitutions != null && substitutions.Length > 0)
			{
				try
				{
					text = string.Format(CultureInfo.InvariantCulture, text, substitutions);
				}
				catch (FormatException)
				{
					text = text + " " + string.Join(", ", Array.ConvertAll(substitutions, s => Convert.ToString(s, CultureInfo.InvariantCulture)));
				}
			}

			for (int i = 0; i < 32; ++i)
			{
				if ((appenders & (1U << i)) != 0)
				{
					Config.GetAppender(i).WriteMessage(level, Name, text, e);
				}
			}
		}
	}
}
