/*
 * Declares the event argument types for batched track calls and the abstract base that batching
 * track services derive from. A batch about to be sent carries each call as a CancelableJob, and a
 * sent batch carries plain calls. A dropped call carries its cause and an optional cancel reason,
 * and each of these types has the batch's high-priority flag. On top of TrackServiceBase, the base
 * adds four events, SendImmediately and Dispose as abstract members, leaving all behaviour to
 * subclasses.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Argument type of OnBeforeSend; unlike TrackBatchEventArgs, it wraps each call in a
	/// CancelableJob.
	/// </summary>
	public class CancelableTrackBatchEventArgs : EventArgs
	{
		public CancelableTrackBatchEventArgs(IEnumerable<CancelableJob<ITrackCall>> trackCalls, bool isHighPriority)
		{
			this.TrackCalls = trackCalls;
			this.IsHighPriority = isHighPriority;
		}

		public IEnumerable<CancelableJob<ITrackCall>> TrackCalls { get; private set; }

		public bool IsHighPriority { get; private set; }
	}

	public class TrackBatchEventArgs : EventArgs
	{
		public TrackBatchEventArgs(IEnumerable<ITrackCall> trackCalls, bool isHighPriority)
		{
			this.TrackCalls = trackCalls;
			this.IsHighPriority = isHighPriority;
		}

		public IEnumerable<ITrackCall> TrackCalls { get; private set; }

		public bool IsHighPriority { get; private set; }
	}

	/// <summary>
	/// CancelReason stays null unless the raiser passes one.
	/// </summary>
	public class TrackCallDroppedEventArgs : EventArgs
	{
		public TrackCallDroppedEventArgs(ITrackCall droppedCall, bool isHighPriority, TrackCallDroppedCause cause, string cancelReason = null)
		{
			this.DroppedCall = droppedCall;
			this.IsHighPriority = isHighPriority;
			this.Cause = cause;
			this.CancelReason = cancelReason;
		}

		public ITrackCall DroppedCall { get; private set; }

		public TrackCallDroppedCause Cause { get; private set; }

		public string CancelReason { get; private set; }

		public bool IsHighPriority { get; private set; }
	}

	public class TrackCallEventArgs : EventArgs
	{
		public TrackCallEventArgs(ITrackCall trackCall)
		{
			this.TrackCall = trackCall;
		}

		public ITrackCall TrackCall { get; private set; }
	}

	public abstract class BatchedTrackServiceBase : TrackServiceBase, IBatchedTrackService, ITrackService, IDisposable
	{
		public abstract event EventHandler<CancelableTrackBatchEventArgs> OnBeforeSend;
		public abstract event EventHandler<TrackCallDroppedEventArgs> OnCallDropped;
		public abstract event EventHandler<TrackBatchEventArgs> OnAfterSent;
		public abstract event EventHandler<TrackCallEventArgs> OnTrackCallLoaded;
		public abstract void SendImmediately();
		public abstract void Dispose();
	}
}
