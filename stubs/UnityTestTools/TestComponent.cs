// Stands in for TestComponent of Unity Test Tools (only named in ITestRunnerCallback).
using UnityEngine;

namespace UnityTest
{
	/// <summary>
	/// The component that marks an object as an integration test.
	/// </summary>
	public class TestComponent : MonoBehaviour
	{
	}
}
