/*
 * Abstract base for one tracking backend. Initialize stores the shared options and then runs the
 * derived InitializeInternal, while events and app pause and resume calls go to abstract members
 * that each backend supplies.
 */
using System.Collections.Generic;

namespace Wellezo.Metrics.UserAcquisition
{
    public abstract class TrackerBase
    {
        protected bool initialized = false;
        protected InitializationOptions initOptions;

        protected TrackerBase()
        {
        }

        /// <summary>
        /// The options are stored before InitializeInternal runs, so the derived setup can read
        /// them.
        /// </summary>
        public bool Initialize(InitializationOptions initOptions)
        {
            this.initOptions = initOptions;
            return InitializeInternal();
        }

        /// <summary>
        /// Returns false when IsEnabled is false; otherwise it clears initialized. The base never
        /// sets initialized to true, so unless a derived class sets it or overrides IsEnabled, this
        /// returns false.
        /// </summary>
        public virtual bool TearDown()
        {
            if(!IsEnabled)
                return false;
            initialized = false;
            return true;
        }

        #region Derivable Methods

        public virtual bool IsEnabled
        {
            get { return initialized; }
        }

        /// <summary>
        /// By default any event name is accepted; a backend overrides this to reject names it
        /// cannot track.
        /// </summary>
        public virtual bool HasCustomEventDefinition(string eventName)
        {
            return true;
        }
        #endregion

        #region Abstract methods

        protected abstract bool InitializeInternal();

        public abstract void OnApplicationPaused();
        public abstract void OnApplicationResumed();

        public abstract bool TrackEvent(string eventName, string currencyCode, double revenue, TransactionInfo transactionInfo, IEnumerable<KeyValuePair<string, string>> parameters);
        #endregion
    }
}
