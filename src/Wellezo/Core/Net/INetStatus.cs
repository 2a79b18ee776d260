using System;
using System.Threading.Tasks;

namespace Wellezo.Core.Net
{
	/// <summary>
	/// Keeps track of the states of the network connection.
	/// Offers "WentOffline, WentOnline" events.
	/// </summary>
	public interface INetStatus : IDisposable
	{
		/// <summary>
		/// Event fired when INetStatus sees a change in connectivity and that
		/// connectivity is now online (as far as it can tell).
		/// Happens only when INetStatus sees a change.
		/// </summary>
		event EventHandler WentOnline;
		
		/// <summary>
		/// Event fired when INetStatus sees a change in connectivity and that
		/// connectivity is now offline (as far as it can tell).
		/// Happens only when INetStatus sees a change.
		/// </summary>
		event EventHandler WentOffline;
		
		/// <summary>
		/// Event fired when INetStatus sees a change in connectivity and that
		/// that connectivity has changed to online or offline (as far as it can tell).
		/// 
		/// Happens only when INetStatus sees a change.
		/// </summary>
		event EventHandler StatusChanged;
		
		
		/// <summary>
		/// Event fired when periodic check completes regardless if there was a change
		/// </summary>
		event EventHandler ConnectionUpdated;
		
		
		/// <summary>
		/// Event fired when the first check is completed.
		/// </summary>
		event EventHandler FirstCheckPerformed;
		
		
		
		/// <summary>
		/// Returns whether the INetStatus currently thinks we are online or offline.
		/// </summary>
		bool IsOnline { get;  set; }
		
		
		
		/// <summary>
		/// Returns whether the INetStatus currently thinks we are Offline but we will take a runs at it
		/// if there are to many requests.
		/// </summary>
		bool IsLagging{ get; }
		
		
		
		/// <summary>
		/// If the INetStatus thinks we are Offline, returns a Task that will
		/// be completed when the INetStatus detects internet access again.
		/// </summary>
		Task WaitUntilOnline();
		
		
		
		/// <summary>
		/// Runs the specified action when the app is online.
		/// If the app is already online, it is run right away.
		/// The provided callback receives one boolean argument: whether it
		/// timed out or not (true = timed out, false = online).
		/// If the action didn't time out, you can safely assume the app is online.
		/// </summary>
		/// <param name="action">Callback to be executed, with a boolean argument
		/// signaling whether the operation timed out or not.</param>
		/// <param name="timeout">Max time (in seconds) before we decide to give up.
		/// If 0, will wait forever.</param>
		[Obsolete("Replaced by RunWhenOnline(Action<bool>, TimeSpan)")]
		Task RunWhenOnline(Action<bool> action, float timeout = 0.0f);

		/// <summary>
		/// Runs the specified action when the app is online.
		/// If the app is already online, it is run right away.
		/// The provided callback receives one boolean argument: whether it
		/// timed out or not (true = timed out, false = online).
		/// If the action didn't time out, you can safely assume the app is online.
		/// </summary>
		/// <param name="action">Callback to be executed, with a boolean argument
		/// signaling whether the operation timed out or not.</param>
		/// <param name="timeout">Max time before we decide to give up.
		/// If TimeSpan.Zero, will wait forever.</param>
		Task RunWhenOnline(Action<bool> action, TimeSpan timeout);

		
		/// <summary>
		/// Returns a Task that will be completed when INetStatus thinks we are online again
		/// (even if it thinks we aren't currently in a paused state).
		/// </summary>
		Task WaitForFirstCheck ();
		
		
		/// <summary>
		/// Executes the provided callback as soon the INetStatus makes contact with
		/// the server for the first time.
		/// Notice this means the action may never be called.
		/// 
		/// Will be called for everyone, even if we don't wait for the first check anymore when IsOnline = true.
		/// </summary>
		[Obsolete("Replaced by WaitForFirstCheck.")]
		void AfterFirstCheckPerformed(Action<bool> action);
		
		
		
		/// <summary>
		/// Starts running a periodic check to know if we are still connected
		/// (in case we miss the OS notifications of Reachability).
		/// Notice ZNetStatus will start its periodic check if it 
		/// detects a connectivity error.
		/// This should only be used for consumers in app states where they really
		/// want up to date connectivity status.
		/// </summary>
		void StartPeriodicCheck ();


		/// <summary>
		/// Stops running the periodic check.
		/// </summary>
		void StopPeriodicCheck ();
		
		
		/// <summary>
		/// Allows the INetStatus to keep track of individual network requests.
		/// It looks at when was the last time these happened, and if they've
		/// been happening enough (within the settings defined by App.config), 
		/// INetStatus detects us as offline.
		///  
		/// DEPRECATED. Use NotifyRequestStarted(TimeSpan) below.
		/// </summary>
		[Obsolete("Replaced by NotifyRequestStarted(TimeSpan)")]
		void NotifyRequestStarted(float timeout);

		/// <summary>
		/// Allows the INetStatus to keep track of individual network requests.
		/// It looks at when was the last time these happened, and if they've
		/// been happening enough (within the settings defined by App.config), 
		/// INetStatus detects us as offline.
		/// </summary>
		/// <param name="timeout">The Timeout to measure the backend delay against.</param>
		void NotifyRequestStarted(TimeSpan timeout);
		
		
		/// <summary>
		/// Allows the INetStatus to keep track of individual network requests.
		/// This previous notification was positive for that request.
		/// Thus it doesn't matter if there are outstanding requests out there
		/// since we actually know we are online.
		/// IMPORTANT: when an action has been run because we are online
		/// as a result from RunWhenOnline(), this function
		/// needs to be manually called.
		/// </summary>
		void NotifyRequestSuccess ();

		
		/// <summary>
		/// Allows the INetStatus to keep track of individual network requsts.
		/// This previous request failed for a network error.
		/// </summary>
		void NotifyRequestError ();
		
	}
}
