/*
 * Disposable bundle exposing two track services: a TrackServiceBase and a batched
 * BatchedTrackServiceBase.
 */
using System;

namespace Wellezo.Dravalin.Services.Track
{
    public interface ITrackPackage:IDisposable
	{
        //---------------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------------
        TrackServiceBase Service { get; }
        BatchedTrackServiceBase BatchedService { get; }
	}
}
