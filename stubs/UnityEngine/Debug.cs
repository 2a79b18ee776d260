// Stands in for the Unity engine: the log, written to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild
		{
			// Always true here; a Unity release player answers false.
			get { return true; }
		}

		/// <summary>
		/// Context is unused; the Unity editor highlights it.
		/// </summary>
		static void Write(string kind, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(kind.Length == 0 ? text : kind + ": " + text);
		}

		public static void Log(object message)
		{
			Write("", message, null);
		}

		public static void Log(object message, Object context)
		{
			Write("", message, context);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message, null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning", message, context);
		}

		public static void LogError(object message)
		{
			Write("Error", message, null);
		}

		public static void LogError(object message, Object context)
		{
			Write("Error", message, context);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception", exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write("Exception", exception, context);
		}
	}
}
