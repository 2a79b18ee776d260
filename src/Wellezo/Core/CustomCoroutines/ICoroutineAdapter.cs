/*
 * Disposable converter turning an arbitrary object into a waitable coroutine step.
 */
using System;

namespace Wellezo.Core.CustomCoroutines
{
	public interface ICoroutineAdapter : IDisposable
	{
		ICoroutineWait Convert (object obj);
	}
}
