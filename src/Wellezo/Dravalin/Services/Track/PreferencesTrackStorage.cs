using System;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;

namespace Wellezo.Dravalin.Services.Track {
    /// <summary>
    /// Store track calls in Preferences.
    /// </summary>
    public class PreferencesTrackStorage : IBatchedTrackStorage, IDisposable {
        #region Member Variables

        /// <summary>
        /// Storage layout per batch id N: key prefix+N holds newline-separated "data,type" lines,
        /// and key prefix+N+"-count" holds the number of lines stored.
        /// </summary>
        readonly PreferencesBase prefs;
        readonly ITrackCallFactory trackCallFactory;
        readonly BatcherSettings batcherSettings;

        /// <summary>
        /// Ranges from 0 to MaxConcurrentBatches inclusive and wraps back to 0 in BeginBatch.
        /// </summary>
        int currentBatchId = 0;

        const string PrefsPrefix = "PreferencesTrackStorage-";
        const string PrefsMaxBatchIdKey = PrefsPrefix + "MaxBatchId";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Wellezo.Dravalin.Services.Track.PreferencesTrackStorage"/> class.
        /// </summary>
        /// <param name="prefs">Prefs.</param>
        /// <param name="trackCallFactory">Track call factory.</param>
        /// <param name="batcherSettings">Batcher settings.</param>
        public PreferencesTrackStorage(PreferencesBase prefs, ITrackCallFactory trackCallFactory, BatcherSettings batcherSettings) {
            this.prefs = prefs;
            this.trackCallFactory = trackCallFactory;
            currentBatchId = 0;

            this.batcherSettings = batcherSettings;
            // The default cap is overwritten by any caller setting the property after
            // construction.
            this.MaxCallsPerBatch = 2000;
            this.SavePreferences = true;
        }

        #endregion

        #region IBatchedTrackStorage

        /// <summary>
        /// Event fired when track calls are loaded from storage.
        /// </summary>
        public event EventHandler<TrackCallEventArgs> OnTrackCallsLoaded;

        /// <summary>
        /// Gets or sets the maximum number of calls per batch.
        /// </summary>
        /// <value>The maximum calls per batch.</value>
        public int MaxCallsPerBatch {
            get; set;
        }

        public bool SavePreferences {
            get; set;
        }

	        #endregion

	        #region IDisposable
	
	        /// <summary>
	        /// Gets a value indicating whether this <see cref="Wellezo.Dravalin.Services.Track.PreferencesTrackStorage"/> is disposed.
	        /// </summary>
	        /// <value><c>true</c> if is disposed; otherwise, <c>false</c>.</value>
	        public bool IsDisposed { get { return disposed; } }
	        bool disposed = false;
	
	        /// <summary>
	        /// Releases all unmanaged resources used by this instance.
	        /// </summary>
	        public void Dispose() {
	            if (!disposed) {
	                this.Dispose(true);
	                GC.SuppressFinalize(this);
	                disposed = true;
	            }
	        }
	
	        /// <summary>
	        /// Releases all unmanaged resources used by this instance.
	        /// </summary>
	        /// <param name="disposing">If set to <c>true</c> disposing.</param>
	        protected virtual void Dispose(bool disposing) {
	            if (disposing) {
	                if (this.SavePreferences) {
	                    this.prefs.Save();
	                }
	            }
	        }

	        #endregion
	
	        /// <summary>
	        /// Init this instance loading from stored batches.
	        /// </summary>
	        public void Init() {
	            // Load the call batches from prefs.
	            int maxBatchId = this.prefs.GetInt(PrefsMaxBatchIdKey, this.batcherSettings.MaxConcurrentBatches);
	            // Scans every id up to the stored maximum, which defaults to MaxConcurrentBatches
	            // when no maximum was saved, so batches left from an earlier run are replayed.
	            // Missing or empty keys are skipped.
	            for (int batchId = 0; batchId <= maxBatchId; batchId++) {
	                string batchStr = this.prefs.GetString(PrefsPrefix + batchId, null);
	                if (!string.IsNullOrEmpty(batchStr)) {
	                    string[] calls = batchStr.Split('\n');
	                    foreach (string callStr in calls) {
	                        try {
	                            // Splits on the last comma, because the serialized data may itself
	                            // contain commas while the type never does. A line with no comma
	                            // gives -1, Substring throws, and only that line is logged and
	                            // dropped.
	                            int lastSeparatorIndex = callStr.LastIndexOf(',');
	                            string data = callStr.Substring(0, lastSeparatorIndex);
	                            string trackType = callStr.Substring(lastSeparatorIndex + 1);
	
	                            ITrackCall call = trackCallFactory.FromString(data, trackType);
	                            if (this.OnTrackCallsLoaded != null) {
	                                this.OnTrackCallsLoaded(this, new TrackCallEventArgs(call));
	                            }
	                        } catch (Exception e) {
	                            Log<PreferencesTrackStorage>.Error(e, "Error deserializing track call from preferences.  String: {0}", callStr);
	                        }
	                    }
	                }
	            }
	        }
	
