using System;
using System.Collections.Generic;

namespace Wellezo.Internal
{
    // Queue up callbacks, hang on to one queued set action (clobbers over time)

    class GetQueueHelper<T> : IDisposable
    {
        private Queue<Action<bool, T>> _callbacks = new Queue<Action<bool, T>>();
        public Action QueuedSet = null;

        /// <summary>
        /// MinValue lets the first queued set run on the next three-second tick.
        /// </summary>
        public DateTime CooldownExpires = DateTime.MinValue;
        public bool ForceUpdate = false;


        public GetQueueHelper()
        {
            // The subscription lasts until Dispose, so every helper must be disposed to stop its
            // timer handling.
            TormeVexNotifications.PeriodicUpdate3sec += HandlePeriodicUpdate;
        }

        public void Dispose()
        {
            TormeVexNotifications.PeriodicUpdate3sec -= HandlePeriodicUpdate;
        }

        public void UpdateQueue(Action queuedSet, Action<bool, T> callback, T cachedData)
        {
            // Enqueue first, so an eleventh callback makes the oldest one answer early. The queue
            // never holds more than ten after this call.
            _callbacks.Enqueue(callback);

            // Purge older callbacks
            if (_callbacks.Count > 10)
            {
                // Send in cached data, if we have it
                DequeueAndFire(cachedData != null, cachedData);
            }

            // Only the latest set is kept. An earlier one still waiting is replaced and never
            // runs.
            QueuedSet = queuedSet;
        }

        public void PurgeQueue(bool success, T data)
        {
            // Call all callbacks associated with the query, and clear them out as well
            while (_callbacks.Count > 0)
            {
                DequeueAndFire(success, data);
            }
        }

        private void DequeueAndFire(bool success, T data)
        {
            if (_callbacks.Count <= 0)
                return;

            Action<bool, T> callback = _callbacks.Dequeue();
            if (callback != null)
            {
                callback(success, data);
            }
        }

        private void HandlePeriodicUpdate()
        {
            // Fire queued set on a timer every 3 seconds, if we're past our cooldown expires.
            if (QueuedSet != null)
            {
                // ForceUpdate skips the cooldown. It is cleared only once a set actually runs.
                if (SVDateTime.Now >= CooldownExpires || ForceUpdate)
                {
                    QueuedSet();
                    QueuedSet = null;
                    ForceUpdate = false;
                }
            }
        }
    }
}
