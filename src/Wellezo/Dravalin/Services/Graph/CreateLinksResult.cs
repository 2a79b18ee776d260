using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// For each player, whether the link was made.
	/// </summary>
	public class CreateLinksResult : GraphServiceMultiResultBase<Result<GraphServiceError>>
	{
		public CreateLinksResult(string label, int total, IList<Result<GraphServiceError>> hits)
			: base(label, total, hits)
		{
		}

		public CreateLinksResult(ErrorInfo error)
			: base(error)
		{
		}
	}
}
