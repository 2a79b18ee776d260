/// <summary>
/// Read-only view of a test result: state, message, logs, identity, outcome flags, duration and
/// stack trace.
/// </summary>
public interface ITestResult
{
	UnityTest.TestResultState ResultState { get; }

	string Message { get; }

	string Logs { get; }

	bool Executed { get; }

	string Name { get; }

	string FullName { get; }

	string Id { get; }

	bool IsSuccess { get; }

	double Duration { get; }

	string StackTrace { get; }

	bool IsIgnored { get; }
}
