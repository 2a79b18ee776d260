namespace Wellezo.Payments.IAP 
{
	/// <summary>
	/// Describes the possible environments for which Wellezo IAP can be configured.
	/// </summary>
	public enum Environment
	{
		/// <summary>
		/// Used for integrating and testing during the development phase.
		/// Points at an application version which uses the development IAP keys from the application partner portal
		/// </summary>
		Development,
		
		/// <summary>
		/// Used for testing during end of development phase and testing final versions of backend code.
		/// Points at an application version which uses the staging IAP keys from the application partner portal
		/// </summary>
		Staging,
		
		/// <summary>
		/// Used for smoke testing that the application release went correctly prior to releasing to players.
		/// Points at an application version which uses the production IAP keys from the application partner portal
		/// </summary>
		Smoke,
		
		/// <summary>
		/// Used to represent new apps going out to players.
		/// Points at an application version which uses the production IAP keys from the application partner portal
		/// </summary>
		Production
	}
}
