using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// One player in a request that names players (e.g. blocking).
	/// </summary>
	public class BasicPlayerRequestObject
	{
		public readonly string AppId;
		public readonly Pid PlayerId;

		public BasicPlayerRequestObject(string appId, Pid playerId)
		{
			this.AppId = appId;
			this.PlayerId = playerId;
		}
	}
}
