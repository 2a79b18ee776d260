/*
 * Event visibility and the client contract for events, where both fetches report back through a
 * callback with a ResponseStatus.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2,
    }

    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Takes an unsigned step count, so a negative increment cannot be passed.
        /// </summary>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
