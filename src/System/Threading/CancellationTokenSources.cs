using System;
using System.Collections.Generic;

namespace System.Threading
{
	/// <summary>Propagates notification that operations should be canceled.</summary>
	public struct CancellationToken
	{
		private CancellationTokenSource source;

		internal CancellationToken(CancellationTokenSource src)
		{
			source = src;
		}

		public bool IsCancellationRequested
		{
			// A default token has no source, so it never reports cancellation and Register ignores
			// its callback.
			get { return source == null ? false : source.IsCancellationRequested; }
		}

		public void Register(System.Action callback)
		{
			if (source != null)
			{
				source.Register(callback);
			}
		}
	}

	/// <summary>
	/// Signals to a <see cref="T:System.Threading.CancellationToken" /> that it should be canceled.
	/// </summary>
	public class CancellationTokenSource : IDisposable
	{
		private bool isDisposed;
		private List<System.Action> callbacks;
		private bool cancelled;

		private CancellationToken token;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:System.Threading.CancellationTokenSource"/> class.
		/// </summary>
		public CancellationTokenSource()
		{
			cancelled = false;
			IsCancellationRequested = false;
			// The token holds this source, so every copy of the struct sees the same cancellation
			// state.
			token = new CancellationToken(this);
		}

		/// <summary>
		/// Token that is observed for cancellation.
		/// </summary>
		public CancellationToken Token
		{
			get
			{
				if (isDisposed) 
				{
					throw new ObjectDisposedException("Token", "The token source has been disposed.");
				}
				return token;
			}
		}

		/// <summary>
		/// Gets whether cancellation has been requested for this <see cref="T:System.Threading.CancellationTokenSource" />
		/// </summary>
		public bool IsCancellationRequested { get; private set; }

		/// <summary>
		/// Convey that the <see cref="Token" /> is cancelled.
		/// </summary>
		public void Cancel()
		{
			if (isDisposed) 
			{
				throw new ObjectDisposedException("Token", "The token source has been disposed.");
			}

			// Set before the callbacks run so they already see cancellation requested.
			IsCancellationRequested = true;

			// don't do this logic more than once
			if (!cancelled) 
			{
				cancelled = true;

				if (callbacks != null)
				{
					// Callbacks run synchronously on the thread calling Cancel, in registration
					// order.
					for (int i = 0; i < callbacks.Count; ++i) 
					{
						callbacks[i]();
					}
				}
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="System.Threading.CancellationTokenSource"/> object.
		/// </summary>
		/// <filterpriority>2</filterpriority>
		public void Dispose()
		{
			// Only the flag changes: Token and Cancel throw afterwards, while tokens already
			// handed out still read this source.
			isDisposed = true;
		}

		internal void Register(System.Action callback)
		{
			if (cancelled)
			{
				callback();
				return;
			}

			if (callbacks == null)
			{
				callbacks = new List<System.Action>() { callback };
			}
			else
			{
				callbacks.Add(callback);
			}
		}
	}
}
