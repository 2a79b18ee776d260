using System;
using System.Diagnostics;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Log.
	/// </summary>
	public static class Log<T>
	{
		/// <summary>
		/// One Logger per type argument T, created once when Log&lt;T&gt; is first used and named
		/// after typeof(T).
		/// </summary>
		private static readonly Logger log = new Logger(typeof(T));
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>
		/// The instance.
		/// </value>
		public static Logger Instance { get { return log; } }
		
		/// <summary>
		/// Traces the params.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void TraceParams (string message, params object[] substitutions)
		{
		}
		
		/// <summary>
		/// Traces the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void Trace (string message)
		{
		}
		
		/// <summary>
		/// Traces the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		[Conditional("UNDEFINED")]
		public static void Trace<A> (string message, A a)
		{
		}
		
		/// <summary>
		/// Traces the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Trace<A, B> (string message, A a, B b)
		{
		}
		
		/// <summary>
		/// Traces the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Trace<A, B, C> (string message, A a, B b, C c)
		{
		}
		
		/// <summary>
		/// Debugs the params.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void DebugParams (string message, params object[] substitutions)
		{
		}
		
		/// <summary>
		/// Debug the message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void Debug (string message)
		{
		}
		
		/// <summary>
		/// Debug the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Debug<A> (string message, A a)
		{
		}
		
		/// <summary>
		/// Debug the specified message, a and b.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Debug<A, B> (string message, A a, B b)
		{
		}

		/// <summary>
		/// Debug the specified message, a, b and c.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Debug<A, B, C> (string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Informs the params.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void InfoParams (string message, params object[] substitutions)
		{
		}
		
		/// <summary>
		/// Informs the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void Info (string message)
		{
		}
		
		/// <summary>
		/// Informs the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Info<A> (string message, A a)
		{
		}

		/// <summary>
		/// Informs the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Info<A, B> (string message, A a, B b)
		{
		}
		
		/// <summary>
		/// Informs the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Info<A, B, C> (string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Warns the params.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void WarnParams (string message, params object[] substitutions)
		{
		}
		
		/// <summary>
		/// Warn the specified message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		public static void Warn (string message)
		{
		}
		
		/// <summary>
		/// Warn the specified message and a.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Warn<A> (string message, A a)
		{
		}

		/// <summary>
		/// Warn the specified message, a and b.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Warn<A, B> (string message, A a, B b)
		{
		}
		
		/// <summary>
		/// Warn the specified message, a, b and c.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		public static void Warn<A, B, C> (string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Error methods carry no Conditional attribute, so they are the only calls that reach the
		/// Logger and are always compiled in.
		/// </summary>
		public static void ErrorParams (string message, params object[] substitutions)
		{
			log.ErrorParams(message, substitutions);
		}
		
		public static void Error (string message)
		{
			log.Error(message);
		}
		
		public static void Error<A> (string message, A a)
		{
			log.Error(message, a);
		}
		
		public static void Error<A, B> (string message, A a, B b)
		{
			log.Error(message, a, b);
		}
		
		public static void Error<A, B, C> (string message, A a, B b, C c)
		{
			log.Error(message, a, b, c);
		}

		/// <summary>
		/// Traces the params.
		/// </summary>
		/// <returns>
		/// The params.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use TraceParams(Exception, string, params object[])")]
		public static void TraceParams(string message, Exception e, params object[] substitutions)
		{
		}

		/// <summary>
		/// Preferred exception-first form; the message-first overload above is kept only as
		/// obsolete and is compiled away like it.
		/// </summary>
		[Conditional("UNDEFINED")]
		public static void TraceParams(Exception e, string message, params object[] substitutions)
		{
		}

		/// <summary>
		/// Trace the specified message.
		/// </summary>
		/// <returns>
		/// The trace.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Trace(Exception, string)")]
		public static void Trace(string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace(Exception e, string message)
		{
		}

		/// <summary>
		/// Trace the specified message and a.
		/// </summary>
		/// <returns>
		/// The trace.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Trace(Exception, string, A)")]
		public static void Trace<A> (string message, Exception e, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A> (Exception e, string message, A a)
		{
		}

		/// <summary>
		/// Trace the specified message, a and b.
		/// </summary>
		/// <returns>
		/// The trace.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Trace(Exception, string, A, B)")]
		public static void Trace<A, B> (string message, Exception e, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A, B> (Exception e, string message, A a, B b)
		{
		}

		/// <summary>
		/// Trace the specified message, a, b and c.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Trace(Exception, string, A, B, C)")]
		public static void Trace<A, B, C> (string message, Exception e, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Trace<A, B, C> (Exception e, string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Debugs the params.
		/// </summary>
		/// <returns>
		/// The params.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use DebugParams(Exception, string, params object[])")]
		public static void DebugParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void DebugParams(Exception e, string message, params object[] substitutions)
		{
		}

		/// <summary>
		/// Debug the specified message.
		/// </summary>
		/// <returns>
		/// The debug.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Debug(Exception, string)")]
		public static void Debug (string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Debug (Exception e, string message)
		{
		}

		/// <summary>
		/// Debug the specified message and a.
		/// </summary>
		/// <returns>
		/// The debug.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Debug(Exception, string, A)")]
		public static void Debug<A> (string message, Exception e, A a)
		{
		}
		
		[Conditional("UNDEFINED")]
		public static void Debug<A> (Exception e, string message, A a)
		{
		}

		/// <summary>
		/// Debug the specified message, a and b.
		/// </summary>
		/// <returns>
		/// The debug.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Debug(Exception, string, A, B)")]
		public static void Debug<A, B> (string message, Exception e, A a, B b)
		{
		}
		
		[Conditional("UNDEFINED")]
		public static void Debug<A, B> (Exception e, string message, A a, B b)
		{
		}
		
		/// <summary>
		/// Debug the specified message, a and b and c.
		/// </summary>
		/// <returns>
		/// The debug.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Debug(Exception, string, A, B, C)")]
		public static void Debug<A, B, C> (string message, Exception e, A a, B b, C c)
		{
		}
		
		[Conditional("UNDEFINED")]
		public static void Debug<A, B, C> (Exception e, string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Informs the params.
		/// </summary>
		/// <returns>
		/// The params.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use InfoParams(Exception, string, params object[])")]
		public static void InfoParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void InfoParams(Exception e, string message, params object[] substitutions)
		{
		}
		
		/// <summary>
		/// Info the specified message.
		/// </summary>
		/// <returns>
		/// The info.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Info(Exception, string)")]
		public static void Info (string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Info (Exception e, string message)
		{
		}

		/// <summary>
		/// Informs the specified message and a.
		/// </summary>
		/// <returns>
		/// The info.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Info(Exception, string, A)")]
		public static void Info<A> (string message, Exception e, A a)
		{
		}
		
		[Conditional("UNDEFINED")]
		public static void Info<A> (Exception e, string message, A a)
		{
		}
		
		/// <summary>
		/// Information the specified message, a and b.
		/// </summary>
		/// <returns>
		/// The info.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Info(Exception, string, A, B)")]
		public static void Info<A, B> (string message, Exception e, A a, B b)
		{
		}
		
		[Conditional("UNDEFINED")]
		public static void Info<A, B> (Exception e, string message, A a, B b)
		{
		}
		
		/// <summary>
		/// Informs the specified message and a and b and c.
		/// </summary>
		/// <returns>
		/// The info.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Info(Exception, string, A, B, C)")]
		public static void Info<A, B, C> (string message, Exception e, A a, B b, C c)
		{
		}
		
		[Conditional("UNDEFINED")]
		public static void Info<A, B, C> (Exception e, string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Warns the params.
		/// </summary>
		/// <returns>
		/// The params.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='substitutions'>
		/// Substitutions.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use WarnParams(Exception, string, params object[])")]
		public static void WarnParams(string message, Exception e, params object[] substitutions)
		{
		}

		[Conditional("UNDEFINED")]
		public static void WarnParams(Exception e, string message, params object[] substitutions)
		{
		}

		/// <summary>
		/// Warn the specified message.
		/// </summary>
		/// <returns>
		/// The warn.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Warn(Exception, string)")]
		public static void Warn(string message, Exception e)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn(Exception e, string message)
		{
		}

		/// <summary>
		/// Warn the specified message and a.
		/// </summary>
		/// <returns>
		/// The warn.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Warn(Exception, string, A)")]
		public static void Warn<A> (string message, Exception e, A a)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A> (Exception e, string message, A a)
		{
		}

		/// <summary>
		/// Warn the specified message, a and b.
		/// </summary>
		/// <returns>
		/// The warn.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Warn(Exception, string, A, B)")]
		public static void Warn<A, B> (string message, Exception e, A a, B b)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A, B> (Exception e, string message, A a, B b)
		{
		}

		/// <summary>
		/// Warn the specified message, a, b and c.
		/// </summary>
		/// <returns>
		/// The warn.
		/// </returns>
		/// <param name='message'>
		/// Message.
		/// </param>
		/// <param name='a'>
		/// .
		/// </param>
		/// <param name='b'>
		/// .
		/// </param>
		/// <param name='c'>
		/// C.
		/// </param>
		/// <typeparam name='A'>
		/// The 1st type parameter.
		/// </typeparam>
		/// <typeparam name='B'>
		/// The 2nd type parameter.
		/// </typeparam>
		/// <typeparam name='C'>
		/// The 3rd type parameter.
		/// </typeparam>
		[Conditional("UNDEFINED")]
		[Obsolete("Use Warn(Exception, string, A, B, C)")]
		public static void Warn<A, B, C> (string message, Exception e, A a, B b, C c)
		{
		}

		[Conditional("UNDEFINED")]
		public static void Warn<A, B, C> (Exception e, string message, A a, B b, C c)
		{
		}

		/// <summary>
		/// Still forwards to the Logger, unlike the obsolete lower-level overloads, so old error
		/// calls keep recording.
		/// </summary>
		[Obsolete("Use ErrorParams(Exception, string, params object[])")]
		public static void ErrorParams (string message, Exception e, params object[] substitutions)
		{
			log.ErrorParams(message, e, substitutions);
		}
		
		/// <summary>
		/// Exception-first order matches the non-obsolete overloads across all levels.
		/// </summary>
		public static void ErrorParams (Exception e, string message, params object[] substitutions)
		{
			log.ErrorParams(e, message, substitutions);
		}
		
		[Obsolete("Use Error(Exception, string)")]
		public static void Error (string message, Exception e)
		{
			log.Error(message, e);
		}
		
		public static void Error (Exception e, string message)
		{
			log.Error(e, message);
		}

		[Obsolete("Use Error(Exception, string, A)")]
		public static void Error<A> (string message, Exception e, A a)
		{
			log.Error(message, e, a);
		}
		
		public static void Error<A> (Exception e, string message, A a)
		{
			log.Error(e, message, a);
		}

		[Obsolete("Use Error(Exception, string, A, B)")]
		public static void Error<A, B> (string message, Exception e, A a, B b)
		{
			log.Error(message, e, a, b);
		}
		
		public static void Error<A, B> (Exception e, string message, A a, B b)
		{
			log.Error(e, message, a, b);
		}

		[Obsolete("Use Error(Exception, string, A, B, C)")]
		public static void Error<A, B, C> (string message, Exception e, A a, B b, C c)
		{
			log.Error(message, e, a, b, c);
		}
		
		public static void Error<A, B, C> (Exception e, string message, A a, B b, C c)
		{
			log.Error(e, message, a, b, c);
		}
		
		/// <summary>
		/// Logs the once.
		/// </summary>
		/// <param name='level'>
		/// Level.
		/// </param>
		/// <param name='message'>
		/// Message.
		/// </param>
		public static void LogOnce (LogLevel level, string message)
		{
		}
	}
}
