/*
 * Platform values; IOS is 0, so default(OS) is IOS.
 */
namespace Wellezo.Payments.IAP
{
	public enum OS
	{
		IOS,
		Android,
		Web,
		Windows,
		Unknown
	}
}
