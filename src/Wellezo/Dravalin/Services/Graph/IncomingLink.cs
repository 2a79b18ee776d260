using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// A link another player made to this player.
	/// </summary>
	public class IncomingLink : GraphServiceDataCommon
	{
		public readonly Pid From;
		public readonly LinkType Type;

		/// <summary>
		/// When this player viewed it; null while unviewed.
		/// </summary>
		public readonly DateTime? Viewed;

		public IncomingLink(Pid from, LinkType type, DateTime created, DateTime? viewed)
			: base(created)
		{
			this.From = from;
			this.Type = type;
			this.Viewed = viewed;
		}
	}
}
