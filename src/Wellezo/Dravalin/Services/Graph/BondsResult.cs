using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The bonds asked for, with the name and presence additions asked for.
	/// </summary>
	public class BondsResult : GraphServiceMultiResultBase<Bond>
	{
		public BondsResult(string label, int total, IList<Bond> hits, ReadOnlyDictionary<Pid, NameAddition> nameAdditions, ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions)
			: base(label, total, hits)
		{
			this.NameAdditions = nameAdditions;
			this.PresenceAdditions = presenceAdditions;
		}

		public BondsResult(ErrorInfo error)
			: base(error)
		{
		}

		/// <summary>
		/// Null when the filter asked for no additions.
		/// </summary>
		public ReadOnlyDictionary<Pid, NameAddition> NameAdditions { get; private set; }

		public ReadOnlyDictionary<Pid, PresenceAddition> PresenceAdditions { get; private set; }
	}
}
