// Stands in for AssertionComponent of Unity Test Tools (only named in IAssertionComponentConfigurator).
using UnityEngine;

namespace UnityTest
{
	/// <summary>
	/// The component that checks an assertion on its object.
	/// </summary>
	public class AssertionComponent : MonoBehaviour
	{
	}
}
