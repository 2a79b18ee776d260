/*
 * Contract for a transaction retry queue: start, stop, add a transaction and run one processing
 * pass.
 */
namespace Wellezo.Payments.IAP.Impl
{
	public abstract class TransactionQueueBase
	{
		public abstract void Start();
		public abstract void Stop();
		public abstract void Enqueue(Transaction transaction);
		public abstract void Process();
	}
}
