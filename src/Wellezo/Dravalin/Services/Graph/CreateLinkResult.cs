using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// Whether the link to one player was made. The request itself may succeed while the player's own entry failed; that entry's
	/// error is then this result's error.
	/// </summary>
	public class CreateLinkResult : Result
	{
		public CreateLinkResult(string label, int total)
		{
			this.Label = label;
			this.Total = total;
		}

		public CreateLinkResult(string label, int total, ErrorInfo error)
			: base(error)
		{
			this.Label = label;
			this.Total = total;
		}

		public CreateLinkResult(ErrorInfo error)
			: base(error)
		{
		}

		public string Label { get; private set; }

		public int Total { get; private set; }
	}
}
