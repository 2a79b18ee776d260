namespace Solid.State
{
	/// <summary>
	/// How state instances are created.
	/// </summary>
	public enum StateInstantiationMode
	{
		/// <summary>
		/// Singleton reuses one instance of each state. PerTransition creates a fresh instance for
		/// every transition, so nothing is kept between visits.
		/// </summary>
		Singleton = 0,
		PerTransition = 1
	}
}
