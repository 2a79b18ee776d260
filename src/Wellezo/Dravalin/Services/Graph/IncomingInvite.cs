using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// An invite another player sent to this player.
	/// </summary>
	public class IncomingInvite : GraphServiceDataCommon
	{
		public readonly Pid From;
		public readonly BondType Type;

		/// <summary>
		/// When this player viewed it; null while unviewed.
		/// </summary>
		public readonly DateTime? Viewed;

		public IncomingInvite(Pid from, BondType type, DateTime created, DateTime? viewed)
			: base(created)
		{
			this.From = from;
			this.Type = type;
			this.Viewed = viewed;
		}
	}
}
