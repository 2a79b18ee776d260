namespace Wellezo.Core.Util
{
	/// <summary>
	/// Describes what errors may occur when running LoadBinary.
	/// </summary>
	public enum LoadError : int // A unity bug forces the type to remain int.
	{
		/// <summary>
		/// If no error occured when loading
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
