/*
 * Holds the shared online, offline and lag state that concrete network status classes feed, and
 * turns changes in it into events and awaitable tasks. Subclasses supply ActiveCheck, which a
 * self-rescheduling loop runs with PeriodicCheckDelayTimeSpan between runs. Requests in flight
 * report through NotifyRequestStarted, NotifyRequestSuccess and NotifyRequestError. Every write to
 * IsOnline raises ConnectionUpdated, raises FirstCheckPerformed once, and raises WentOnline or
 * WentOffline plus StatusChanged only on a real transition. WaitUntilOnline, WaitForFirstCheck and
 * the Run/After helpers build on those events with one-shot listeners.
 */
using System;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    public abstract class NetStatusBase : INetStatus
    {
        protected readonly NetSettings settings;
        protected readonly ThreadDispatcherBase threadDispatcher;
        private bool online;
        private bool firstCheckPerformed;
        /// <summary>
        /// Absolute time, in TimeUtil.CurrentTime units, after which the tracked request counts as
        /// lagging.
        /// </summary>
        private float lagTime;
        /// <summary>
        /// True from the first NotifyRequestStarted until the next success or error. While it is
        /// set, later starts do not move lagTime.
        /// </summary>
        private bool checkingRequest;
        /// <summary>
        /// Set by NotifyRequestSuccess when the finished request ran past lagTime, and kept until
        /// the next success or error.
        /// </summary>
        private bool lagging;
        /// <summary>
        /// Guards the periodic loop. Start launches the loop only when it is not running, and Stop
        /// makes the pending callback end the chain instead of scheduling another check.
        /// </summary>
        private bool periodicCheckRunning;
        protected bool disposed;

        public NetStatusBase(NetSettings settings, ThreadDispatcherBase threadDispatcher = null)
        {
            checkingRequest = false;
            this.settings = settings;
            this.threadDispatcher = threadDispatcher;
        }

        public event EventHandler WentOnline;
        public event EventHandler WentOffline;
        public event EventHandler StatusChanged;

        // This event is fired the first time the periodic network check is performed.
        public event EventHandler FirstCheckPerformed;

        // This event is fired when a connection update of any type is received.
        public event EventHandler ConnectionUpdated;
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only stops the periodic loop; event subscribers are not cleared.
            if (disposing && !disposed)
            {
                StopPeriodicCheck();
            }
            disposed = true;
        }

        protected abstract Task ActiveCheck();

        public virtual void StartPeriodicCheck()
        {
            if (!periodicCheckRunning)
            {
                periodicCheckRunning = true;
                PeriodicCheck();
            }
        }

        public virtual void StopPeriodicCheck()
        {
            periodicCheckRunning = false;
        }

        public virtual bool IsOnline
        {
            get
            {
                return online;
            }
            set
            {
                // The online field starts false, so the first write of true raises WentOnline,
                // while a first write of false raises no transition events.
                bool oldValue = online;
                online = value;
                bool performedOnceAlready = firstCheckPerformed;
                firstCheckPerformed = true;

                // Throw the ConnectionUpdated event.
                if (ConnectionUpdated != null)
                {
                    ConnectionUpdated(this, EventArgs.Empty);
                }

                // Throw the FirstCheckPerformed event.
                if (!performedOnceAlready)
                {
                    if (FirstCheckPerformed != null)
                    {
                        FirstCheckPerformed(this, EventArgs.Empty);
                    }
                }

                if (oldValue && !online)
                {
                    // Went from online to offline
                    if (WentOffline != null)
                    {
                        WentOffline(this, EventArgs.Empty);
                    }
                    if (StatusChanged != null)
                    {
                        StatusChanged(this, EventArgs.Empty);
                    }
                }
                else if (!oldValue && online)
                {
                    // Went from offline to online
                    if (WentOnline != null)
                    {
                        WentOnline(this, EventArgs.Empty);
                    }
                    if (StatusChanged != null)
                    {
                        StatusChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public virtual bool IsLagging
        {
            get
            {
                // The status is lagging when the tracked request has passed its deadline, or when
                // the last completed one did. Example: timeout 10 s and LagSignalThresholdFraction
                // 0.5, started at time 100, give lagTime 105, so IsLagging turns true at 105 while
                // the request is still pending.
                return (checkingRequest && TimeUtil.CurrentTime >= lagTime) || lagging;
            }
        }

        public Task WaitUntilOnline()
        {
            TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();

            if (IsOnline)
            {
                src.SetResult(true);
            }
            else
            {
                EventHandler listener = null;

                // The listener removes itself before completing the task, so it runs at most once
                // and is not kept after going online.
                listener = (sender, args) =>
                    {
                        WentOnline -= listener;
                        src.SetResult(true);
                    };

                WentOnline += listener;
            }
            return src.Task;
        }

        public Task RunWhenOnline(Action<bool> action, float timeout = 0)
        {
            return RunWhenOnline(action, TimeSpan.FromSeconds(timeout));
        }

        public Task RunWhenOnline(Action<bool> action, TimeSpan timeout)
        {
            // The action gets true when the status went online within the timeout, and false when
            // the wait timed out.
            return WaitUntilOnline().CallbackWithTimeout((task, timedOut) =>
            {
                action(!timedOut);
            }, timeout, threadDispatcher);
        }

        public Task WaitForFirstCheck()
        {
            TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();

            if (firstCheckPerformed)
            {
                src.SetResult(true); 
            }
            else
            {
                EventHandler listener = null;

                listener = (sender, args) =>
                    {
                        FirstCheckPerformed -= listener;
                        src.SetResult(true);
                    };

                FirstCheckPerformed += listener;
            }
            return src.Task;
        }

        public void AfterFirstCheckPerformed(Action<bool> action)
        {
            if (firstCheckPerformed)
            {
                // Runs synchronously if the first check already happened. Otherwise it runs later
                // and gets the online value at that moment.
                action(IsOnline);
            }
            else
            {
                WaitForFirstCheck().Callback(task =>
                {
                    action(IsOnline);
                });
            }
        }

        public virtual void NotifyRequestStarted(float timeout)
        {
            NotifyRequestStarted(TimeSpan.FromSeconds(timeout));
        }

        public virtual void NotifyRequestStarted(TimeSpan timeout)
        {
            if (!checkingRequest)
            {
                // The deadline is now plus a fraction of the request timeout; IsLagging has a
                // worked example.
                lagTime = TimeUtil.CurrentTime + (float) timeout.TotalSeconds * settings.LagSignalThresholdFraction;
                checkingRequest = true;
            }
        }

        public virtual void NotifyRequestSuccess()
        {
            // reset/clear stuff
            IsOnline = true;
            // A success that arrives after the deadline leaves IsLagging true until the next
            // success or error.
            lagging = TimeUtil.CurrentTime >= lagTime;
            checkingRequest = false;
        }

        public virtual void NotifyRequestError()
        {
            // An error also clears the lag state, so IsLagging is false right after going offline.
            IsOnline = false;
            lagging = false;
            checkingRequest = false;
        }

        private void PeriodicCheck()
        {
            if (!periodicCheckRunning)
            {
                return;
            }

            // The next check is scheduled only after ActiveCheck's task finishes and the delay
            // passes, so checks in one chain never overlap. The flag is tested again because Stop
            // may have been called while the check ran.
            ActiveCheck().Callback(task =>
                {
                    if (periodicCheckRunning)
                    {
                        TaskUtil.Delay(settings.PeriodicCheckDelayTimeSpan, threadDispatcher).Callback(task2 =>
                        {
                            PeriodicCheck();
                        });
                    }
                });
        }
    }
}
