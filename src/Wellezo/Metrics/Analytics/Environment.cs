using System;

namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// Describes the possible environment types.  It is highly recommended that
	/// client side games use the Live or Test environments only and leave the
	/// Soak environment in tact for future use.
	/// </summary>
	public enum Environment
	{
		/// <summary>
		/// Used for all new app development.
		/// 
		/// Data sent to this environment goes through communications channels with Wellezo marked as 
		/// 'Development Confidential' and goes through a specific instance of Applications designated for DEV only.
		/// </summary>
		Development,
		
		/// <summary>
		/// Used for all pre-release QA testing.
		/// 
		/// Data sent to this environment goes through communications channels with Wellezo marked as 'Client Confidential'
		/// and goes through a specific instance of Applications designated for QA only.
		/// </summary>
		Sandbox,
		
		/// <summary>
		/// Used for post-release production environment.
		/// 
		/// Data sent to this environment goes through channels marked as 'Production' and goes through a specific 
		/// instance of Applications designated for production only.
		/// </summary>
		Production
	}
}
