namespace Wellezo.Payments.IAP 
{
	/// <summary>
	/// "E6" GENERIC [NON-GAME] CCS ENUMS.
	/// 
	/// GENERIC means we want to be able to share these enums with apps that don't have CCS.
	/// We need an overridden version of their method so we can provide a CCS reference
	/// and they can extend it further... or call the original.
	/// 
	/// form factor - Can we differentiate between a tablet and a phone?
	/// </summary>
	public enum FormFactor
	{ 
		/// <summary>
		/// Phone is zero here, while the Platform FormFactor uses zero for Unknown. Convert between
		/// them by name, not by number.
		/// </summary>
		Phone, 
		Tablet, 
		Universal, 
		Unknown
	}
}
