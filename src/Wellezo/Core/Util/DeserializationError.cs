namespace Wellezo.Core.Util
{
	/// <summary>
	/// Describes what errors may occur when running DeserializeChainedParts.
	/// </summary>
	public enum DeserializationError : int // A unity bug forces the type to remain int.
	{
		/// <summary>
		/// If there is no error for the deserialization.
		/// </summary>
		NoError = 1,
		
		/// <summary>
		/// If no data has been set.
		/// </summary>
		InvalidFormat = -1,
		
		/// <summary>
		/// If the data stored has been encoded by an older version of the library.
		/// Send data back to the original encoding function.
		/// </summary>
		WrongVersion = -2
	}
}
