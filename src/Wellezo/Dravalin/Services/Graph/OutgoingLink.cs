using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// A link this player made to another player.
	/// </summary>
	public class OutgoingLink : GraphServiceDataCommon
	{
		public readonly Pid To;
		public readonly LinkType Type;

		public OutgoingLink(Pid to, LinkType type, DateTime created)
			: base(created)
		{
			this.To = to;
			this.Type = type;
		}
	}
}
