/*
 * Bundles the incoming and outgoing invites from one query with the request label, a total and the
 * name and presence additions, which are keyed by player id. One constructor takes all of these
 * for a success; the other forwards an error to the base result.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The invites to this player and from this player, with the name and presence additions asked
	/// for.
	/// </summary>
	public class CombinedInvitesResult : Result
	{
		/// <summary>
		/// Values are stored as passed, with no checks, so a null list or map given here stays
		/// null.
		/// </summary>
		public CombinedInvitesResult(string label, int total, IList<IncomingInvite> incomingInvites, IList<OutgoingInvite> outgoingInvites, ReadOnlyDictionary<Pid, NameAddition> nameAdditions, ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions)
		{
			this.Label = label;
			this.Total = total;
			this.IncomingInvites = incomingInvites;
			this.OutgoingInvites = outgoingInvites;
			this.NameAdditions = nameAdditions;
			this.PresenceAdditions = presenceAdditions;
		}

		/// <summary>
		/// On failure both invite lists become empty lists that callers can iterate safely, while
		/// Label stays null, Total zero and both addition maps null.
		/// </summary>
		public CombinedInvitesResult(ErrorInfo error)
			: base(error)
		{
			this.IncomingInvites = new List<IncomingInvite>(0);
			this.OutgoingInvites = new List<OutgoingInvite>(0);
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public IList<IncomingInvite> IncomingInvites { get; private set; }

		public IList<OutgoingInvite> OutgoingInvites { get; private set; }

		public ReadOnlyDictionary<Pid, NameAddition> NameAdditions { get; private set; }

		public ReadOnlyDictionary<Pid, PresenceAddition> PresenceAdditions { get; private set; }
	}
}
