using System;
using System.Collections.Generic;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Common;
using CollectionsUtil = Wellezo.Core.Util.CollectionsUtil;

namespace Wellezo.Dravalin.Services.Graph
{
	public class IncomingBlock : GraphServiceDataCommon
	{
		public readonly Pid From;

		public IncomingBlock(Pid from, DateTime createdTime)
			: base(createdTime)
		{
			this.From = from;
		}
	}

	public class PresenceInfo : GraphServiceDataCommon
	{
		public readonly Pid PlayerId;
		public readonly BondType Type;
		/// <summary>
		/// Status alone is mutable, so a cached presence entry can be updated in place as new
		/// notifications arrive.
		/// </summary>
		public PresenceStatus Status;

		public PresenceInfo(Pid playerId, BondType type, PresenceStatus status, DateTime createdTime)
			: base(createdTime)
		{
			this.PlayerId = playerId;
			this.Type = type;
			this.Status = status;
		}
	}

	public class LinkCreatedEventArgs : EventArgs
	{
		public readonly IncomingLink Link;

		public LinkCreatedEventArgs(IncomingLink link)
		{
			Link = link;
		}
	}

	public class LinkRemovedEventArgs : EventArgs
	{
		public readonly IncomingLink Link;

		public LinkRemovedEventArgs(IncomingLink link)
		{
			Link = link;
		}
	}

	public class BondCreatedEventArgs : EventArgs
	{
		public readonly Bond Bond;

		public BondCreatedEventArgs(Bond bond)
		{
			Bond = bond;
		}
	}

	public class BondRemovedEventArgs : EventArgs
	{
		public readonly Bond Bond;

		public BondRemovedEventArgs(Bond bond)
		{
			Bond = bond;
		}
	}

	public class InviteReceivedEventArgs : EventArgs
	{
		public readonly IncomingInvite Invite;

		public InviteReceivedEventArgs(IncomingInvite invite)
		{
			Invite = invite;
		}
	}

	public class InviteCanceledEventArgs : EventArgs
	{
		public readonly OutgoingInvite Invite;

		public InviteCanceledEventArgs(OutgoingInvite invite)
		{
			Invite = invite;
		}
	}

	public class BlockedEventArgs : EventArgs
	{
		public readonly IncomingBlock Block;

		public BlockedEventArgs(IncomingBlock block)
		{
			Block = block;
		}
	}

	public class PresenceEventArgs : EventArgs
	{
		public readonly PresenceInfo PresenceInfo;

		public PresenceEventArgs(PresenceInfo presenceInfo)
		{
			PresenceInfo = presenceInfo;
		}
	}



	/// <summary>
	/// Base class for the Graph service notifiers.  Each subclass will provide a public interface to
	/// the Graph service.  The interface should be used for enabling/disabling the notifier.  Additionally,
	/// platform/client specific notifiers may want to provide public properties for the notification cache.
	/// </summary>
	public abstract class GraphNotifierBase
	{
		public abstract event EventHandler<LinkCreatedEventArgs> LinkCreated;
		public abstract event EventHandler<LinkRemovedEventArgs> LinkRemoved;
		public abstract event EventHandler<BondCreatedEventArgs> BondCreated;
		public abstract event EventHandler<BondRemovedEventArgs> BondRemoved;
		public abstract event EventHandler<InviteReceivedEventArgs> InviteReceived;
		public abstract event EventHandler<InviteCanceledEventArgs> InviteCanceled;
		public abstract event EventHandler<BlockedEventArgs> Blocked;
		public abstract event EventHandler<PresenceEventArgs> Presence;
	}

	/// <summary>
	/// Data object piece of the Graph Service Nofitier.
	/// A lightweight class that will encapsulate all the logic
	/// of turning that json into a confirmed graph notification object.
	/// </summary>
	public abstract class GraphNotifierCommon : GraphNotifierBase
	{
		/// <summary>
		/// Only used to read the current session's player id when resolving which side of a bond is
		/// the other player.
		/// </summary>
		private readonly ServiceClientBase serviceClient;

		public GraphNotifierCommon(ServiceClientBase serviceClient)
		{
			this.serviceClient = serviceClient;
		}

		public override event EventHandler<LinkCreatedEventArgs> LinkCreated;
		public override event EventHandler<LinkRemovedEventArgs> LinkRemoved;
		public override event EventHandler<BondCreatedEventArgs> BondCreated;
		public override event EventHandler<BondRemovedEventArgs> BondRemoved;
		public override event EventHandler<InviteReceivedEventArgs> InviteReceived;
		public override event EventHandler<InviteCanceledEventArgs> InviteCanceled;
		public override event EventHandler<BlockedEventArgs> Blocked;
		public override event EventHandler<PresenceEventArgs> Presence;

