namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// The performance metric a perf call reports (TrackEnums gives each its report key).
	/// </summary>
	public enum PerfMetric
	{
		Api,
		Fps,
		Bandwidth,
		MemUsage,
		Transition,
		Request,
		Load,
		Error,
		Timing
	}
}
