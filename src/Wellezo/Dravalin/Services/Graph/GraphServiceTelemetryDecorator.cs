using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
    /**
     * Class to decorate a graph service implementation with telemetry.
     */
    public class GraphServiceTelemetryDecorator : GraphServiceBase
    {
        #region variables/constructor

        // the underlying implementation, all graph calls will end up here
        private readonly GraphServiceBase decoratedInstance;
        // the telemetry instance, used to record code flows + recorded events
        private readonly AnalyticsTelemetryBase analyticsTelemetry;
        // to be passed to every telemetry call. indicates which file the telemetry came from.
        private readonly string userData;

        /**
         * Create a new GraphServiceTelemetryDecorator which wraps the decoratedInstance. It will produce telemetry using
         * the provide analyticsTelemetry instance, with each message having the value userData which identifies the file the
         * telemetry is coming from.
         */
        public GraphServiceTelemetryDecorator(GraphServiceBase decoratedInstance, AnalyticsTelemetryBase analyticsTelemetry, string userData)
        {
            // No argument is checked for null here. A null decoratedInstance or analyticsTelemetry
            // only fails on the first graph call, either in BeginTelemetry or when the inner
            // method is invoked.
            this.decoratedInstance = decoratedInstance;
            this.analyticsTelemetry = analyticsTelemetry;
            // The same userData string is attached to every code flow and recorded event this
            // instance starts, so one decorator always reports under one source.
            this.userData = userData;
        }

        #endregion

        //
        // .:: GET ALL USER'S SOCIAL CONNECTIONS ::.
        //

        /// <summary>
        /// Get all of the links from/to this asid of any channel and type
        /// </summary>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public override Task<CombinedLinksResult> GetLinks()
        {
            // The label passed to BeginTelemetry identifies this call in analytics and is used for
            // both the code flow and the recorded event. Each overload has its own label so calls
            // can be told apart, and renaming one starts a new series. BeginTelemetry runs before
            // the inner call is made, so the start is recorded before any of the inner service's
            // work.
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetLinks()");
            // The inner call is evaluated as an argument, after telemetry has begun. If it throws
            // before returning a task, EndTelemetryWithCallback is never reached and nothing ends
            // the code flow or recorded event begun above.
            return this.EndTelemetryWithCallback<CombinedLinksResult>(telemetryData, decoratedInstance.GetLinks());
        }

        /// <summary>
        /// Get the links for a user of a specific channel and with a type
        /// </summary>
        /// <param name="type">Only return results of this type</param>
        /// <param name="direction">Only return results where we are the actor or the recipient.</param>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public override Task<CombinedLinksResult> GetLinks(LinkType type, Direction direction)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetLinks(type, direction)");
            // The label names parameters, not values, so calls with different type or direction
            // arguments fall under the same label.
            return this.EndTelemetryWithCallback<CombinedLinksResult>(telemetryData, decoratedInstance.GetLinks(type, direction));
        }

        /// <summary>
        /// Get all of a user's links to this user
        /// </summary>
        /// <param name="filter">Set the options for what to request</param>
        /// <returns>Result with all of the links, respecting pagination.</returns>
        public override Task<CombinedLinksResult> GetLinks(GetLinksFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetLinks(filter)");
            // The filter goes to the inner service as is. The decorator neither reads nor
            // validates it, so an invalid filter shows up only through the inner result's success
            // flag.
            return this.EndTelemetryWithCallback<CombinedLinksResult>(telemetryData, decoratedInstance.GetLinks(filter));
        }

        /// <summary>
        /// Get all of the bonds from/to this asid of any channel and type
        /// </summary>
        /// <returns>Result with all of the bonds, not respecting pagination.</returns>
        public override Task<BondsResult> GetBonds()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetBonds()");
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.GetBonds());
        }

        /// <summary>
        /// Get the bonds for a user of a specific channel and with a type
        /// </summary>
        /// <param name="type">Only return results of this type</param>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public override Task<BondsResult> GetBonds(BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetBonds(type)");
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.GetBonds(type));
        }

        /// <summary>
        /// Get all of a user's bonds to this user
        /// </summary>
        /// <param name="filter">Set the options for what to request</param>
        /// <returns>Result with all of the bonds, respecting pagination.</returns>
        public override Task<BondsResult> GetBonds(GetBondsFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetBonds(filter)");
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.GetBonds(filter));
        }

        //
        // .:: INVITES ::.  -e.g., sending friend or family requests.
        //

        /// <summary>
        /// Get all of the invites from/to this asid of any channel and type
        /// </summary>
        /// <returns>Result with all of the invites, not respecting pagination.</returns>
        public override Task<CombinedInvitesResult> GetInvites()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetInvites()");
            return this.EndTelemetryWithCallback<CombinedInvitesResult>(telemetryData, decoratedInstance.GetInvites());
        }

        /// <summary>
        /// Get the invites for a user of a specific channel and with a type
        /// </summary>
        /// <param name="type">Only return results of this type</param>
        /// <param name="direction">Only return results where we are the actor or the recipient.</param>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public override Task<CombinedInvitesResult> GetInvites(BondType type, Direction direction)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetInvites(type, direction)");
            return this.EndTelemetryWithCallback<CombinedInvitesResult>(telemetryData, decoratedInstance.GetInvites(type, direction));
        }

        /// <summary>
        /// Get all of a user's invites to this user
        /// </summary>
        /// <param name="filter">Set the filters, paging, limiting, whatever.</param>
        /// <returns>Result with all of the links, respecting pagination.</returns>
        public override Task<CombinedInvitesResult> GetInvites(GetInvitesFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetInvites(filter)");
            return this.EndTelemetryWithCallback<CombinedInvitesResult>(telemetryData, decoratedInstance.GetInvites(filter));
        }

        /// <summary>
        /// Send an invitation to a user for them to become a bond or link with a user, depending on the type.
        /// </summary>
        /// <param name="invitee">An Id for the user the invitation is being sent to. (This would be the one from the
        /// graph when getting your 'friends'.)</param>
        /// <param name="type">The relationship to establish. A valid friend request may return different results if the
        /// player was sent an invitation for type 'bond'</param>
        /// <returns>A Result representing the creation of an invite (or resulting creation of a bond/link if the other
        /// player already invited this player).</returns>
        public override Task<SendInviteResult> SendInvite(Pid invitee, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.SendInvite(invitee, type)");
            // When the other player has already invited this one, the inner result may describe a
            // created bond or link rather than an invite. Telemetry still records only
            // IsSuccessful or the error code, not which of the two happened.
            return this.EndTelemetryWithCallback<SendInviteResult>(telemetryData, decoratedInstance.SendInvite(invitee, type));
        }

        /// <summary>
        /// Send an invitation to multiple users for them to become a bond or link with users, depending on the type.
        /// </summary>
        /// <param name="invitees">An Ids for the users the invitations are being sent to. (This would be the ones from
        /// the graph when getting your 'friends'.)</param>
        /// <param name="type">The relationship to establish. A valid friend request may return different results if the
        /// player was sent an invitation for type 'bond'</param>
        /// <returns>A Result representing the creation of invites (or resulting creation of bonds/links if the other
        /// players already invited this player).</returns>
        public override Task<SendInvitesResult> SendInvites(IEnumerable<Pid> invitees, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.SendInvites(invitees, type)");
            // The invitees sequence is handed to the inner service unenumerated, so its
            // enumeration cost and timing belong to that service.
            return this.EndTelemetryWithCallback<SendInvitesResult>(telemetryData, decoratedInstance.SendInvites(invitees, type));
        }

        /// <summary>
        /// Send an invitation to multiple users for them to become a bond or link with users, depending on the type.
        /// </summary>
        /// <param name="requestObjects">Contains the list of players and their type</param>
        /// <returns>A Result representing the creation of invites (or resulting creation of bonds/links if the other
        /// players already invited this player).</returns>
        public override Task<SendInvitesResult> SendInvites(IEnumerable<TypedPlayerRequestObject> requestObjects)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.SendInvites(requestOjects)");
            return this.EndTelemetryWithCallback<SendInvitesResult>(telemetryData, decoratedInstance.SendInvites(requestObjects));
        }

        /// <summary>
        /// Mark a specific invite as viewed.
        /// </summary>
        /// <param name="inviter">The Id of the player who sent the invitation.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public override Task<MarkInviteAsViewedResult> MarkInviteAsViewed(Pid inviter, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkInviteAsViewed(inviter, type)");
            return this.EndTelemetryWithCallback<MarkInviteAsViewedResult>(telemetryData, decoratedInstance.MarkInviteAsViewed(inviter, type));
        }

        /// <summary>
        /// Mark all invites as viewed.
        /// </summary>
        /// <returns>A Result that signifies success.</returns>
        public override Task<MarkInvitesAsViewedResult> MarkInvitesAsViewed()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkInvitesAsViewed()");
            return this.EndTelemetryWithCallback<MarkInvitesAsViewedResult>(telemetryData, decoratedInstance.MarkInvitesAsViewed());
        }

        /// <summary>
        /// Mark invites as viewed matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public override Task<MarkInvitesAsViewedResult> MarkInvitesAsViewed(MarkInvitesAsViewedFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkInvitesAsViewed(filter)");
            return this.EndTelemetryWithCallback<MarkInvitesAsViewedResult>(telemetryData, decoratedInstance.MarkInvitesAsViewed(filter));
        }

        /// <summary>
        /// Mark a specific link as viewed.
        /// </summary>
        /// <param name="with">The Id of the player with whom a new link has been established.</param>
        /// <param name="type">The type of link.</param>
        /// <returns>A Result that signifies success.</returns>
        public override Task<MarkLinkAsViewedResult> MarkLinkAsViewed(Pid with, LinkType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkLinkAsViewed(with, type)");
            return this.EndTelemetryWithCallback<MarkLinkAsViewedResult>(telemetryData, decoratedInstance.MarkLinkAsViewed(with, type));
        }

        /// <summary>
        /// Mark all links as viewed.
        /// </summary>
        /// <returns>A Result that signifies success.</returns>
        public override Task<MarkLinksAsViewedResult> MarkLinksAsViewed()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkLinksAsViewed()");
            return this.EndTelemetryWithCallback<MarkLinksAsViewedResult>(telemetryData, decoratedInstance.MarkLinksAsViewed());
        }

        /// <summary>
        /// Mark links as viewed matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public override Task<MarkLinksAsViewedResult> MarkLinksAsViewed(MarkLinksAsViewedFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkLinksAsViewed(filter)");
            return this.EndTelemetryWithCallback<MarkLinksAsViewedResult>(telemetryData, decoratedInstance.MarkLinksAsViewed(filter));
        }

        /// <summary>
        /// Discard a specific incoming invite.
        /// </summary>
        /// <param name="inviter">The Id of the player who sent the invitation.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public override Task<DiscardIncomingInviteResult> DiscardIncomingInvite(Pid inviter, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DiscardIncomingInvite(inviter, type)");
            return this.EndTelemetryWithCallback<DiscardIncomingInviteResult>(telemetryData, decoratedInstance.DiscardIncomingInvite(inviter, type));
        }

        /// <summary>
        /// Discard multiple incoming invites.
        /// </summary>
        /// <param name="inviters">The Ids of the players whose invitations should be discarded.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public override Task<DiscardIncomingInvitesResult> DiscardIncomingInvites(IEnumerable<Pid> inviters, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DiscardIncomingInvites(inviters, type)");
            return this.EndTelemetryWithCallback<DiscardIncomingInvitesResult>(telemetryData, decoratedInstance.DiscardIncomingInvites(inviters, type));
        }

        /// <summary>
        /// Discard incoming invites matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public override Task<DiscardIncomingInvitesResult> DiscardIncomingInvites(IncomingInviteDeletionFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DiscardIncomingInvites(filter)");
            return this.EndTelemetryWithCallback<DiscardIncomingInvitesResult>(telemetryData, decoratedInstance.DiscardIncomingInvites(filter));
        }

        /// <summary>
        /// Discard a specific outgoing invite.
        /// </summary>
        /// <param name="invitee">The Id of the player to whom an invite was sent.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public override Task<DiscardOutgoingInviteResult> DiscardOutgoingInvite(Pid invitee, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DiscardOutgoingInvite(invitee, type)");
            return this.EndTelemetryWithCallback<DiscardOutgoingInviteResult>(telemetryData, decoratedInstance.DiscardOutgoingInvite(invitee, type));
        }

        /// <summary>
        /// Discard multiple outgoing invites.
        /// </summary>
        /// <param name="invitees">The Ids of the players to whom invites were sent.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public override Task<DiscardOutgoingInvitesResult> DiscardOutgoingInvites(IEnumerable<Pid> invitees, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DiscardOutgoingInvites(invitees, type)");
            return this.EndTelemetryWithCallback<DiscardOutgoingInvitesResult>(telemetryData, decoratedInstance.DiscardOutgoingInvites(invitees, type));
        }

        /// <summary>
        /// Discard outgoing invites matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public override Task<DiscardOutgoingInvitesResult> DiscardOutgoingInvites(OutgoingInviteDeletionFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DiscardOutgoingInvites(filter)");
            return this.EndTelemetryWithCallback<DiscardOutgoingInvitesResult>(telemetryData, decoratedInstance.DiscardOutgoingInvites(filter));
        }

        /// <summary>
        /// Discard all invites (either sent or received).
        /// </summary>
        /// <returns>A Result that signifies success.</returns>
        public override Task<CombinedInvitesResult> DiscardAllInvites()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DiscardAllInvites()");
            // This reports success or failure for the whole discard as one code flow, not one per
            // invite.
            return this.EndTelemetryWithCallback<CombinedInvitesResult>(telemetryData, decoratedInstance.DiscardAllInvites());
        }

        /// <summary>
        /// Create a "one-way" relationship between two players. Use this instead of SendInvite for creating one-way
        /// relationships.
        /// </summary>
        /// <param name="player">The Id of the player to whom the link is pointed.</param>
        /// <param name="type">The type of link to establish.</param>
        /// <returns>A Result representing the creation of a one-way link.</returns>
        public override Task<CreateLinkResult> CreateLink(Pid player, LinkType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.CreateLink(player, type)");
            return this.EndTelemetryWithCallback<CreateLinkResult>(telemetryData, decoratedInstance.CreateLink(player, type));
        }

        /// <summary>
        /// Create multiple "one-way" relationships between a root player (the one requesting the relationship) and
        /// other players. Use this instead of SendInvite for creating one-way relationships.
        /// </summary>
        /// <param name="players">The Ids of the players to whom the links are pointed.</param>
        /// <param name="type">The type of link to establish.</param>
        /// <returns>A Result representing the creation of one-way links.</returns>
        public override Task<CreateLinksResult> CreateLinks(IEnumerable<Pid> players, LinkType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.CreateLinks(players, type)");
            return this.EndTelemetryWithCallback<CreateLinksResult>(telemetryData, decoratedInstance.CreateLinks(players, type));
        }

        /// <summary>
        /// Create multiple "one-way" relationships between a root player (the one requesting the relationship) and
        /// other players. Use this instead of SendInvite for creating one-way relationships.
        /// </summary>
        /// <param name="requestObjects">Contains the list of players and their type</param>
        /// <returns>A Result representing the creation of one-way links.</returns>
        public override Task<CreateLinksResult> CreateLinks(IEnumerable<TypedPlayerRequestObject> requestObjects)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.CreateLinks(requestObjects)");
            return this.EndTelemetryWithCallback<CreateLinksResult>(telemetryData, decoratedInstance.CreateLinks(requestObjects));
        }

        /// <summary>
        /// Delete a link between a user and another player.
        /// </summary>
        /// <param name="with">The Id of the target player of the link.</param>
        /// <param name="type">The type of link to delete.</param>
        /// <returns>A Result representing the deletion of the link.</returns>
        public override Task<DeleteLinkResult> DeleteLink(Pid with, LinkType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteLink(with, type)");
            return this.EndTelemetryWithCallback<DeleteLinkResult>(telemetryData, decoratedInstance.DeleteLink(with, type));
        }

        /// <summary>
        /// Delete links between a user and multiple player.
        /// </summary>
        /// <param name="with">The Ids of the target players of the links.</param>
        /// <param name="type">The type of links to delete.</param>
        /// <returns>A Result representing the deletion of the links.</returns>
        public override Task<DeleteLinksResult> DeleteLinks(IEnumerable<Pid> with, LinkType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteLink(with, type)");
            return this.EndTelemetryWithCallback<DeleteLinksResult>(telemetryData, decoratedInstance.DeleteLinks(with, type));
        }

        /// <summary>
        /// Delete links between a user and multiple player matching the filter criteria.
        /// </summary>
        /// <param name="filter">Filtering criteria.</param>
        /// <returns>A Result representing the deletion of the links.</returns>
        public override Task<DeleteLinksResult> DeleteLinks(LinkDeletionFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteLinks(filter)");
            return this.EndTelemetryWithCallback<DeleteLinksResult>(telemetryData, decoratedInstance.DeleteLinks(filter));
        }

        /// <summary>
        /// Delete all links between a user and all other players.
        /// </summary>
        /// <returns>A Result representing the deletion of the links.</returns>
        public override Task<DeleteLinksResult> DeleteAllLinks()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteAllLinks()");
            // Same as other bulk calls: a single success or failure is recorded, regardless of how
            // many links were removed.
            return this.EndTelemetryWithCallback<DeleteLinksResult>(telemetryData, decoratedInstance.DeleteAllLinks());
        }

        /// <summary>
        /// Mark a bond the user or an observer has with another player as viewed
        /// </summary>
        /// <param name="with">The Id of the target player of the bond.</param>
        /// <param name="type">The type of bond to mark as viewed.</param>
        /// <returns>A result that represents the success or failure of the information.</returns>
        public override Task<BondResult> MarkBondAsViewed(Pid with, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkBondAsViewed(with, type)");
            return this.EndTelemetryWithCallback<BondResult>(telemetryData, decoratedInstance.MarkBondAsViewed(with, type));
        }

        /// <summary>
        /// Mark the bonds the user or an observer has as viewed
        /// </summary>
        /// <returns>A result that represents the success or failure of the information.</returns>
        public override Task<BondsResult> MarkBondsAsViewed()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkBondsAsViewed()");
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.MarkBondsAsViewed());
        }

        /// <summary>
        /// Mark the bonds the user or an observer has matching the filter as viewed
        /// </summary>
        /// <param name="filter">The filter settings for which bonds to filter on</param>
        /// <returns>A result that represents the success or failure of the information.</returns>
        public override Task<BondsResult> MarkBondsAsViewed(MarkBondsAsViewedFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.MarkBondsAsViewed(filter)");
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.MarkBondsAsViewed(filter));
        }

        /// <summary>
        /// Delete a bond the user or an observer has with another player
        /// </summary>
        /// <param name="with">The Id of the target player of the bond.</param>
        /// <param name="type">The type of bond to delete.</param>
        /// <returns>A Result representing the deletion of the bond.</returns>
        public override Task<BondResult> DeleteBond(Pid with, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteBond(with, type)");
            return this.EndTelemetryWithCallback<BondResult>(telemetryData, decoratedInstance.DeleteBond(with, type));
        }

        /// <summary>
        /// Delete multiple bonds a user or an observer has with other players
        /// </summary>
        /// <param name="with">The Ids of the target players for bonds to be deleted.</param>
        /// <param name="type">The type of bonds to delete.</param>
        /// <returns>A Result representing the deletion of the bonds.</returns>
        public override Task<BondsResult> DeleteBonds(IEnumerable<Pid> with, BondType type)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteBonds(with, type)");
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.DeleteBonds(with, type));
        }

        /// <summary>
        /// Delete bonds a user or an observer has with other players matching the filter.
        /// </summary>
        /// <param name="filter">The settings for filtering which bonds to delete in a Dictionary.</param>
        /// <returns>A Result representing the deletion of the bonds.</returns>
        public override Task<BondsResult> DeleteBonds(BondDeletionFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteBonds(filter)");
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.DeleteBonds(filter));
        }

        /// <summary>
        /// Delete all bonds a user or an observer has with all other players.
        /// </summary>
        /// <returns>A Result representing the deletion of the bonds.</returns>
        public override Task<BondsResult> DeleteAllBonds()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.DeleteAllBonds()");
            // One code flow covers the deletion of every bond, so partial outcomes inside the
            // result are not reflected in the telemetry label.
            return this.EndTelemetryWithCallback<BondsResult>(telemetryData, decoratedInstance.DeleteAllBonds());
        }

        /// <summary>
        /// Mark a player as "blocked". The player will not be acknowledged by the system, and will not receive any
        /// invites from other players.
        /// </summary>
        /// <param name="player">Id of the player to mark as blocked.</param>
        /// <returns>Result from server.</returns>
        public override Task<BlockPlayerResult> BlockPlayer(Pid player)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.BlockPlayer(player)");
            // Blocking calls go through the same begin/end pairing as the rest of the service, so
            // a blocked-player failure is reported with the error code from its result.
            return this.EndTelemetryWithCallback<BlockPlayerResult>(telemetryData, decoratedInstance.BlockPlayer(player));
        }

        /// <summary>
        /// Mark other players as "blocked". The player will not be acknowledged by the system, and will not receive any
        /// invites from other players.
        /// </summary>
        /// <param name="players">Iterator of Pids of players to mark as blocked.</param>
        /// <returns>Result from server.</returns>
        public override Task<BlockPlayersResult> BlockPlayers(IEnumerable<Pid> players)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.BlockPlayers(players)");
            return this.EndTelemetryWithCallback<BlockPlayersResult>(telemetryData, decoratedInstance.BlockPlayers(players));
        }

        /// <summary>
        /// Mark other players as "blocked". The player will not be acknowledged by the system, and will not receive any
        /// invites from other players.
        /// </summary>
        /// <param name="requestObjects">Request objects containing pid of the players to block</param>
        /// <returns>Result from server.</returns>
        public override Task<BlockPlayersResult> BlockPlayers(IEnumerable<BasicPlayerRequestObject> requestObjects)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.BlockPlayers(requestObjects)");
            return this.EndTelemetryWithCallback<BlockPlayersResult>(telemetryData, decoratedInstance.BlockPlayers(requestObjects));
        }

        /// <summary>
        /// Mark player as "unblocked".
        /// </summary>
        /// <param name="player">Id of the player to unblock.</param>
        public override Task<BlockDatumResult> UnblockPlayer(Pid player)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.UnblockPlayer(player)");
            return this.EndTelemetryWithCallback<BlockDatumResult>(telemetryData, decoratedInstance.UnblockPlayer(player));
        }

        /// <summary>
        /// Mark other players as "unblocked".
        /// </summary>
        /// <param name="players">Collection of the players to unblock.</param>
        public override Task<BlockDataResult> UnblockPlayers(IEnumerable<Pid> players)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.UnblockPlayers(players)");
            return this.EndTelemetryWithCallback<BlockDataResult>(telemetryData, decoratedInstance.UnblockPlayers(players));
        }

        /// <summary>
        /// Mark other players as "unblocked" with some configurable filter settings.
        /// </summary>
        /// <param name="filter">Entry for getting relevant persons based on settings.</param>
        public override Task<BlockDataResult> UnblockPlayers(UnblockPlayersFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.UnblockPlayers(filter)");
            return this.EndTelemetryWithCallback<BlockDataResult>(telemetryData, decoratedInstance.UnblockPlayers(filter));
        }

        /// <summary>
        /// Mark all players as "unblocked"
        /// </summary>
        public override Task<BlockDataResult> UnblockAllPlayers()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.UnblockAllPlayers()");
            return this.EndTelemetryWithCallback<BlockDataResult>(telemetryData, decoratedInstance.UnblockAllPlayers());
        }

        /// <summary>
        /// Gets the players blocked by a user or an observer
        /// </summary>
        public override Task<BlockDataResult> GetBlockedPlayers()
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetBlockedPlayers()");
            // Reads are recorded like writes. Every wrapped call, including plain queries,
            // produces one code flow and one recorded event.
            return this.EndTelemetryWithCallback<BlockDataResult>(telemetryData, decoratedInstance.GetBlockedPlayers());
        }

        /// <summary>
        /// Gets the players blocked by a user or an observer matching the filter.
        /// </summary>
        /// <param name="filter">How to filter the results.</param>
        public override Task<BlockDataResult> GetBlockedPlayers(GetBlockedPlayersFilter filter)
        {
            TelemetryData telemetryData = this.BeginTelemetry("GraphService.GetBlockedPlayers(filter)");
            return this.EndTelemetryWithCallback<BlockDataResult>(telemetryData, decoratedInstance.GetBlockedPlayers(filter));
        }

        #region telemetry methods

        // marker object to hold data needed by telemetry
        protected struct TelemetryData
        {
            /// <summary>
            /// This is a struct, so each call gets its own copy. The lambda in
            /// EndTelemetryWithCallback captures its own copy, and concurrent calls never share
            /// ids.
            /// </summary>
            public CodeFlowId CodeFlowId;
            public RecordedEventId RecordedEventId;
        }

        /**
         * Begin telemetry recording - takes a string argument which identifies the particular part of the overall api being
         * accessed.
         */
        protected TelemetryData BeginTelemetry(string methodId)
        {
            TelemetryData telemetryData = new TelemetryData();
            // The ids are written straight into the struct's fields through out parameters. The
            // code flow starts before the recorded event, both under the same methodId and
            // userData.
            analyticsTelemetry.BeginCodeFlow(methodId, userData, out telemetryData.CodeFlowId);
            analyticsTelemetry.BeginRecordedEvent(methodId, userData, out telemetryData.RecordedEventId);
            return telemetryData;
        }

        /**Finish telemetry recording */
        protected void FinishTelemetry<T>(Task<T> task, TelemetryData telemetryData) where T: Result
        {
            // The callback normally runs after the task finishes. The not-completed branch below
            // keeps a code flow from being left open if it is ever invoked early, ending it as a
            // failure with "TaskNotCompleted".
            if (task.IsCompleted)
            {
                // Faulted and canceled are checked before Result is read. Reading Result on a
                // faulted or canceled task rethrows, which would skip both end calls.
                if (task.IsFaulted)
                {
                    analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, "TaskFaulted");
                }
                else if (task.IsCanceled)
                {
                    // A canceled task has no result to inspect, so it is recorded under its own
                    // failure reason rather than an error code.
                    analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, "TaskCanceled");
                }
                else
                {
                    // This is reached only for a task that ran to completion, so Result returns
                    // without blocking or throwing.
                    T result = task.Result;

                    // The T : Result constraint is what makes IsSuccessful and ErrorInfo available
                    // here. A task that completes normally can still carry a service-level
                    // failure, and that is reported as a failure, not as success.
                    if (result.IsSuccessful)
                    {
                        analyticsTelemetry.EndCodeFlowWithSuccess(telemetryData.CodeFlowId, "success");
                    }
                    else
                    {
                        // The failure reason is the error value's string form, so the analytics
                        // reason text follows the names of that error type. Nothing here handles a
                        // null ErrorInfo on an unsuccessful result.
                        analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, result.ErrorInfo.Error.ToString());
                    }
                }
            }
            else
            {
                // This is reported as a failure because no outcome could be read yet, even though
                // the task may still succeed later.
                analyticsTelemetry.EndCodeFlowWithFailure(telemetryData.CodeFlowId, "TaskNotCompleted");
            }

            // Every path above ends the code flow exactly once and then reaches this line. So each
            // BeginTelemetry has exactly one matching code flow end and one recorded event end.
            analyticsTelemetry.EndRecordedEvent(telemetryData.RecordedEventId);
        }

        /**
         * Attach a callback to this task to perform telemetry processing, then return the task.
         */
        protected Task<T> EndTelemetryWithCallback<T>(TelemetryData telemetryData, Task<T> task) where T: Result
        {
            // telemetryData is captured by value. The callback sees the ids from this call's
            // BeginTelemetry even if other calls run in between.
            return task.Callback<T, T>(task2 =>
            {
                // Telemetry is finished before the task is handed back, so the end is recorded
                // before the continuation's result is produced.
                this.FinishTelemetry(task2, telemetryData);

                // The inner task is returned unchanged, so callers see the same result, fault or
                // cancellation the wrapped service produced. The decorator only observes.
                return task2;
            });
        }

        #endregion
    }
}
