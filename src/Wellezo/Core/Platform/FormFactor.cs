namespace Wellezo.Core.Platform
{
	/// <summary>
	/// The expected physical usage patterns for a device.
	/// </summary>
	public enum FormFactor
	{
	    /// <summary>
		/// No form factor was detected.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Denotes a tablet based system.
		/// </summary>
		Tablet = 1,

		/// <summary>
		/// Denotes a phone based system.
		/// </summary>
		Phone = 2,
		
		/// <summary>
		/// Denotes a desktop or other non-tablet/non-phone system.
		/// </summary>
		Desktop = 3
	}
}
