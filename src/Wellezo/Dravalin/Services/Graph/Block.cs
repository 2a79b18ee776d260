/*
 * Holds one blocked player as an app id and player id, and passes the time the block was created
 * to the shared graph record base.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// A player this player has blocked.
	/// </summary>
	public class Block : GraphServiceDataCommon
	{
		public readonly string AppId;
		public readonly Pid PlayerId;

		public Block(string appId, Pid playerId, DateTime created)
			: base(created)
		{
			this.AppId = appId;
			this.PlayerId = playerId;
		}
	}
}
