using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// An invite this player sent to another player.
	/// </summary>
	public class OutgoingInvite : GraphServiceDataCommon
	{
		public readonly Pid To;
		public readonly BondType Type;

		public OutgoingInvite(Pid to, BondType type, DateTime created)
			: base(created)
		{
			this.To = to;
			this.Type = type;
		}
	}
}
