namespace Wellezo.Core.UnityUtil
{
	/// <summary>
	/// FormFactor - summary
	/// </summary>
	public enum FormFactor
	{
		/// <summary>
		/// Tablet is zero, so an unset value reads as Tablet. Other FormFactor enums number their
		/// members differently.
		/// </summary>
		Tablet = 0,
		Phone = 1
	}
}
