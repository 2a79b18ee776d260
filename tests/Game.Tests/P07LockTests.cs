using Xunit;

public class P07LockTests
{
	[Fact]
	public void ReleasingTheHolderHandsTheLockToTheNextInLine()
	{
		var manager = new LockManager();
		LockManager.PriorityLock holder = null;
		var first = manager.Claim("P07.test", 1, l => holder = l);
		var second = manager.Claim("P07.test", 2, l => holder = l);
		Assert.Same(first, holder);
		manager.Release(first);
		Assert.Same(second, holder);
	}
}
