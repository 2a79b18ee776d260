/*
 * Store values; Apple is 0, so default(Store) is Apple.
 */
namespace Wellezo.Payments.IAP
{
	public enum Store
	{
		Apple,
		GooglePlay,
		Amazon,
		Facebook,
		Microsoft,
		Simulator
	}
}
