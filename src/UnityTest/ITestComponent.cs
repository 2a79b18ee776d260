/*
 * Describes a runnable integration test or test group: its name, enabling, grouping and timeout,
 * and whether expected exceptions, assertions, ignoring or platform exclusion decide its outcome;
 * components are comparable for ordering.
 */
using UnityEngine;

namespace UnityTest
{
    public interface ITestComponent : System.IComparable<ITestComponent>
    {
        string Name { get; }
        void EnableTest(bool enable);
        bool IsTestGroup();
        ITestComponent GetTestGroup();
        bool IsExceptionExpected(string exceptionType);
        bool ShouldSucceedOnException();
        double GetTimeout();
        bool IsIgnored();
        bool ShouldSucceedOnAssertions();
        GameObject gameObject { get; }
        bool IsExludedOnThisPlatform();
    }
}
