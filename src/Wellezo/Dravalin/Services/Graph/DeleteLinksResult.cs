using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The links deleted, with the name and presence additions asked for.
	/// </summary>
	public class DeleteLinksResult : GraphServiceMultiResultBase<OutgoingLink>
	{
		public DeleteLinksResult(string label, int total, IList<OutgoingLink> hits, ReadOnlyDictionary<Pid, NameAddition> nameAdditions, ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions)
			: base(label, total, hits)
		{
			this.NameAdditions = nameAdditions;
			this.PresenceAdditions = presenceAdditions;
		}

		public DeleteLinksResult(ErrorInfo error)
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
