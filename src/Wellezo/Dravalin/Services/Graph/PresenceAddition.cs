using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Whether a player is online, sent along with the graph records when a filter asks for it.
	/// </summary>
	public class PresenceAddition
	{
		public readonly string AppId;
		public readonly Pid PlayerId;
		public readonly PresenceStatus Status;

		public PresenceAddition(string appId, Pid playerId, PresenceStatus status)
		{
			this.AppId = appId;
			this.PlayerId = playerId;
			this.Status = status;
		}
	}
}
