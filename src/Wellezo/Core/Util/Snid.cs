using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Describes the possible values of the SNID stored in the user's identification data.
	/// 
	/// The SNID affects which registration state gets redirected to when appropriate.
	/// 
	/// DEPRECATED - Use the similar enum in Wellezo.Platform.UserAcquisition instead. Keeping
	/// this around for now (and keeping out of scope) since CSocial depends on it.
	/// </summary>
	public enum Snid
	{
		/// <summary>
		/// Values are stored as acquisition_type and match server values, so never renumber them.
		/// Declaration order does not matter.
		/// </summary>
		Facebook = 1,
		Twitter = 13,
		Wellezo = 18,
		Email = 19,
		GooglePlus = 21,
		GoogleGames = 39, // Google Games aka Google Play Games
		Anonymous = 24,
		WindowsPhone = 33,
		AppleGameCenter = 36,
		Steam = 37,
		AmazonGameCircle = 38,
		EmailLogin = 40,
        /// <summary>
        /// This shares 40 with EmailLogin, so the two compare equal and ToString may return either
        /// name.
        /// </summary>
        WellezoLogin = 40,
		WellezoWithFriends = 104,
		
		/// <summary>
		/// No network: what the services send when there is no session to take a network from.
		/// </summary>
		Invalid = 0,
		
		/// <summary>
		/// The network the track calls name as their override network (overrideSnid); no other value
		/// uses this number.
		/// </summary>
		WEB = 100,
		
		// We keep some old enum values here for backwards compatibility.
		[Obsolete("Use Snid.GooglePlus instead.")]
		GooglePlay = 21, // Google Play is the old name of Google+ (snid 21)
		
		/// <summary>
		/// This is an alias of 21, kept so that older names still compile against the same value.
		/// </summary>
		[Obsolete("Use Snid.GooglePlus instead.")]
		Google = 21,
		
		[Obsolete("Use Snid.AppleGameCenter instead.")]
		GameCenter = 36,
	}
}
