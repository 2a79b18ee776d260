using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// A player's name and the attributes asked for in a filter's name addition, sent along with
	/// the graph records.
	/// </summary>
	public class NameAddition
	{
		public readonly string AppId;
		public readonly Pid PlayerId;
		public readonly string Namespace;
		public readonly string Name;
		public readonly ReadOnlyDictionary<string, string> Attributes;

		public NameAddition(string appId, Pid playerId, string nameSpace, string name, ReadOnlyDictionary<string, string> attributes)
		{
			this.AppId = appId;
			this.PlayerId = playerId;
			this.Namespace = nameSpace;
			this.Name = name;
			this.Attributes = attributes;
		}
	}
}
