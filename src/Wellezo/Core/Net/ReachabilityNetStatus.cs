/*
 * Derives online status from the platform's reachability value, read through a supplied function,
 * without any network traffic. Each periodic check reads the value and stores it through the
 * Reachability setter. The setter updates IsOnline, and so the base events, then compares the old
 * and new values to raise at most one of LostReachability, GainedLocalAreaNet or
 * GainedCarrierDataNet. The monitoring flag mirrors whether the periodic check is running, and it
 * decides whether GetLatestOnlineStatus reads the function or returns the cached status.
 */
using System;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.Tasks;

namespace Wellezo.Core.Net
{
    public class ReachabilityNetStatus : NetStatusBase
    {
        private readonly Func<UnityEngine.NetworkReachability> internetReachabilityFunc;
        private UnityEngine.NetworkReachability reachability;
        private bool monitoring;

        public ReachabilityNetStatus(Func<UnityEngine.NetworkReachability> internetReachabilityFunc, NetSettings settings,
                ThreadDispatcherBase threadDispatcher = null)
            : base(settings, threadDispatcher)
        {
            this.internetReachabilityFunc = internetReachabilityFunc;
        }

        public event EventHandler LostReachability;
        public event EventHandler GainedCarrierDataNet;
        public event EventHandler GainedLocalAreaNet;

        // does not go across the network..
        public UnityEngine.NetworkReachability Reachability
        {
            get
            {
                return reachability;
            }
            private set
            {
                UnityEngine.NetworkReachability oldReachability = reachability;
                reachability = value;
                // IsOnline is written on every check, so ConnectionUpdated fires each period even
                // when nothing changed. The transition events fire only on a change.
                IsOnline = Reachability != UnityEngine.NetworkReachability.NotReachable;
                FireReachabilityEvent(oldReachability);
            }
        }

        public bool GetLatestOnlineStatus()
        {
            if (!monitoring)
            {
                // When the periodic check is not running the cached value may be stale, so the
                // function is read directly. This updates IsOnline but not Reachability, so no
                // reachability event fires.
                IsOnline = (internetReachabilityFunc() != UnityEngine.NetworkReachability.NotReachable);
            }
            return IsOnline;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The monitoring flag turns a repeated start into a no-op before it reaches the base
        /// class; StopPeriodicCheck does the same for a repeated stop.
        /// </summary>
        public override void StartPeriodicCheck()
        {
            if (monitoring)
            {
                return;
            }
            monitoring = true;
            base.StartPeriodicCheck();
        }

        public override void StopPeriodicCheck()
        {
            if (!monitoring)
            {
                return;
            }
            monitoring = false;
            base.StopPeriodicCheck();
        }

        protected override Task ActiveCheck()
        {
            // The value is read and applied synchronously. The completed task lets the base loop
            // go straight to its delay.
            Reachability = internetReachabilityFunc();
            return Task.FromResult(true);
        }

        private void FireReachabilityEvent(UnityEngine.NetworkReachability oldReachability)
        {
            bool reachable = (oldReachability != UnityEngine.NetworkReachability.NotReachable);
            // The wifi flag is true when the old state was unreachable or carrier data, so a move
            // to a local area network counts as a gain. Example: carrier to LAN raises
            // GainedLocalAreaNet, while LAN to LAN raises nothing.
            bool wifi = (!reachable || oldReachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork);
            bool mobile = (!reachable || oldReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork);

            // The branches are exclusive, so one change raises at most one reachability event, and
            // none if that event has no handlers.
            if (reachable && Reachability == UnityEngine.NetworkReachability.NotReachable && LostReachability != null)
            {
                LostReachability(this, EventArgs.Empty);
            }
            else if (wifi && Reachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork && GainedLocalAreaNet != null)
            {
                GainedLocalAreaNet(this, EventArgs.Empty);
            }
            else if (mobile && Reachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork && GainedCarrierDataNet != null)
            {
                GainedCarrierDataNet(this, EventArgs.Empty);
            }
        }
    }
}
