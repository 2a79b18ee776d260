/*
 * Disposable package whose single member exposes its Coroutines instance.
 */
using System;

namespace Wellezo.Core.CustomCoroutines
{
	public interface ICoroutinesPackage : IDisposable
	{
		Coroutines Coroutines { get; }
	}
}
