namespace Wellezo.Core.Platform
{
	/// <summary>
	/// Tri-State is a convenience mechanism for defining true/false/unknown in a data structure without allocating
	/// a nullable boolean.
	/// </summary>
	public enum TriState
	{
		/// <summary>
		/// False is zero, so a default-initialised field reads False rather than Unknown.
		/// </summary>
		False = 0,
		True = 1,
		Unknown = 2
	};
}
