using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// The Heartbeat interface is used by any object which is registered with 
	/// the ThreadDispatcher for to be called independent of the Update loop.
	/// </summary>
	public interface IHeartBeat : IDisposable
	{
		/// <summary>
		/// called on the heartbeat interval
		/// </summary>
		event Action HeartBeat;
	}
}
