namespace Wellezo.Core.Util
{
	/// <summary>
	/// ClientId - The client id for the request being made.
	/// </summary>
	public enum ClientId
	{
		/// <summary>
		/// Denotes an unknown platform.
		/// </summary>
		Unknown = -1,
		
		/// <summary>
		/// Denotes Web platform.
		/// </summary>
		Web = 1,
		
		/// <summary>
		/// Denotes iPhone platform.
		/// </summary>
		iPhone = 2,
		
		/// <summary>
		/// Denotes iPad platform.
		/// </summary>
		iPad = 25,
		
		/// <summary>
		/// Denotes Android platform.
		/// </summary>
		AndroidPhone = 3,
		
		/// <summary>
		/// Denotes Android tablet platform.
		/// </summary>
		AndroidTablet = 13,
		
		/// <summary>
		/// Denotes Kindle platform.
		/// </summary>
		Kindle = 24,
		
		/// <summary>
		/// Denotes Windows phone 7+ PC platform.
		/// </summary>
		PC = 273,
		
		/// <summary>
		/// Denotes Apple PC platform.
		/// </summary>
		MAC = 274,
		
		/// <summary>
		/// Denotes Windows phone 8 platform.
		/// </summary>
		WP8 = 26,
		
		/// <summary>
		/// Denotes Windows 8+ Wellezo Metro application platform.
		/// </summary>
		Metro = 27
	}
}
