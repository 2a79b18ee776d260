using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// A bond (e.g. a friendship) this player has with another player.
	/// </summary>
	public class Bond : GraphServiceDataCommon
	{
		public readonly Pid With;
		public readonly BondType Type;

		/// <summary>
		/// When this player viewed it; null while unviewed.
		/// </summary>
		public readonly DateTime? Viewed;

		public Bond(Pid with, BondType type, DateTime bonded, DateTime? viewed)
			: base(bonded)
		{
			this.With = with;
			this.Type = type;
			this.Viewed = viewed;
		}
	}
}
