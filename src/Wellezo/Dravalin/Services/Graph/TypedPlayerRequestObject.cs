using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// One player and the kind of relationship in a request (invites, links). The type is kept as
	/// the lower-case name the service uses, as in the "type" query parameter.
	/// </summary>
	public class TypedPlayerRequestObject : BasicPlayerRequestObject
	{
		public readonly string Type;

		public TypedPlayerRequestObject(string appId, Pid playerId, BondType type)
			: base(appId, playerId)
		{
			this.Type = type.ToString().ToLower();
		}

		public TypedPlayerRequestObject(string appId, Pid playerId, LinkType type)
			: base(appId, playerId)
		{
			this.Type = type.ToString().ToLower();
		}
	}
}
