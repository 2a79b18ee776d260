/*
 * Carries the blocked players a query returned, keyed by player id, with the request label, a
 * total and the name and presence additions asked for. The error constructor forwards the error to
 * the base result.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Blocked players by player id, with the name and presence additions asked for.
	/// </summary>
	public class BlockDataResult : Result
	{
		public BlockDataResult(string label, int total, ReadOnlyDictionary<Pid, Block> hits, ReadOnlyDictionary<Pid, NameAddition> nameAdditions, ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions)
		{
			this.Label = label;
			this.Total = total;
			this.Hits = hits;
			this.NameAdditions = nameAdditions;
			this.PresenceAdditions = presenceAdditions;
		}

		public BlockDataResult(ErrorInfo error)
			: base(error)
		{
			// On failure Hits is still set, to an empty map, so readers can enumerate it without a
			// null check; Label stays null, Total zero and both addition maps null.
			this.Hits = new ReadOnlyDictionary<Pid, Block>(new Dictionary<Pid, Block>(0));
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public ReadOnlyDictionary<Pid, Block> Hits { get; private set; }

		public ReadOnlyDictionary<Pid, NameAddition> NameAdditions { get; private set; }

		public ReadOnlyDictionary<Pid, PresenceAddition> PresenceAdditions { get; private set; }
	}
}
