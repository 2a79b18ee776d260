using Wellezo.Core.Util;

namespace Wellezo.Core.CustomCoroutines
{
	/// <summary>
	/// The custom coroutines package: one <see cref="Coroutines"/> runner on the dispatcher.
	/// </summary>
	public class CoroutinesPackage : ICoroutinesPackage
	{
		public CoroutinesPackage(IThreadDispatcher threadDispatcher, ICoroutineAdapter[] adapters)
		{
			this.Coroutines = new Coroutines(threadDispatcher, adapters);
		}

		public Coroutines Coroutines { get; private set; }

		public void Dispose()
		{
			Coroutines.Dispose();
		}
	}
}