	        #region ITrackStorage
	
	        /// <summary>
	        /// Store the specified trackCall.
	        /// </summary>
	        /// <param name="trackCall">Track call.</param>
	        public void Store(ITrackCall trackCall) {
	            try {
	                // The type is appended after a comma so Init can split it back off with
	                // LastIndexOf.
	                string trackCallStr = trackCall.SerializeData() + "," + trackCall.TrackType;
	
	                // A missing count key reads as 0, so the batch value is overwritten rather
	                // than appended to. This is why BeginBatch deletes the next batch's count.
	                int batchCount = this.prefs.GetInt(PrefsPrefix + this.currentBatchId + "-count", 0);
	                // Add to current batch.
	                if (batchCount == 0) {
	                    this.prefs.SetString(PrefsPrefix + this.currentBatchId, trackCallStr);
	                } else {
	                    string batchStr = this.prefs.GetString(PrefsPrefix + this.currentBatchId, string.Empty);
	                    // If we're over the batch limit, remove a call so there is room.
	                    if (batchCount >= this.MaxCallsPerBatch) {
	                        // Once full, the oldest line is dropped for each new one, so a batch
	                        // keeps the newest calls. The count still increments past
	                        // MaxCallsPerBatch, so the count can exceed the number of lines held.
	                        batchStr = batchStr.Substring(batchStr.IndexOf('\n') + 1) + '\n' + trackCallStr;
	                    } else {
	                        batchStr = batchStr + '\n' + trackCallStr;
	                    }
	                    this.prefs.SetString(PrefsPrefix + this.currentBatchId, batchStr);
	                }
	                batchCount++;
	                this.prefs.SetInt(PrefsPrefix + this.currentBatchId + "-count", batchCount);
	
	                // Only raises the stored maximum, so Init always scans at least every id ever
	                // written.
	                int maxBatch = this.prefs.GetInt(PrefsMaxBatchIdKey, 0);
	                if (this.currentBatchId > maxBatch) {
	                    this.prefs.SetInt(PrefsMaxBatchIdKey, this.currentBatchId);
	                }
	
	                if (this.SavePreferences) {
	                    this.prefs.Save();
	                }
	            } catch (Exception e) {
	                Log<PreferencesTrackStorage>.Error(e, "Error saving tracking call to preferences: {0}", trackCall);
	            }
	        }
	
	        #endregion
	
	        #region IBatchedTrackStorage
	
	        /// <summary>
	        /// Begins the batch.
	        /// </summary>
	        /// <returns>The batch.</returns>
	        public int BeginBatch() {
	            // Returns the id being closed, and later stores go to the next id. With
	            // MaxConcurrentBatches = 5 the ids cycle 0,1,…,5,0.
	            int batchId = this.currentBatchId;
	            this.currentBatchId++;
	            if (this.currentBatchId > this.batcherSettings.MaxConcurrentBatches) {
	                this.currentBatchId = 0;
	            }
	            // Clears only the count of the batch about to be written. Its old string stays in
	            // place until the first Store overwrites it.
	            this.prefs.DeleteKey(PrefsPrefix + this.currentBatchId + "-count");
	            return batchId;
	        }
	
	        /// <summary>
	        /// Ends the batch removing it from storage.
	        /// </summary>
	        /// <param name="batchId">Batch identifier.</param>
	        public void EndBatch(int batchId) {
	            try {
	                // Deletes both keys so Init does not replay calls from a batch that has
	                // already ended.
	                this.prefs.DeleteKey(PrefsPrefix + batchId);
	                this.prefs.DeleteKey(PrefsPrefix + batchId + "-count");
	
	                if (this.SavePreferences) {
	                    this.prefs.Save();
	                }
	            } catch (Exception e) {
	                Log<PreferencesTrackStorage>.Error(e, "Error deleting batch ID {0}.", batchId);
	            }
	        }
	
	        #endregion
	    }
	}
