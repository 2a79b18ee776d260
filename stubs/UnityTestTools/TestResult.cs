// Stands in for TestResult of Unity Test Tools (only named in ITestRunnerCallback).
namespace UnityTest
{
	/// <summary>
	/// The result of one integration test.
	/// </summary>
	public class TestResult
	{
	}
}
