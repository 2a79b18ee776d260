using System;

namespace Wellezo.Metrics.UserAcquisition
{
	/// <summary>
	/// Describes the possible values that can be used during an
	/// UpdateRegistrationMethod call when a user has upgraded to a registered state.
	/// 
	/// IMPORTANT: MUST AGREE WITH SERVER VERSION.
	/// </summary>
	public enum RegistrationMethod
	{
		/// <summary>
		/// The numbers match Snid for the same networks and must agree with the server, so never
		/// renumber them.
		/// </summary>
		Facebook = 1,
		Twitter = 13,
		Wellezo = 18,
		Email = 19,
		GooglePlay = 21,
		Anonymous = 24,
		WindowsPhone = 33,
		AppleGameCenter = 36,
		Steam = 37,
		AmazonGameCircle = 38,
		WellezoWithFriends = 104,

		// We keep some old enum values here for backwards compatibility.
		[Obsolete("Use Snid.GooglePlay instead.")]
		Google = 21,
		
		[Obsolete("Use Snid.AppleGameCenter instead.")]
		GameCenter = 36,
	}
}
