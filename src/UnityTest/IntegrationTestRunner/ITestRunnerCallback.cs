/*
 * Receives a test run's progress: the start and finish of the run and of each test, all scenes
 * finishing, and an interruption listing the unrun tests.
 */
using System.Collections.Generic;

namespace UnityTest.IntegrationTestRunner
{
    public interface ITestRunnerCallback
    {
        void RunStarted(string platform, List<TestComponent> testsToRun);

        void RunFinished(List<TestResult> testResults);

        void AllScenesFinished();

        void TestStarted(TestResult test);

        void TestFinished(TestResult test);

        void TestRunInterrupted(List<ITestComponent> testsNotRun);
    }
}
