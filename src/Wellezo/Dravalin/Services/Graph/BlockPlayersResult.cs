using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// For each player, whether the block was made.
	/// </summary>
	public class BlockPlayersResult : GraphServiceMultiResultBase<Result<GraphServiceError>>
	{
		public BlockPlayersResult(string label, int total, IList<Result<GraphServiceError>> hits)
			: base(label, total, hits)
		{
		}

		public BlockPlayersResult(ErrorInfo error)
			: base(error)
		{
		}
	}
}
