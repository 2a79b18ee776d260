using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Which links to delete.
	/// </summary>
	public class LinkDeletionFilter : FilterCommon
	{
		/// <summary>
		/// Only records to these players. Leave null to not filter.
		/// </summary>
		public IEnumerable<Pid> To;

		/// <summary>
		/// Only records of these types.
		/// </summary>
		public IEnumerable<LinkType> Types;

		/// <summary>
		/// A deletion must name at least one of its parameters, so that it never deletes
		/// everything by accident.
		/// </summary>
		public override bool IsValid()
		{
			return base.IsValid() && (this.To != null || this.Types != null);
		}
	}
}
