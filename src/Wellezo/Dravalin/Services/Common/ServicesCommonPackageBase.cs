/*
 * Abstract package contract that exposes shared service settings and a ServiceClientBase client
 * and requires Dispose; it holds no state itself.
 */
using System;
using Wellezo.Core.Platform;

namespace Wellezo.Dravalin.Services.Common
{
    public abstract class ServicesCommonPackageBase : IServicesCommonPackage, IDisposable
    {
        #region Public Members

        public abstract ServicesSettings Settings { get; }
        public abstract ServiceClientBase Client { get; }

        #endregion //Public Members

        #region Disposable

        public abstract void Dispose();

        #endregion //Disposable
    }
}
