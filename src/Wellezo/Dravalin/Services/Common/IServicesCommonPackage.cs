/*
 * Disposable bundle exposing the shared services settings and a service client typed as
 * ServiceClientBase.
 */
using System;

namespace Wellezo.Dravalin.Services.Common
{
    public interface IServicesCommonPackage:IDisposable
	{
        //---------------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------------
        ServicesSettings Settings { get; }

        ServiceClientBase Client { get; }
	}
}
