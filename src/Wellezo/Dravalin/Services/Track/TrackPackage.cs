/*
 * Wires up tracking. A JSON track service built on the shared client is the raw sender, and a
 * batched service sits in front of it with two file-backed queues, one for normal calls and one
 * for high-priority calls. Each call is routed by IsHighPriorityTrackCall, which matches on its
 * type name. Service hands out the batched service, so callers get batching by default while
 * RawService stays reachable for direct sends. Dispose tears down the batched service.
 */
using System.IO;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Core.ZLogger;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Track package.
	/// </summary>
	public class TrackPackage : TrackPackageBase
    {
        #region Member Variables

        TrackServiceBase service;
        BatchedTrackServiceBase batchedService;

        public TrackServiceBase RawService { get; private set; }

        public BatchedTrackSettings BatchedTrackSettings { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Intializes Track
        /// </summary>
        /// <param name="servicesCommon">Services common.</param>
        /// <param name="heartBeat">Heart beat.</param>
        /// <param name="prefs">Prefs.</param>
        /// <param name="net">Net.</param>
        /// <param name="deviceInfoDetector">Device info detector.</param>
        /// <param name="storagePath">Storage path for file-based storage of tracking calls.</param>
        /// <param name="batchedTrackSettings">Batched track settings.</param>
        public TrackPackage(IServicesCommonPackage servicesCommon, IHeartBeat heartBeat, INetPackage net, IDeviceInfoDetector deviceInfoDetector, IThreadDispatcher threadDispatcher, PreferencesBase prefs, string storagePath, BatchedTrackSettings batchedTrackSettings = null) {
            this.RawService = new TrackServiceJson(servicesCommon.Client, deviceInfoDetector);

            if(batchedTrackSettings == null)
            {
                // Defaults used when no settings are given. The two BatcherSettings differ only in
                // their first and last arguments: 2000 versus 10000, and 0 versus 5.
                var highPriority = new BatcherSettings(2000, 1, 1000 /* milliseconds */, 5, 0);
                var normalPriority = new BatcherSettings(10000, 1, 1000 /* milliseconds */, 5, 5);
                this.BatchedTrackSettings = new BatchedTrackSettings(highPriority, normalPriority, 100, 50000, 50000, 60000);
            }
            else
            {
                this.BatchedTrackSettings = batchedTrackSettings;
            }

            // Each queue gets its own directory under storagePath and its own settings. Both
            // rebuild stored calls with the raw service's factory, so calls read back from disk
            // match the format that service writes.
            var normalPriorityStorage = new FileTrackStorage(threadDispatcher, this.RawService.GetTrackCallFactory(), Path.Combine(storagePath, "trackCallsNormal"),
                this.BatchedTrackSettings.NormalPrioritySettings);
            var highPriorityStorage = new FileTrackStorage(threadDispatcher, this.RawService.GetTrackCallFactory(), Path.Combine(storagePath, "trackCallsHigh"),
                this.BatchedTrackSettings.HighPrioritySettings);

            this.batchedService = new BatchedTrackService(this.RawService, servicesCommon.Client, net.NetStatus, heartBeat, this.BatchedTrackSettings, normalPriorityStorage, highPriorityStorage, this.IsHighPriorityTrackCall);
            // Service returns the batched service, not RawService, so tracking done through
            // Service is queued and sent in batches.
            this.service = this.BatchedService;
        }

        #endregion

        #region TrackPackageBase
        public override TrackServiceBase Service
        {
            get
            {
                return this.service;
            }
        }

        public override BatchedTrackServiceBase BatchedService
        {
            get { return batchedService; }
        }
        
        #endregion

        /// <summary>
        /// Case-sensitive match on the type name the factory sets. Any name not listed, including
        /// "preInstall" and "preinstallSendkey", falls to the normal queue.
        /// </summary>
        bool IsHighPriorityTrackCall(ITrackCall trackCall)
        {
            switch(trackCall.TrackType)
            {
                case "language":
                case "session":
                case "install":
                case "installSendKey":
                case "uninstall":
                case "milestone":
                case "level":
                case "economy":
                case "payment":
                case "socialNetworkTransition":
                case "demographic":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the batched service is disposed here; RawService and the two storages are not
        /// disposed directly.
        /// </summary>
        public override void Dispose()
        {
            this.BatchedService.Dispose();
        }
    }
}
