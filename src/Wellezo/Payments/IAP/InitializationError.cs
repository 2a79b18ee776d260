/*
 * Deprecated initialization failure codes, negative and spaced by one hundred from -1100.
 */
using System;

namespace Wellezo.Payments.IAP
{
    [Obsolete("InitializationError is deprecated.  Initialization is now automatic.")]
    public enum InitializationError
	{
		NullSession = -1100,
		StoreInitializationFailed = -1200,
		FetchProductsFailed = -1300
	}
}
