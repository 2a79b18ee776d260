/*
 * Of two claims on one lock name, only the first claim's callback fires until that lock is
 * released, and the release then hands the lock to the second claim.
 */
using Xunit;

public class LockTests
{
	[Fact]
	public void ReleasingTheHolderHandsTheLockToTheNextInLine()
	{
		var manager = new LockManager();
		LockManager.PriorityLock holder = null;
		var first = manager.Claim("lock.test", 1, l => holder = l);
		var second = manager.Claim("lock.test", 2, l => holder = l);
		Assert.Same(first, holder);
		manager.Release(first);
		Assert.Same(second, holder);
	}
}
