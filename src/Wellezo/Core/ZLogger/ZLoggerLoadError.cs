namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Wellezo.Core.ZLogger.Load errors.
	/// </summary>
	public enum ZLoggerLoadError : int
	{
		/// <summary>
		/// No error occured when loading.
		/// </summary>
		None = 1,
		
		/// <summary>
		/// unknown if there has been a load error.
		/// </summary>
		Unknown = -1,
		
		/// <summary>
		/// If the file specified has not been found.
		/// </summary>
		NotFound = -2,
		
		/// <summary>
		/// If the file specified is there but can not be parsed.
		/// </summary>
		InvalidFormat = -3
	}
}
