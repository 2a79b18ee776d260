/*
 * Bundles the incoming and outgoing links from one query with the request label, a total and the
 * name and presence additions keyed by player id. The failure constructor forwards the error to
 * the base result instead.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The links to this player and from this player, with the name and presence additions asked
	/// for.
	/// </summary>
	public class CombinedLinksResult : Result
	{
		/// <summary>
		/// Nothing is checked here: each argument is kept exactly as given, including null lists or
		/// maps.
		/// </summary>
		public CombinedLinksResult(string label, int total, IList<IncomingLink> incomingLinks, IList<OutgoingLink> outgoingLinks, ReadOnlyDictionary<Pid, NameAddition> nameAdditions, ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions)
		{
			this.Label = label;
			this.Total = total;
			this.IncomingLinks = incomingLinks;
			this.OutgoingLinks = outgoingLinks;
			this.NameAdditions = nameAdditions;
			this.PresenceAdditions = presenceAdditions;
		}

		/// <summary>
		/// Only the two link lists are filled in on failure, as empty lists, so iteration needs no
		/// null check; Label is null, Total zero and both addition maps null.
		/// </summary>
		public CombinedLinksResult(ErrorInfo error)
			: base(error)
		{
			this.IncomingLinks = new List<IncomingLink>(0);
			this.OutgoingLinks = new List<OutgoingLink>(0);
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public IList<IncomingLink> IncomingLinks { get; private set; }

		public IList<OutgoingLink> OutgoingLinks { get; private set; }

		public ReadOnlyDictionary<Pid, NameAddition> NameAdditions { get; private set; }

		public ReadOnlyDictionary<Pid, PresenceAddition> PresenceAdditions { get; private set; }
	}
}
