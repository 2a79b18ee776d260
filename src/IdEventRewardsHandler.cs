/*
 * Delegate passing an id, an event id and rewards keyed by string.
 */
using System.Collections.Generic;

public delegate void IdEventRewardsHandler(string id, string eventId, Dictionary<string,int> rewards);
