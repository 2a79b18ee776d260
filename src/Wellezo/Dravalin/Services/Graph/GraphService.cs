/*
 * Talks to a per-player social graph web API covering links, bonds, invites and blocks. Requests
 * are built by formatting a URL template with the session player's id, optionally appending query
 * parameters from a filter through AppendFilterParameters, and sending GET, PUT or DELETE through
 * the service client. The JSON reply goes to ExtractResponse together with a parse delegate and an
 * error-result factory. Single-item methods wrap the matching multi-item call and reduce its
 * result to the first hit, turning an empty hit list into a NoHits error. The parse helpers read
 * the shared data/label/total/hits envelope and attach name and presence additions keyed by
 * player. Batch writes drop entries aimed at the session player and reject a request left empty.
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
	/// The Currenet (v1.0) implementation of the IGraphService.
	/// </summary>
	public partial class GraphService : GraphServiceBase
	{
		/// <summary>
		/// Gives the app-scoped prefix. With appId "abc" it becomes "/graph/v1.0/app/abc/player/",
		/// and the constructor appends a {0} slot for the player id.
		/// </summary>
		private const string BaseAppUrlTemplate = "/graph/{0}/app/{1}/player/";
		private const string Version = "v1.0";

		/// <summary>
		/// Each template below ends in a resource path and holds {0} for the player id. They are
		/// built once in the constructor and formatted with the session's PlayerId on every call,
		/// so requests follow whichever player the session holds at call time.
		/// </summary>
		private readonly string blocksUrlTemplate;
		private readonly string linksUrlTemplate;
		private readonly string bondsUrlTemplate;
		private readonly string viewInvitesUrlTemplate;
		private readonly string invitesUrlTemplate;
		private readonly string viewLinksUrlTemplate;
		private readonly string viewBondsUrlTemplate;

		/// <summary>
		/// Its Session.PlayerId is read per call to fill URL templates, to sort hits into incoming
		/// and outgoing, and to skip self-targeted batch entries.
		/// </summary>
		private readonly ServiceClientBase serviceClient;
		/// <summary>
		/// Read from settings at construction. It is used as the app segment of every URL, inside
		/// batch request bodies, and as the first item of to/from query tuples.
		/// </summary>
		private readonly string appId;

		/// <summary>
		/// Returned by the single-item wrappers when the request succeeded but the hit list is
		/// empty, so callers get an error instead of an index failure on Hits[0].
		/// </summary>
		private static readonly ErrorInfo<GraphServiceError> noHitsErrorInfo = 
			new ErrorInfo<GraphServiceError>(GraphServiceError.NoHits, "Request was successful, but no hits were returned.");

		public GraphService(ServiceClientBase serviceClient, ServicesSettings servicesSettings)
		{
			this.serviceClient = serviceClient;
			appId = servicesSettings.WellezoAppId;

			// The current service version's resources are all of the form [...]/{PID number}/...
			// Therefore, build up the common core of all the URLs with the player id left as the {0} "slot".
			var coreUrl = string.Format(BaseAppUrlTemplate, Version, appId) + "{0}/";

			// For player id p, the formatted blocks template gives ".../player/p/blocks". The view
			// templates add a "/view" segment and are the targets of the mark-as-viewed PUT calls.
			blocksUrlTemplate = coreUrl + "blocks";
			linksUrlTemplate = coreUrl + "links";
			bondsUrlTemplate = coreUrl + "bonds";

			viewInvitesUrlTemplate = coreUrl + "invites/view";
			invitesUrlTemplate = coreUrl + "invites";
			viewLinksUrlTemplate = coreUrl + "links/view";
			viewBondsUrlTemplate = coreUrl + "bonds/view";
		}

		#region Queries

		/// <summary>
		/// A null filter skips AppendFilterParameters entirely, so the bare links URL is requested
		/// with no query string.
		/// </summary>
		public override Task<CombinedLinksResult> GetLinks()
		{
			return GetLinks((GetLinksFilter) null);
		}

		public override Task<CombinedLinksResult> GetLinks(LinkType type, Direction direction)
		{
			var filter = new GetLinksFilter { Types = new LinkType[] { type }, Direction = direction };
			return GetLinks(filter);
		}

		public override Task<CombinedLinksResult> GetLinks(GetLinksFilter filter)
		{
			var url = string.Format(linksUrlTemplate, serviceClient.Session.PlayerId);

			if (filter != null)
			{
				// first records whether the next parameter needs '?' or '&'.
				// AppendFilterParameters updates it through ref.
				var first = true;

				// Types are passed as link types, so a link filter's Types reaches the query
				// string, including the single type set by GetLinks(type, direction).
				var builder = AppendFilterParameters(new StringBuilder(url), ref first, filter, filter.Age, filter.Page, filter.Limit, filter.To, filter.From, filter.ViewedStatus, filter.Direction, linkTypes: filter.Types);
				url = builder.ToString();
			}

			// On success the JSON is parsed by CreateCombinedLinksResultFromJson, which needs the
			// session player id to split hits into incoming and outgoing. Any failure becomes a
			// CombinedLinksResult built from the ErrorInfo.
			return serviceClient.RequestJson(url, WebMethod.Get)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json => CreateCombinedLinksResultFromJson(json, serviceClient.Session.PlayerId),
						error => new CombinedLinksResult(error)
					)
				);
		}

		public override Task<BondsResult> GetBonds()
		{
			return GetBonds((GetBondsFilter) null);
		}


		/// <summary>
		/// Wraps the single type in a filter with no other fields set, so only a type parameter is
		/// appended to the URL.
		/// </summary>
		public override Task<BondsResult> GetBonds(BondType type)
		{
			return GetBonds(
				new GetBondsFilter
				{
					Types = new BondType[] { type }
				}
			);
		}

		public override Task<BondsResult> GetBonds(GetBondsFilter filter)
		{
			var url = string.Format(bondsUrlTemplate, serviceClient.Session.PlayerId);

			if (filter != null)
			{
				var first = true;

				// Direction is not sent for bonds; only age, paging, limit, "to", viewed status
				// and bond types are.
				var builder = AppendFilterParameters(new StringBuilder(url), ref first, filter, filter.Age, filter.Page, filter.Limit, filter.To, viewedStatus: filter.ViewedStatus, bondTypes: filter.Types);
				url = builder.ToString();
			}

			return serviceClient.RequestJson(url, WebMethod.Get)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json => CreateBondsResultFromJson(json, serviceClient.Session.PlayerId),
						error => new BondsResult(error)
					)
				);
		}

		public override Task<CombinedInvitesResult> GetInvites()
		{
			return GetInvites((GetInvitesFilter) null);
		}

		public override Task<CombinedInvitesResult> GetInvites(BondType type, Direction direction)
		{
			var filter = new GetInvitesFilter { Types = new BondType[] { type }, Direction = direction };
			return GetInvites(filter);
		}

		public override Task<CombinedInvitesResult> GetInvites(GetInvitesFilter filter)
		{
			var url = string.Format(invitesUrlTemplate, serviceClient.Session.PlayerId);

			if (filter != null)
			{
				var first = true;

				// Invite queries send age, paging, limit, viewed status, direction and bond types,
				// but no to or from player lists.
				var builder = AppendFilterParameters(new StringBuilder(url), ref first, filter, filter.Age, filter.Page, filter.Limit, viewedStatus: filter.ViewedStatus, direction: filter.Direction, bondTypes: filter.Types);
				url = builder.ToString();
			}

			return serviceClient.RequestJson(url, WebMethod.Get)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json => CreateCombinedInvitesResultFromJson(json, serviceClient.Session.PlayerId),
						error => new CombinedInvitesResult(error)
					)
				);
		}

		#endregion // Queries

		#region Mutations

		/// <summary>
		/// Delegates to MarkInvitesAsViewed with a one-inviter, one-type filter and reduces its
		/// multi-result. A failed call passes its ErrorInfo through and zero hits gives the NoHits
		/// error. Otherwise the first hit is returned with the batch label and total, and any
		/// further hits are dropped.
		/// </summary>
		public override Task<MarkInviteAsViewedResult> MarkInviteAsViewed(Pid inviter, BondType type)
		{
			var filter = new MarkInvitesAsViewedFilter { From = new Pid[] { inviter }, Types = new BondType[] { type } };
			return MarkInvitesAsViewed(filter).CallbackOrForwardErrors(
				task =>
				{

					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new MarkInviteAsViewedResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new MarkInviteAsViewedResult(noHitsErrorInfo));
					}

					return Task.FromResult(new MarkInviteAsViewedResult(
						task.Result.Label,
						task.Result.Total,
						task.Result.Hits[0]));
				}
			);
		}

		public override Task<MarkInvitesAsViewedResult> MarkInvitesAsViewed()
		{
			return MarkInvitesAsViewed((MarkInvitesAsViewedFilter) null);
		}

		/// <summary>
		/// Same reduction as MarkInviteAsViewed, applied to the result of MarkLinksAsViewed.
		/// </summary>
		public override Task<MarkLinkAsViewedResult> MarkLinkAsViewed(Pid friend, LinkType type)
		{
			var filter = new MarkLinksAsViewedFilter { From = new Pid[] { friend }, Types = new LinkType[] { type } };
			return MarkLinksAsViewed(filter).CallbackOrForwardErrors(
				task =>
				{

					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new MarkLinkAsViewedResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new MarkLinkAsViewedResult(noHitsErrorInfo));
					}

					return Task.FromResult(new MarkLinkAsViewedResult(
						task.Result.Label, 
						task.Result.Total, 
						task.Result.Hits[0]));
				}
			);
		}

		public override Task<MarkLinksAsViewedResult> MarkLinksAsViewed()
		{
			return MarkLinksAsViewed((MarkLinksAsViewedFilter)null);
		}

		/// <summary>
		/// ToSingular applies the same failure, empty and first-hit reduction to the bonds result.
		/// </summary>
		public override Task<BondResult> MarkBondAsViewed(Pid with, BondType type)
		{
			var filter = new MarkBondsAsViewedFilter { From = new Pid[] { with }, Types = new BondType[] { type } };
			return ToSingular(MarkBondsAsViewed(filter));
		}

		public override Task<BondsResult> MarkBondsAsViewed()
		{
			return MarkBondsAsViewed((MarkBondsAsViewedFilter) null);
		}

		public override Task<BondsResult> MarkBondsAsViewed(MarkBondsAsViewedFilter filter)
		{
			// A PUT to the bonds/view resource. The filter contributes only age, from players and
			// bond types, and from players are sent as appId,playerId tuples.
			var url = string.Format(viewBondsUrlTemplate, serviceClient.Session.PlayerId);

			if (filter != null)
			{
				var first = true;

				var builder = AppendFilterParameters(new StringBuilder(url), ref first, filter, filter.Age, from: filter.From, bondTypes: filter.Types);
				url = builder.ToString();
			}

			return serviceClient.RequestJson(url, WebMethod.Put)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json => CreateBondsResultFromJson(json, serviceClient.Session.PlayerId),
						error => new BondsResult(error)
					)
				);
		}

		/// <summary>
		/// Unlike the mark and discard wrappers, this also checks the first hit's own status.
		/// SendInvites records a per-invite failure as an unsuccessful subresult while the batch
		/// itself still counts as successful.
		/// </summary>
		public override Task<SendInviteResult> SendInvite(Pid invitee, BondType type)
		{
			var requestObject = new TypedPlayerRequestObject(appId, invitee, type);

			// If invitee is the session player, SendInvites drops the only entry and throws
			// ArgumentException synchronously, before any task is returned.
			return SendInvites(new TypedPlayerRequestObject[] { requestObject }).CallbackOrForwardErrors(
				task =>
				{
					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new SendInviteResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new SendInviteResult(noHitsErrorInfo));
					}
					else if (!task.Result.Hits[0].IsSuccessful)
					{
						return Task.FromResult(new SendInviteResult(task.Result.Hits[0].ErrorInfo));
					}

					return Task.FromResult(new SendInviteResult(task.Result.Label, task.Result.Total, task.Result.Hits[0].Data));
				}
			);
		}

		public override Task<SendInvitesResult> SendInvites(IEnumerable<Pid> invitees, BondType type)
		{
			// Each id is paired with appId and the same type; removing the session player is left
			// to the overload below.
			var requestObjects = new List<TypedPlayerRequestObject>(0);

			foreach (var invitee in invitees)
			{
				requestObjects.Add(new TypedPlayerRequestObject(appId, invitee, type));
			}

			return SendInvites(requestObjects);
		}

		public override Task<SendInvitesResult> SendInvites(IEnumerable<TypedPlayerRequestObject> requestObjects)
		{
			var url = string.Format(invitesUrlTemplate, serviceClient.Session.PlayerId);
			var requestObjectList = new List<Dictionary<string, object>>(0);
			var isEmpty = true;

			foreach (var requestObject in requestObjects)
			{
				// Entries addressed to the session player are skipped. isEmpty stays true when the
				// input is empty or holds only such entries, e.g. [] or [self], and the method
				// then throws before any request is made.
				if (requestObject.PlayerId == serviceClient.Session.PlayerId)
				{
					continue;
				}

				isEmpty = false;
				requestObjectList.Add(TypedPlayerRequestObjectToDictionary(requestObject));
			}

			if (isEmpty)
			{
				throw new ArgumentException("Request object list is empty, this is invalid.");
			}

			// The body is a JSON array of objects with appId, playerId and type, sent by PUT to
			// the invites resource.
			var serializedRequestObjectList = Wellezo.Core.JsonUtil.Json.Serialize(requestObjectList);

			return serviceClient.RequestJsonWithString(url, WebMethod.Put, serializedRequestObjectList)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json =>
						{
							var hits = new List<GraphServiceSubresult<InviteState>>(0);

							var data = json.GetDictionaryOrThrow("data");
							var label = data.GetStringOrThrow("label");
							var total = data.GetIntOrThrow("total");

							var rawHits = data.GetListOrThrow<Dictionary<string, object>>("hits");

							foreach (var hit in rawHits)
							{
								// Per-hit status 0 means success. Any other value is kept as an
								// error subresult built from the hit's error object, so one failed
								// invite does not fail the whole batch.
								var status = hit.GetIntOrThrow("status");

								if (status != 0)
								{
									hits.Add(new GraphServiceSubresult<InviteState>(GetErrorInfo(hit)));
									continue;
								}

								var hitData = hit.GetDictionaryOrThrow("data");
								var hitPhase = hitData.GetStringOrThrow("phase");

								// Ensure that we'll be able to match it.
								if (hitPhase.Length > 1)
								{
									hitPhase = Char.ToUpper(hitPhase[0]) + hitPhase.Substring(1, hitPhase.Length - 1);
								}

								var inviteState = Enum.IsDefined(typeof(InviteState), hitPhase) ?
												  (InviteState)Enum.Parse(typeof(InviteState), hitPhase) :
												  InviteState.Unknown;
								hits.Add(new GraphServiceSubresult<InviteState>(inviteState));
							}

							return new SendInvitesResult(label, total, hits.AsReadOnly());
						},
						error => new SendInvitesResult(error)
					)
				);
		}

		/// <summary>
		/// Sends a one-entry deletion filter to DiscardIncomingInvites. The reduction matches
		/// MarkInviteAsViewed: errors pass through, an empty result gives NoHits, and otherwise the
		/// first hit is returned.
		/// </summary>
		public override Task<DiscardIncomingInviteResult> DiscardIncomingInvite(Pid inviter, BondType type)
		{
			var filter = new IncomingInviteDeletionFilter { From = new Pid[] { inviter }, Types = new BondType[] { type } };
			return DiscardIncomingInvites(filter).CallbackOrForwardErrors(
				task =>
				{

					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new DiscardIncomingInviteResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new DiscardIncomingInviteResult(noHitsErrorInfo));
					}

					return Task.FromResult(new DiscardIncomingInviteResult(
						task.Result.Label,
						task.Result.Total,
						task.Result.Hits[0]));
				}
			);
		}

		/// <summary>
		/// The multi-inviter form puts the whole sequence in From and passes the filter on without
		/// reducing the result.
		/// </summary>
		public override Task<DiscardIncomingInvitesResult> DiscardIncomingInvites(IEnumerable<Pid> inviters, BondType type)
		{
			var filter = new IncomingInviteDeletionFilter { From = inviters, Types = new BondType[] { type } };
			return DiscardIncomingInvites(filter);
		}

		public override Task<DiscardOutgoingInviteResult> DiscardOutgoingInvite(Pid invitee, BondType type)
		{
			// The outgoing variant names invitees through To, where the incoming variant uses
			// From.
			var filter = new OutgoingInviteDeletionFilter { To = new Pid[] { invitee }, Types = new BondType[] { type } };
			return DiscardOutgoingInvites(filter).CallbackOrForwardErrors(
				task =>
				{

					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new DiscardOutgoingInviteResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new DiscardOutgoingInviteResult(noHitsErrorInfo));
					}

					return Task.FromResult(new DiscardOutgoingInviteResult(
						task.Result.Label,
						task.Result.Total,
						task.Result.Hits[0]));
				}
			);
		}

		public override Task<DiscardOutgoingInvitesResult> DiscardOutgoingInvites(IEnumerable<Pid> invitees, BondType type)
		{
			var filter = new OutgoingInviteDeletionFilter { To = invitees, Types = new BondType[] { type } };
			return DiscardOutgoingInvites(filter);
		}

		public override Task<CombinedInvitesResult> DiscardAllInvites()
		{
			// Appends "/_all" after formatting and issues a DELETE. The reply is parsed like a
			// GetInvites response, so hits are split into incoming and outgoing by the session
			// player.
			var url = string.Format(invitesUrlTemplate, serviceClient.Session.PlayerId) + "/_all";

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json => CreateCombinedInvitesResultFromJson(json, serviceClient.Session.PlayerId),
						error => new CombinedInvitesResult(error)
					)
				);
		}

		/// <summary>
		/// A failed first hit still yields a result carrying the batch label and total alongside
		/// that hit's error. A fully successful hit gives a result with no per-hit data.
		/// </summary>
		public override Task<CreateLinkResult> CreateLink(Pid player, LinkType type)
		{
			var requestObject = new TypedPlayerRequestObject(appId, player, type);

			return CreateLinks(new TypedPlayerRequestObject[] { requestObject }).CallbackOrForwardErrors(
				task =>
				{
					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new CreateLinkResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new CreateLinkResult(noHitsErrorInfo));
					}
					else if (!task.Result.Hits[0].IsSuccessful)
					{
						return Task.FromResult(new CreateLinkResult(task.Result.Label, task.Result.Total, task.Result.Hits[0].ErrorInfo));
					}

					return Task.FromResult(new CreateLinkResult(task.Result.Label, task.Result.Total));
				}
			);
		}

		public override Task<CreateLinksResult> CreateLinks(IEnumerable<Pid> players, LinkType type)        
		{
			var requestObjects = new List<TypedPlayerRequestObject>(0);

			foreach (var player in players)
			{
				requestObjects.Add(new TypedPlayerRequestObject(appId, player, type));
			}
			return CreateLinks(requestObjects);
		}

		public override Task<CreateLinksResult> CreateLinks(IEnumerable<TypedPlayerRequestObject> requestObjects)
		{
			var url = string.Format(linksUrlTemplate, serviceClient.Session.PlayerId);
			var requestObjectList = new List<Dictionary<string, object>>(0);
			var isEmpty = true;

			foreach (var requestObject in requestObjects)
			{
				if (requestObject.PlayerId == serviceClient.Session.PlayerId)
				{
					continue;
				}

				isEmpty = false;
				requestObjectList.Add(TypedPlayerRequestObjectToDictionary(requestObject));
			}

			if (isEmpty)
			{
				throw new ArgumentException("Request object list is empty, this is invalid.");
			}

			var serializedRequestObjectList = Wellezo.Core.JsonUtil.Json.Serialize(requestObjectList);

			return serviceClient.RequestJsonWithString(url, WebMethod.Put, serializedRequestObjectList)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json =>
						{
							// Link creation only needs per-hit success or error, so the generic
							// multi-result parser is reused and its parts are copied into a
							// CreateLinksResult.
							var multiresult = CreateBasicMultiResultFromJson(json);
							return new CreateLinksResult(multiresult.Label, multiresult.Total, multiresult.Hits);
						},
						error => new CreateLinksResult(error)
					)
				);
		}

		public override Task<DeleteLinkResult> DeleteLink(Pid with, LinkType type)
		{
			// Link deletion names the other player through To. The reduction mirrors the other
			// single-item wrappers.
			var filter = new LinkDeletionFilter { To = new Pid[]{ with }, Types = new LinkType[] { type } };
			return DeleteLinks(filter).CallbackOrForwardErrors(
				task =>
				{

					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new DeleteLinkResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new DeleteLinkResult(noHitsErrorInfo));
					}

					return Task.FromResult(new DeleteLinkResult(
						task.Result.Label,
						task.Result.Total,
						task.Result.Hits[0]));
				}
			);
		}

		public override Task<DeleteLinksResult> DeleteLinks(IEnumerable<Pid> with, LinkType type)
		{
			var filter = new LinkDeletionFilter { To = with, Types = new LinkType[] { type } };
			return DeleteLinks(filter);
		}

		public override Task<DeleteLinksResult> DeleteAllLinks()
		{
			var url = string.Format(linksUrlTemplate, serviceClient.Session.PlayerId) + "/_all";

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						CreateDeleteLinksResultFromJson,
						error => new DeleteLinksResult(error)
					)
				);
		}

		/// <summary>
		/// Bond deletion names the other player through From, unlike link deletion, which uses To.
		/// </summary>
		public override Task<BondResult> DeleteBond(Pid with, BondType type)
		{
			var filter = new BondDeletionFilter { From = new Pid[] { with }, Types = new BondType[] { type } };
			return ToSingular(DeleteBonds(filter));
		}

		public override Task<BondsResult> DeleteBonds(IEnumerable<Pid> with, BondType type)
		{
			var filter = new BondDeletionFilter { From = with, Types = new BondType[] { type } };
			return DeleteBonds(filter);
		}

		public override Task<BondsResult> DeleteBonds(BondDeletionFilter filter)
		{
			// If IsValid rejects the filter, an ArgumentException is thrown synchronously before
			// any request. Only from players and bond types are sent, as a DELETE on the bonds
			// resource.
			if (!filter.IsValid())
			{
				throw new ArgumentException("Deletion filter is invalid - at least one filter parameter must be specified.");
			}

			var url = string.Format(bondsUrlTemplate, serviceClient.Session.PlayerId);

			var first = true;

			var builder = AppendFilterParameters(new StringBuilder(url), ref first, filter, from: filter.From, bondTypes: filter.Types);
			url = builder.ToString();

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json => CreateBondsResultFromJson(json, serviceClient.Session.PlayerId),
						error => new BondsResult(error)
					)
				);
		}

		public override Task<BondsResult> DeleteAllBonds()
		{
			var url = string.Format(bondsUrlTemplate, serviceClient.Session.PlayerId) + "/_all";

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json => CreateBondsResultFromJson(json, serviceClient.Session.PlayerId),
						error => new BondsResult(error)
					)
				);
		}

		/// <summary>
		/// Follows CreateLink: a batch error passes through, an empty result gives NoHits, and a
		/// failed first hit keeps the label and total together with its error.
		/// </summary>
		public override Task<BlockPlayerResult> BlockPlayer(Pid player)
		{
			var requestObject = new BasicPlayerRequestObject(appId, player);

			return BlockPlayers(new BasicPlayerRequestObject[] { requestObject }).CallbackOrForwardErrors(
				task =>
				{
					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new BlockPlayerResult(task.Result.ErrorInfo));
					}
					else if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new BlockPlayerResult(noHitsErrorInfo));
					}
					else if (!task.Result.Hits[0].IsSuccessful)
					{
						return Task.FromResult(new BlockPlayerResult(task.Result.Label, task.Result.Total, task.Result.Hits[0].ErrorInfo));
					}

					return Task.FromResult(new BlockPlayerResult(task.Result.Label, task.Result.Total));
				}
			);
		}

		public override Task<BlockPlayersResult> BlockPlayers(IEnumerable<Pid> players)
		{
			var requestObjects = new List<BasicPlayerRequestObject>(0);

			foreach (var player in players)
			{
				requestObjects.Add(new BasicPlayerRequestObject(appId, player));
			}

			return BlockPlayers(requestObjects);
		}

		public override Task<BlockPlayersResult> BlockPlayers(IEnumerable<BasicPlayerRequestObject> requestObjects)
		{
			var url = string.Format(blocksUrlTemplate, serviceClient.Session.PlayerId);
			var requestObjectList = new List<Dictionary<string, object>>(0);
			var isEmpty = true;

			foreach (var requestObject in requestObjects)
			{
				// Same self-skip and empty check as SendInvites. The body objects carry only appId
				// and playerId because a block has no type.
				if (requestObject.PlayerId == serviceClient.Session.PlayerId)
				{
					continue;
				}

				isEmpty = false;
				requestObjectList.Add(BasicPlayerRequestObjectToDictionary(requestObject));
			}

			if (isEmpty)
			{
				throw new ArgumentException("Request object list is empty, this is invalid.");
			}

			var serializedRequestObjectList = Wellezo.Core.JsonUtil.Json.Serialize(requestObjectList);

			return serviceClient.RequestJsonWithString(url, WebMethod.Put, serializedRequestObjectList)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						json =>
						{
							var multiresult = CreateBasicMultiResultFromJson(json);
							return new BlockPlayersResult(multiresult.Label, multiresult.Total, multiresult.Hits);
						},
						error => new BlockPlayersResult(error)
					)
				);
		}

		/// <summary>
		/// The blocks result is a dictionary keyed by player, so success is decided by whether the
		/// requested player appears in it. A missing key yields PlayerIdNotFound along with the
		/// batch label and total.
		/// </summary>
		public override Task<BlockDatumResult> UnblockPlayer(Pid player)
		{
			var filter = new UnblockPlayersFilter { To = new Pid[] { player } };

			return UnblockPlayers(filter).CallbackOrForwardErrors(
				task =>
				{
					// The task was unsuccessful, meaning that the service call failed:
					if (!task.Result.IsSuccessful)
					{
						return Task.FromResult(new BlockDatumResult(task.Result.ErrorInfo));
					}
					// The task was successful, but have we been unblocked? If not, this is an error:
					if (!task.Result.Hits.ContainsKey(player))
					{
						var errorInfo = new ErrorInfo<GraphServiceError>(GraphServiceError.PlayerIdNotFound);
						return Task.FromResult(new BlockDatumResult(task.Result.Label, task.Result.Total, errorInfo));
					}
					// Otherwise, the player has been unblocked.
					return Task.FromResult(
						new BlockDatumResult(task.Result.Label, task.Result.Total, task.Result.Hits[player])
					);
				}
			);
		}

		/// <summary>
		/// Passes all players as To and returns the full block map instead of a single entry.
		/// </summary>
		public override Task<BlockDataResult> UnblockPlayers(IEnumerable<Pid> players)
		{
			var filter = new UnblockPlayersFilter { To = players };

			return UnblockPlayers(filter);
		}

		public override Task<BlockDataResult> UnblockAllPlayers()
		{
			// DELETE on blocks/_all. The reply is read with the same parser as GetBlockedPlayers.
			var url = string.Format(blocksUrlTemplate, serviceClient.Session.PlayerId) + "/_all";

			return serviceClient.RequestJson(url, WebMethod.Delete)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						CreateBlockDataResultFromJson,
						error => new BlockDataResult(error)
					)
				);
		}

		public override Task<BlockDataResult> GetBlockedPlayers()
		{
			return GetBlockedPlayers((GetBlockedPlayersFilter) null);
		}

		public override Task<BlockDataResult> GetBlockedPlayers(GetBlockedPlayersFilter filter)
		{
			var url = string.Format(blocksUrlTemplate, serviceClient.Session.PlayerId);

			if (filter != null)
			{
				var first = true;

				// Blocked players can be filtered by age, page, limit and to players; viewed
				// status, direction and types do not apply here.
				var builder = AppendFilterParameters(new StringBuilder(url), ref first, filter, filter.Age, filter.Page, filter.Limit, filter.To);
				url = builder.ToString();
			}

			return serviceClient.RequestJson(url, WebMethod.Get)
				.CallbackOrForwardErrors(
					task => ExtractResponse(
						task.Result,
						CreateBlockDataResultFromJson,
						error => new BlockDataResult(error)
					)
				);
		}

		#endregion // Mutations

		/// <summary>
		/// Common code for MarkBondAsViewed and DeleteBond, which reduce a multi-bond result to its first bond.
		/// </summary>
		private static Task<BondResult> ToSingular(Task<BondsResult> task)
		{
			return task.CallbackOrForwardErrors(
				subTask =>
				{
					if (!subTask.Result.IsSuccessful)
					{
						return Task.FromResult(new BondResult(subTask.Result.ErrorInfo));
					}

					if (task.Result.Hits.Count == 0)
					{
						return Task.FromResult(new BondResult(noHitsErrorInfo));
					}

					return Task.FromResult(new BondResult(subTask.Result.Label, subTask.Result.Total, task.Result.Hits[0]));
				}
			);
		}

		#region Helpers

		/// <summary>
		/// Builds the per-entry JSON object for batch PUT bodies, with the player id sent in its
		/// string form.
		/// </summary>
		private static Dictionary<string, object> BasicPlayerRequestObjectToDictionary(BasicPlayerRequestObject requestObject)
		{
			return new Dictionary<string, object>
			{
				{"appId", requestObject.AppId},
				{"playerId", requestObject.PlayerId.ToString()}
			};
		}

		private static Dictionary<string, object> TypedPlayerRequestObjectToDictionary(TypedPlayerRequestObject requestObject)
		{
			var dict = BasicPlayerRequestObjectToDictionary(requestObject);
			// Typed requests extend the basic object with a type entry holding the enum value
			// itself, leaving its JSON form to the serializer.
			dict.Add("type", requestObject.Type);
			return dict;
		}

		/// <summary>
		/// Appends query parameters in a fixed order: age, page, limit, to, from, viewed,
		/// direction, types, additions. isFirstParameter selects '?' for the first parameter and
		/// '&amp;' after it, and is written back so callers can keep appending. Example: age and
		/// limit set on a links URL give "...links?age=&lt;range&gt;&amp;limit=&lt;limit&gt;". Null
		/// arguments are omitted.
		/// </summary>
		private StringBuilder AppendFilterParameters(
			StringBuilder urlBuilder,
			ref bool isFirstParameter,
			FilterCommon filter,
			// Filter options that we want to share across various types of results. Just pass the ones that should be processed along with the default filter.
			FilterRange age = null,
			FilterRange page = null,
			FilterLimit limit = null,
			IEnumerable<Pid> to = null,
			IEnumerable<Pid> from = null,
			ViewedStatus? viewedStatus = null,
			Direction? direction = null,
			IEnumerable<LinkType> linkTypes = null,
			IEnumerable<BondType> bondTypes = null)
		{
			if (age != null)
			{
				urlBuilder = AppendFilterRangeTuple(urlBuilder, ref isFirstParameter, "age", age);
			}
			if (page != null)
			{
				urlBuilder = AppendFilterRangeTuple(urlBuilder, ref isFirstParameter, "page", page);
			}
			if (limit != null)
			{
				urlBuilder = AppendParameter(urlBuilder, ref isFirstParameter, "limit", limit.ToString());
			}

			if (to != null)
			{
				// Each player becomes its own repeated parameter "to=appId,pid", so two players
				// produce two to entries.
				foreach (var player in to)
				{
					urlBuilder = AppendTuple(urlBuilder, ref isFirstParameter, "to", appId, player.ToString());
				}
			}

			if (from != null)
			{
				foreach (var player in from)
				{
					urlBuilder = AppendTuple(urlBuilder, ref isFirstParameter, "from", appId, player.ToString());
				}
			}

			// ViewedStatus.All sends nothing. Unviewed maps to viewed=0 and any other value to
			// viewed=1.
			if (viewedStatus != null && viewedStatus != ViewedStatus.All)
			{
				urlBuilder = AppendParameter(urlBuilder, ref isFirstParameter, "viewed", viewedStatus == ViewedStatus.Unviewed ? "0" : "1");
			}

			// Incoming becomes to=me and any other non-All direction becomes from=me. This can add
			// a second "to" name after explicit to players.
			if (direction != null && direction != Direction.All)
			{
				urlBuilder = AppendParameter(urlBuilder, ref isFirstParameter, direction == Direction.Incoming ? "to" : "from", "me");
			}

			// Link types take precedence: bond types are read only when no link types were passed.
			// Each type is sent lower-cased as a separate type parameter.
			if (linkTypes != null)
			{
				foreach (var linkType in linkTypes)
				{
					urlBuilder = AppendParameter(urlBuilder, ref isFirstParameter, "type", linkType.ToString().ToLower());
				}
			}
			else if (bondTypes != null)
			{
				foreach (var bondType in bondTypes)
				{
					urlBuilder = AppendParameter(urlBuilder, ref isFirstParameter, "type", bondType.ToString().ToLower());
				}
			}

			// The value takes the form "name,<namespace>,attr1,attr2...". A non-null but empty
			// attribute list sends nothing, and the presence addition below is a second, separate
			// addition parameter.
			if (filter.NameAdditionAttributes != null)
			{
				// Build the attributes:
				var attributesBuilder = new StringBuilder("name,").Append(filter.NameAdditionNamespace);
				var hasAttributes = false;

				foreach (var attr in filter.NameAdditionAttributes)
				{
					hasAttributes = true;
					attributesBuilder.Append(",").Append(attr);
				}

				// Only add the attributes if any are present:
				if (hasAttributes)
				{
					urlBuilder = AppendParameter(urlBuilder, ref isFirstParameter, "addition", attributesBuilder.ToString());
				}
			}

			if (filter.IncludePresenceAddition)
			{
				urlBuilder = AppendParameter(urlBuilder, ref isFirstParameter, "addition", "presence");
			}

			return urlBuilder;
		}

		/// <summary>
		/// Namespace and name are required. Attributes are optional and copied into a fresh
		/// dictionary through SafeForEach&lt;string&gt;, so a missing attributes object yields an
		/// empty read-only map, not null.
		/// </summary>
		private static NameAddition CreateNameAdditionFromJson(string appId, Pid playerId, Dictionary<string, object> json)
		{
			var data = json.GetDictionaryOrThrow("data");

			var tnamespace = data.GetStringOrThrow("namespace");
			var name = data.GetStringOrThrow("name");
			var attributes = data.GetDictionary("attributes");
			var tattributes = new Dictionary<string, string>(0);

			if (attributes != null)
			{
				attributes.SafeForEach<string>((key, value) =>
				{
					tattributes[key] = value;
				});
			}

			return new NameAddition(
				appId,
				playerId,
				tnamespace,
				name,
				new ReadOnlyDictionary<string, string>(tattributes)
			);
		}

		/// <summary>
		/// Reads the optional top-level additions list. When it is absent, both outputs are null.
		/// Otherwise each entry is filed by type into a name or presence map keyed by player id,
		/// and unrecognised types are ignored. A second addition of the same type for one player
		/// makes Dictionary.Add throw, which ExtractResponse reports as an unexpected response.
		/// </summary>
		private static void CreateAdditionsDictionaries(Dictionary<string, object> json,
			out ReadOnlyDictionary<Pid, NameAddition> nameAdditions,
			out ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions)
		{
			var additions = json.GetList<Dictionary<string, object>>("additions");

			if (additions == null)
			{
				nameAdditions = null;
				presenceAdditions = null;
				return;
			}

			var tnameAdditions = new Dictionary<Pid, NameAddition>(0);
			var tpresenceAdditions = new Dictionary<Pid, PresenceAddition>(0);

			foreach (var hit in additions)
			{
				var additionType = hit.GetStringOrThrow("type");
				var addition = hit.GetDictionaryOrThrow("data");
				
				var appId = hit.GetStringOrThrow("appId");
				var playerId = new Pid(hit.GetStringOrThrow("playerId"));

				switch (additionType)
				{
				case "name":
					tnameAdditions.Add(playerId, CreateNameAdditionFromJson(appId, playerId, addition));
					break;
				case "presence":
					tpresenceAdditions.Add(playerId, new PresenceAddition(appId, playerId, GraphInternalUtils.ParsePresenceStatusFromJson(addition)));
					break;
				default:
					break;
				}

			}

			nameAdditions = new ReadOnlyDictionary<Pid, NameAddition>(tnameAdditions);
			presenceAdditions = new ReadOnlyDictionary<Pid, PresenceAddition>(tpresenceAdditions);
		}

		/// <summary>
		/// Parses the data envelope and sorts each hit by direction. When the to player is the
		/// session player, the link is incoming and built with the from player; otherwise it is
		/// outgoing and built with the to player.
		/// </summary>
		private static CombinedLinksResult CreateCombinedLinksResultFromJson(Dictionary<string, object> json, Pid currentPlayer)
		{
			var outerData = json.GetDictionaryOrThrow("data");
			var label = outerData.GetStringOrThrow("label");
			var total = outerData.GetIntOrThrow("total");

			var rawHits = outerData.GetListOrThrow<Dictionary<string, object>>("hits");

			var incomingLinks = new List<IncomingLink>(0);
			var outgoingLinks = new List<OutgoingLink>(0);

			foreach (var hit in rawHits)
			{
				// Who are we "to"?
				var toData = hit.GetDictionaryOrThrow("to");
				var to = new Pid(toData.GetStringOrThrow("playerId"));

				// Who are we "from"?
				var fromData = hit.GetDictionaryOrThrow("from");
				var from = new Pid(fromData.GetStringOrThrow("playerId"));

				if (to == currentPlayer)
				{
					incomingLinks.Add(GraphInternalUtils.CreateIncomingLinkFromJson(hit, from));
				}
				else
				{
					outgoingLinks.Add(GraphInternalUtils.CreateOutgoingLinkFromJson(hit, to));
				}

			}

			// Get the additions map:
			ReadOnlyDictionary<Pid, NameAddition> nameAdditions;
			ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions;
			CreateAdditionsDictionaries(json, out nameAdditions, out presenceAdditions);

			return new CombinedLinksResult(
				label,
				total,
				incomingLinks.AsReadOnly(),
				outgoingLinks.AsReadOnly(),
				nameAdditions,
				presenceAdditions
			);
		}

		/// <summary>
		/// Each bond is built by GraphInternalUtils with the session player passed in, and the
		/// shared additions maps are attached.
		/// </summary>
		private static BondsResult CreateBondsResultFromJson(Dictionary<string, object> json, Pid currentPlayer)
		{
			var outerData = json.GetDictionaryOrThrow("data");
			var label = outerData.GetStringOrThrow("label");
			var total = outerData.GetIntOrThrow("total");

			var rawHits = outerData.GetListOrThrow<Dictionary<string, object>>("hits");

			var bonds = new List<Bond>(0);

			foreach (var hit in rawHits)
			{
				bonds.Add(GraphInternalUtils.CreateBondFromJson(hit, currentPlayer));
			}

			ReadOnlyDictionary<Pid, NameAddition> nameAdditions;
			ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions;
			CreateAdditionsDictionaries(json, out nameAdditions, out presenceAdditions);

			return new BondsResult(label, total, bonds.AsReadOnly(), nameAdditions, presenceAdditions);
		}

		private static CombinedInvitesResult CreateCombinedInvitesResultFromJson(Dictionary<string, object> json, Pid currentPlayer)
		{
			var incomingInvites = new List<IncomingInvite>(0);
			var outgoingInvites = new List<OutgoingInvite>(0);

			var outerData = json.GetDictionaryOrThrow("data");
			var label = outerData.GetStringOrThrow("label");
			var total = outerData.GetIntOrThrow("total");

			var rawHits = outerData.GetListOrThrow<Dictionary<string, object>>("hits");

			foreach (var hit in rawHits)
			{
				// Who are we "to"?
				var toData = hit.GetDictionaryOrThrow("to");
				var to = new Pid(toData.GetStringOrThrow("playerId"));

				var inviteType = hit.GetStringOrThrow("type");
				// Type strings are parsed case-insensitively into BondType. A name that matches no
				// member throws, and ExtractResponse reports that as an unexpected response.
				var bondType = (BondType)Enum.Parse(typeof(BondType), inviteType, true);
				var created = TimeUtil.TimestampToDateTime(hit.GetLongOrThrow("created"));

				// Depending on if we're to or from, look for the viewed attribute and the other player:
				if (to == currentPlayer)
				{
					var fromData = hit.GetDictionaryOrThrow("from");
					var from = new Pid(fromData.GetStringOrThrow("playerId"));

					var viewedTime = hit.GetLongOrThrow("viewed");

					DateTime? viewed = null;

					if (viewedTime != -1)
					{
						viewed = TimeUtil.TimestampToDateTime(viewedTime);
					}

					incomingInvites.Add(new IncomingInvite(from, bondType, created, viewed));
				}
				else
				{
					outgoingInvites.Add(new OutgoingInvite(to, bondType, created));
				}
			}

			ReadOnlyDictionary<Pid, NameAddition> nameAdditions;
			ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions;
			CreateAdditionsDictionaries(json, out nameAdditions, out presenceAdditions);

			return new CombinedInvitesResult(
				label,
				total,
				incomingInvites.AsReadOnly(),
				outgoingInvites.AsReadOnly(),
				nameAdditions,
				presenceAdditions
			);
		}

		/// <summary>
		/// Every hit is parsed as an outgoing link without a counterpart id being passed, unlike
		/// the GetLinks parser, which supplies the other player.
		/// </summary>
		private static DeleteLinksResult CreateDeleteLinksResultFromJson(Dictionary<string, object> json)
		{
			var outerData = json.GetDictionaryOrThrow("data");
			var label = outerData.GetStringOrThrow("label");
			var total = outerData.GetIntOrThrow("total");

			var hits = outerData.GetListOrThrow<Dictionary<string, object>>("hits");

			var outgoingLinks = new List<OutgoingLink>(0);

			foreach (var hit in hits)
			{
				outgoingLinks.Add(GraphInternalUtils.CreateOutgoingLinkFromJson(hit));
			}

			ReadOnlyDictionary<Pid, NameAddition> nameAdditions;
			ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions;
			CreateAdditionsDictionaries(json, out nameAdditions, out presenceAdditions);

			return new DeleteLinksResult(label, total, outgoingLinks.AsReadOnly(), nameAdditions, presenceAdditions);
		}

		/// <summary>
		/// Hits are keyed by player id, so a duplicate player in the reply throws from
		/// Dictionary.Add and becomes an unexpected-response error. UnblockPlayer relies on this
		/// keying to look up the requested player.
		/// </summary>
		private static BlockDataResult CreateBlockDataResultFromJson(Dictionary<string, object> json)
		{
			var hits = new Dictionary<Pid, Block>(0);

			var outerData = json.GetDictionaryOrThrow("data");
			var label = outerData.GetStringOrThrow("label");
			var total = outerData.GetIntOrThrow("total");
			var rawHits = outerData.GetListOrThrow<Dictionary<string, object>>("hits");

			foreach (var hit in rawHits)
			{
				// Get the playerId and application id, and create and add a new object for that player:
				var playerId = new Pid(hit.GetStringOrThrow("playerId"));
				var created = TimeUtil.TimestampToDateTime(hit.GetLongOrThrow("created"));
				var appId = hit.GetStringOrThrow("appId");

				hits.Add(playerId, new Block(appId, playerId, created));
			}

			// Get the additions map:
			ReadOnlyDictionary<Pid, NameAddition> nameAdditions;
			ReadOnlyDictionary<Pid, PresenceAddition> presenceAdditions;
			CreateAdditionsDictionaries(json, out nameAdditions, out presenceAdditions);
			return new BlockDataResult(label, total, new ReadOnlyDictionary<Pid, Block>(hits), nameAdditions, presenceAdditions);
		}

		/// <summary>
		/// Status 0 gives a bare success and any other status an error built from the hit's error
		/// object. Hits are kept in reply order.
		/// </summary>
		private static GraphServiceMultiResultBase<Result<GraphServiceError>> CreateBasicMultiResultFromJson(Dictionary<string, object> json)
		{
			var hits = new List<Result<GraphServiceError>>(0);

			var outerData = json.GetDictionaryOrThrow("data");
			var label = outerData.GetStringOrThrow("label");
			var total = outerData.GetIntOrThrow("total");
			var rawHits = outerData.GetListOrThrow<Dictionary<string, object>>("hits");

			foreach (var hit in rawHits)
			{
				var status = hit.GetIntOrThrow("status");

				if (status == 0)
				{
					hits.Add(Result<GraphServiceError>.Success());
				}
				else
				{
					hits.Add(Result<GraphServiceError>.Error(GetErrorInfo(hit)));
				}
			}

			return new GraphServiceMultiResultBase<Result<GraphServiceError>>(label, total, hits.AsReadOnly());
		}

		/// <summary>
		/// The code is made negative before lookup, so 7 and -7 both become -7. If
		/// GraphServiceError has no member with that value, Unknown is returned and the message is
		/// prefixed as "[Unknown Error Code: -7] ...".
		/// </summary>
		private static ErrorInfo<GraphServiceError> GetErrorInfo(Dictionary<string, object> dict)
		{
			var innerError = dict.GetDictionaryOrThrow("error");

			var code = -Math.Abs(innerError.GetIntOrThrow("code"));
			var message = innerError.GetStringOrThrow("message");

			if (!Enum.IsDefined(typeof(GraphServiceError), code))
			{
				return new ErrorInfo<GraphServiceError>(GraphServiceError.Unknown, 
					string.Format("[Unknown Error Code: {0}] {1}", code, message));
			}

			return new ErrorInfo<GraphServiceError>((GraphServiceError)code, message);
		}

		/// <summary>
		/// Every request's reply passes through here. A transport failure becomes InternalError
		/// when there is no response at all, keeping the client's ErrorInfo as the inner error, and
		/// Unknown otherwise. A reply whose status field is 1 becomes the error described in its
		/// body. Anything else is parsed by successResult, and any exception from parsing is logged
		/// and reported as Unknown "Unexpected response.".
		/// </summary>
		private static TResult ExtractResponse<TResult>(ServiceClientResult<Dictionary<string, object>> content,
            Func<Dictionary<string, object>, TResult> successResult,
            Func<ErrorInfo<GraphServiceError>, TResult> errorResult)
		{
			// If the result is unsuccessful,..
			if (!content.IsSuccessful)
			{
				// If there was no response,..
				if (content.Response == null)
				{
					Wellezo.Core.ZLogger.Log<GraphService>.Error("Null response");
					// ..report an error resulting from a failure to inspect the "status" integer.
					return errorResult(new ErrorInfo<GraphServiceError>(GraphServiceError.InternalError, "No response.", content.ErrorInfo));
				}
				// Otherwise, it's possible that the "status" is something we don't know about...:
				Wellezo.Core.ZLogger.Log<GraphService>.Error("Service reported some kind of error, but we don't know what it is. Reporting as an unknown error.");
				return errorResult(new ErrorInfo<GraphServiceError>(GraphServiceError.Unknown, "Unknown"));
			}

			// The result was successful. Check the "status" value to make sure it means "success." Otherwise, report the appropriate error.
			if (content.ResponseValue.GetIntOrThrow("status") == 1)
			{
				return errorResult(GetErrorInfo(content.ResponseValue));
			}
			
			// If we made it here, the response is indeed a successful result. Parse it.
			try
			{
				return successResult(content.ResponseValue);
			}
			// ...but also catch for failures to build/extract the results data (meaning the response didn't conform to our expectations):
			catch (Exception e)
			{
				Wellezo.Core.ZLogger.Log<GraphService>.Error(e, "Could not create successResult object.");
				return errorResult(new ErrorInfo<GraphServiceError>(GraphServiceError.Unknown, "Unexpected response.", null, e));
			}
		}

		private static StringBuilder AppendParameter(StringBuilder builder, ref bool isFirstParameter, string name, string value)
		{
			// Name and value both go through Uri.EscapeUriString. Clearing the flag makes every
			// later call use '&'.
			builder.AppendFormat("{0}{1}={2}", isFirstParameter ? '?' : '&', Uri.EscapeUriString(name), Uri.EscapeUriString(value));
			isFirstParameter = false;

			return builder;
		}

		private static StringBuilder AppendTuple(StringBuilder builder, ref bool isFirstParameter, string name, string item1, string item2)
		{
			// Writes name=item1,item2 with each item escaped separately and the comma left as a
			// literal separator.
			builder.AppendFormat("{0}{1}={2},{3}",
				isFirstParameter ? '?' : '&',
				Uri.EscapeUriString(name),
				Uri.EscapeUriString(item1),
				Uri.EscapeUriString(item2));

			isFirstParameter = false;

			return builder;
		}

		private static StringBuilder AppendFilterRangeTuple(StringBuilder builder, ref bool isFirstParameter, string name, FilterRange range)
		{
			// The name is escaped; the range is written through StringBuilder.Append, which uses
			// its string form.
			builder.Append(isFirstParameter ? '?' : '&').Append(Uri.EscapeUriString(name)).Append("=").Append(range);
			isFirstParameter = false;

			return builder;
		}

		#endregion // Helpers
	}
}
