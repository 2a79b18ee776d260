namespace Wellezo.Core.Platform
{
	/// <summary>
	/// Available platform types.
	/// 
	/// This is for reporting supported platforms, and for automapping the Wellezo platform types to the 
	/// corresponding Unity constants.
	/// </summary>
	public enum Platform
	{
		/// <summary>
		/// Denotes the iOS platform.
		/// </summary>
		iOS = 0,

		/// <summary>
		/// Denotes the Android platform.
		/// </summary>
		Android,

		/// <summary>
		/// Denotes the Amazon platform.
		/// </summary>
		Amazon,

		/// <summary>
		/// Denotes the Windows platform.
		/// </summary>
		Windows,

		/// <summary>
		/// Denotes the Web platform (if webgl or flash).
		/// </summary>
		Web,

		/// <summary>
		/// Denotes the Editor platform (the map of editor really helps when debugging or writing code).
		/// </summary>
		Editor,

		/// <summary>
		/// Denotes the Unknown platform.
		/// 
		/// This is the "default case" handler for unmapped platforms.
		/// </summary>
		Unknown
	};
}