		/// <summary>
		/// Deserializes the commandJson parameter and invokes the appropriate EventHandler.  The json
		/// is expected to match the following structure:
		/// {
		///     "type" : type,
		///     "data" : data
		/// }
		/// The data structure is defined in the link, bond, invite, blocked & presence static methods.
		/// </summary>
		/// <param name="commandJson">Json encoded string.</param>
		protected virtual void HandleGraphNotification(string commandJson)
		{
			try
			{
				// A payload whose top level is not a JSON object makes this cast throw, which the
				// catch below logs.
				Dictionary<string, object> json = (Dictionary<string, object>)Wellezo.Core.JsonUtil.Json.Deserialize(commandJson);

				// Both keys are read before dispatch, so a message lacking "data" is rejected even
				// when its type would be ignored.
				Dictionary<string, object> data = json.GetDictionaryOrThrow("data");
				string type = json.GetStringOrThrow("type");

				switch (GraphInternalUtils.StringToNotificationType(type))
				{
					case NotificationType.LinkCreated:
						// The payload is parsed only when someone subscribes, so malformed data
						// for an unobserved event goes unnoticed.
						if ((LinkCreated != null))
						{
							IncomingLink link = GraphInternalUtils.CreateIncomingLinkFromJson(data);
							LinkCreated(this, new LinkCreatedEventArgs(link));
						}

						break;

					case NotificationType.LinkRemoved:
						if ((LinkRemoved != null))
						{
							IncomingLink link = GraphInternalUtils.CreateIncomingLinkFromJson(data);
							LinkRemoved(this, new LinkRemovedEventArgs(link));
						}

						break;

					case NotificationType.BondCreated:
						if ((BondCreated != null))
						{
							// Depends on an active session. Without one, the property access
							// throws and the notification is only logged.
							Bond bond = GraphInternalUtils.CreateBondFromJson(data, this.serviceClient.Session.PlayerId);
							BondCreated(this, new BondCreatedEventArgs(bond));
						}

						break;

					case NotificationType.BondRemoved:
						if ((BondRemoved != null))
						{
							Bond bond = GraphInternalUtils.CreateBondFromJson(data, this.serviceClient.Session.PlayerId);
							BondRemoved(this, new BondRemovedEventArgs(bond));
						}

						break;

					case NotificationType.InviteReceived:
						if ((InviteReceived != null))
						{
							IncomingInvite incomingInvite = GraphInternalUtils.CreateIncomingInviteFromJson(data);
							InviteReceived(this, new InviteReceivedEventArgs(incomingInvite));
						}

						break;

					case NotificationType.InviteCanceled:
						if ((InviteCanceled != null))
						{
							OutgoingInvite outInvite = GraphInternalUtils.CreateOutgoingInviteFromJson(data);
							InviteCanceled(this, new InviteCanceledEventArgs(outInvite));
						}

						break;

					case NotificationType.Blocked:
						if ((Blocked != null))
						{
							IncomingBlock block = CreateIncomingBlockFromJson(data);
							Blocked(this, new BlockedEventArgs(block));
						}

						break;

					case NotificationType.Presence:
						if ((Presence != null))
						{
							PresenceInfo presenceInfo = CreatePresenceInfoFromJson(data);
							Presence(this, new PresenceEventArgs(presenceInfo));
						}
						// Unknown types match no case and are dropped without an event or a log
						// entry.
						break;
				}
			}
			catch (Exception e)
			{
				Log<GraphNotifierCommon>.Error(e, "Encountered an error while parsing notification json.");
			}
		}

		/// <summary>
		/// Creates an IncomingBlock from the json dictionary.
		/// The json is expected to match the following structure:
		/// {
		///     "from" : 
		///     {
		///         "playerId" : string
		///     },
		///     "created" : timestamp
		/// }
		/// </summary>
		private static IncomingBlock CreateIncomingBlockFromJson(Dictionary<string, object> json)
		{
			// Unlike links, a block always takes its sender from the payload, so "from" is
			// required.
			Dictionary<string, object> fromJson = json.GetDictionaryOrThrow("from");
			Pid from = new Pid(fromJson.GetStringOrThrow("playerId"));

			DateTime created = TimeUtil.TimestampToDateTime(json.GetLongOrThrow("created"));

			return new IncomingBlock(from, created);
		}

		/// <summary>
		/// Create a PresenceInfo from the json. The json must match the following structure
		///{
		///     "status" : "offline", // presence status the player reported
		///     "type : "friend", // type of relationship
		///     "from" : // origin of data
		///     {
		///         "playerId" : "myTestPlayerId" // player the is sending the data
		///     },
		///     "created" : 1358288000 // timestamp of change
		///}
		/// </summary>
		private static PresenceInfo CreatePresenceInfoFromJson(Dictionary<string, object> json)
		{
			Dictionary<string, object> fromJson = json.GetDictionaryOrThrow("from");
			Pid from = new Pid(fromJson.GetStringOrThrow("playerId"));

			string typeString = json.GetStringOrThrow("type");
			BondType type = (BondType)Enum.Parse(typeof(BondType), typeString, true);

			// An unrecognised status gives Unknown here instead of throwing. A bad "type", by
			// contrast, throws above and the whole notification is dropped.
			PresenceStatus status = GraphInternalUtils.ParsePresenceStatusFromJson(json);

			DateTime created = Wellezo.Core.Util.TimeUtil.TimestampToDateTime(json.GetLongOrThrow("created"));

			return new PresenceInfo(from, type, status, created);
		}
	}
}
