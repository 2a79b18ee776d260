/*
 * Abstract base that requires a package to expose its purchaser and settings and to implement
 * Dispose.
 */
using System;

namespace Wellezo.Payments.IAP
{
    public abstract class InAppPurchasePackageBase: IDisposable
    {
        public abstract InAppPurchaserBase InAppPurchaser { get; protected set; }

        public abstract InAppPurchaseSettings Settings { get; protected set; }

        public abstract void Dispose();
    }
}
