/*
 * Deprecated disposable bundle exposing the coroutine-based purchase interface and its
 * InAppPurchaseSettings.
 */
using System;

namespace Wellezo.Payments.IAP
{
	[Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchasePackageBase instead.")]
	public interface IInAppPurchasePackage:IDisposable
	{
		IInAppPurchase InAppPurchase { get; }

		InAppPurchaseSettings Settings { get; }
	}
}
