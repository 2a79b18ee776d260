using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// The ITimer interface describes the basic functionality requried to fake the
	/// intervaling logic of the demousbertifier.
	/// </summary>
	public interface ITimer
	{
		/// <summary>
		/// Cancel the current timer.
		/// </summary>
		void Cancel ();

		/// <summary>
		/// Replaces the current timer with a new one for a given time.
		/// DEPRECATED - use the TimeSpan overload.
		/// </summary>
		[System.Obsolete ("Replaced by RestartWithTime(TimeSpan)")]
		void RestartWithTime (float newTime);

		/// <summary>
		/// Replaces the current timer with a new one for a given time.
		/// </summary>
		void RestartWithTime (TimeSpan newTime);
	}
}
