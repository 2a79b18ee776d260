using System;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The state the invite reached: created, or bonded at once when the other player had invited this one.
	/// </summary>
	public class SendInviteResult : Result<GraphServiceError>
	{
		public SendInviteResult(string label, int total, InviteState state)
		{
			this.Label = label;
			this.Total = total;
			this.State = state;
		}

		public SendInviteResult(ErrorInfo error)
			: base(AsGraphError(error))
		{
		}

		/// <summary>
		/// The error with its graph error code; an error without one is reported as unknown, with
		/// its message and the error itself kept as the inner error.
		/// </summary>
		private static ErrorInfo<GraphServiceError> AsGraphError(ErrorInfo error)
		{
			if (error == null || error is ErrorInfo<GraphServiceError>)
			{
				return (ErrorInfo<GraphServiceError>)error;
			}
			return new ErrorInfo<GraphServiceError>(GraphServiceError.Unknown, error.Message, error);
		}

		public string Label { get; private set; }

		public int Total { get; private set; }

		public InviteState State { get; private set; }
	}
}
