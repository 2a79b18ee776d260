namespace Wellezo.Core.UnityUtil
{
	/// <summary>
	/// Platform - summary
	/// </summary>
	public enum Platform
	{
		/// <summary>
		/// The implicit values run from 0 to 6 in declaration order, so inserting a member shifts
		/// every later value.
		/// </summary>
		iOS = 0,
		Android,
		Amazon,
		Windows,
		Web,
		Editor,
		Unknown
	}
}
