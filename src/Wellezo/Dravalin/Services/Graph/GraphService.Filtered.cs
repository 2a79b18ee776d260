/*
 * Builds graph URLs for the current session's player, sends one JSON request per call (PUT for
 * marking invites or links as viewed, DELETE for discarding invites, deleting links and unblocking
 * players) and turns the reply into a typed result. Each method fills its URL template with the
 * session's player id and appends the filter through AppendFilterParameters. It then hands the
 * reply to ExtractResponse with a parser for success and an error constructor for failure.
 * CreateHitsFromJson reads the record list for four of the methods. The deletion calls reject a
 * filter that names nothing before any request is sent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
	/// <summary>
	/// The calls that take a filter to mark as viewed, discard, delete or unblock; the single and
	/// list overloads in GraphService.cs come down to these. A null filter touches every record of
	/// its kind. Each answers with the records it touched.
	/// </summary>
	public partial class GraphService
	{
		public override Task<MarkInvitesAsViewedResult> MarkInvitesAsViewed(MarkInvitesAsViewedFilter filter)
		{
			var url = string.Format(viewInvitesUrlTemplate, serviceClient.Session.PlayerId);

			// With a null filter nothing is appended, so the PUT goes to the bare template URL
			// with no query parameters.
			if (filter != null)
			{
				// first starts true because nothing has been appended to the template yet; it is
				// passed to AppendFilterParameters by reference.
				var first = true;
				url = AppendFilterParameters(new StringBuilder(url), ref first, filter, filter.Age, from: filter.From, bondTypes: filter.Types).ToString();
			}

			return serviceClient.RequestJson(url, WebMethod.Put)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json =>
						{
							string label;
							int total;
							// Hits are built with CreateIncomingInviteFromJson, and the label and
							// total come back through out parameters and go into the result as
							// sent.
							var hits = CreateHitsFromJson(json, GraphInternalUtils.CreateIncomingInviteFromJson, out label, out total);
							return new MarkInvitesAsViewedResult(label, total, hits);
						},
						error => new MarkInvitesAsViewedResult(error)
					)
				);
		}

		public override Task<MarkLinksAsViewedResult> MarkLinksAsViewed(MarkLinksAsViewedFilter filter)
		{
			var url = string.Format(viewLinksUrlTemplate, serviceClient.Session.PlayerId);

			if (filter != null)
			{
				var first = true;
				// Same parameters as the invite variant, except that the types go in as linkTypes
				// rather than bondTypes.
				url = AppendFilterParameters(new StringBuilder(url), ref first, filter, filter.Age, from: filter.From, linkTypes: filter.Types).ToString();
			}

			return serviceClient.RequestJson(url, WebMethod.Put)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json =>
						{
							string label;
							int total;
							var hits = CreateHitsFromJson(json, hit => GraphInternalUtils.CreateIncomingLinkFromJson(hit), out label, out total);
							return new MarkLinksAsViewedResult(label, total, hits);
						},
						error => new MarkLinksAsViewedResult(error)
					)
				);
		}

		public override Task<DiscardIncomingInvitesResult> DiscardIncomingInvites(IncomingInviteDeletionFilter filter)
		{
			// IsValid is called on the filter, so it must not be null here. For example, a filter
			// with From and Types both null fails, and the ArgumentException is thrown
			// synchronously, before any request and not through the returned task.
			if (!filter.IsValid())
			{
				throw new ArgumentException("Deletion filter is invalid - at least one filter parameter must be specified.");
			}

			var first = true;
			// No Age is sent for deletions, and incoming invites are narrowed by sender through
			// from.
			var url = AppendFilterParameters(new StringBuilder(string.Format(invitesUrlTemplate, serviceClient.Session.PlayerId)), ref first, filter, from: filter.From, bondTypes: filter.Types).ToString();

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json =>
						{
							string label;
							int total;
							var hits = CreateHitsFromJson(json, GraphInternalUtils.CreateIncomingInviteFromJson, out label, out total);
							return new DiscardIncomingInvitesResult(label, total, hits);
						},
						error => new DiscardIncomingInvitesResult(error)
					)
				);
		}

		public override Task<DiscardOutgoingInvitesResult> DiscardOutgoingInvites(OutgoingInviteDeletionFilter filter)
		{
			if (!filter.IsValid())
			{
				throw new ArgumentException("Deletion filter is invalid - at least one filter parameter must be specified.");
			}

			var first = true;
			// Outgoing discards use the same invites URL as incoming ones but narrow by recipient
			// through to instead of from.
			var url = AppendFilterParameters(new StringBuilder(string.Format(invitesUrlTemplate, serviceClient.Session.PlayerId)), ref first, filter, to: filter.To, bondTypes: filter.Types).ToString();

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json =>
						{
							string label;
							int total;
							var hits = CreateHitsFromJson(json, GraphInternalUtils.CreateOutgoingInviteFromJson, out label, out total);
							return new DiscardOutgoingInvitesResult(label, total, hits);
						},
						error => new DiscardOutgoingInvitesResult(error)
					)
				);
		}

		public override Task<DeleteLinksResult> DeleteLinks(LinkDeletionFilter filter)
		{
			if (!filter.IsValid())
			{
				throw new ArgumentException("Deletion filter is invalid - at least one filter parameter must be specified.");
			}

			var first = true;
			var url = AppendFilterParameters(new StringBuilder(string.Format(linksUrlTemplate, serviceClient.Session.PlayerId)), ref first, filter, to: filter.To, linkTypes: filter.Types).ToString();

			// The success reply is parsed by CreateDeleteLinksResultFromJson rather than through
			// CreateHitsFromJson.
			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						CreateDeleteLinksResultFromJson,
						error => new DeleteLinksResult(error)
					)
				);
		}

		public override Task<BlockDataResult> UnblockPlayers(UnblockPlayersFilter filter)
		{
			// Only To counts here: with To null, IsValid is false whatever the base check returns.
			if (!filter.IsValid())
			{
				throw new ArgumentException("Deletion filter is invalid - at least one filter parameter must be specified.");
			}

			var first = true;
			var url = AppendFilterParameters(new StringBuilder(string.Format(blocksUrlTemplate, serviceClient.Session.PlayerId)), ref first, filter, to: filter.To).ToString();

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						CreateBlockDataResultFromJson,
						error => new BlockDataResult(error)
					)
				);
		}

		/// <summary>
		/// Reads the label, the total and each hit of a "data" object.
		/// </summary>
		private static IList<T> CreateHitsFromJson<T>(Dictionary<string, object> json, Func<Dictionary<string, object>, T> createHit, out string label, out int total)
		{
			// The fields sit under a "data" object; label and total are read before any hit, and
			// total is kept as sent, not compared with the number of hits.
			var data = json.GetDictionaryOrThrow("data");
			label = data.GetStringOrThrow("label");
			total = data.GetIntOrThrow("total");

			// An empty "hits" array gives an empty list.
			var hits = new List<T>(0);
			foreach (var hit in data.GetListOrThrow<Dictionary<string, object>>("hits"))
			{
				hits.Add(createHit(hit));
			}
			// AsReadOnly wraps the list in a ReadOnlyCollection, so callers get an IList whose Add
			// or Remove throws NotSupportedException.
			return hits.AsReadOnly();
		}
	}
}
