/*
 * Pending wait that can be polled, cancelled, or call back through a dispatcher when done.
 */
using System;
using Wellezo.Core.Util;

namespace Wellezo.Core.CustomCoroutines
{
	public interface ICoroutineWait
	{
		bool IsDone();
		
		void Cancel();
		
		void NotifyWhenDone( Action callback, IThreadDispatcher threadDispatcher );
	}
}
