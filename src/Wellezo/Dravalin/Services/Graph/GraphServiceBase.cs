using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Graph
{
    /// <summary>
    /// Public access methods for the graph service
    /// </summary>
    public abstract class GraphServiceBase
    {
        // .:: GET ALL USER'S SOCIAL CONNECTIONS ::.

        /// <summary>
        /// Get all of the links from/to this asid of any channel and type
        /// </summary>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public abstract Task<CombinedLinksResult> GetLinks();

        /// <summary>
        /// Get the links for a user of a specific channel and with a type
        /// </summary>
        /// <param name="type">Only return results of this type</param>
        /// <param name="direction">Only return results where we are the actor or the recipient.</param>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public abstract Task<CombinedLinksResult> GetLinks(LinkType type, Direction direction);

        /// <summary>
        /// Get all of a user's links to this user
        /// </summary>
        /// <param name="filter">Set the options for what to request</param>
        /// <returns>Result with all of the links, respecting pagination.</returns>
        public abstract Task<CombinedLinksResult> GetLinks(GetLinksFilter filter);

        /// <summary>
        /// Get all of the bonds from/to this asid of any channel and type
        /// </summary>
        /// <returns>Result with all of the bonds, not respecting pagination.</returns>
        public abstract Task<BondsResult> GetBonds();

        /// <summary>
        /// Get the bonds for a user of a specific channel and with a type
        /// </summary>
        /// <param name="type">Only return results of this type</param>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public abstract Task<BondsResult> GetBonds(BondType type);

        /// <summary>
        /// Get all of a user's bonds to this user
        /// </summary>
        /// <param name="filter">Set the options for what to request</param>
        /// <returns>Result with all of the bonds, respecting pagination.</returns>
        public abstract Task<BondsResult> GetBonds(GetBondsFilter filter);

        //
        // .:: INVITES ::.  -e.g., sending friend or family requests.
        //

        /// <summary>
        /// Get all of the invites from/to this asid of any channel and type
        /// </summary>
        /// <returns>Result with all of the invites, not respecting pagination.</returns>
        public abstract Task<CombinedInvitesResult> GetInvites();

        /// <summary>
        /// Get the invites for a user of a specific channel and with a type
        /// </summary>
        /// <param name="type">Only return results of this type</param>
        /// <param name="direction">Only return results where we are the actor or the recipient.</param>
        /// <returns>Result with all of the links, not respecting pagination.</returns>
        public abstract Task<CombinedInvitesResult> GetInvites(BondType type, Direction direction);

        /// <summary>
        /// Get all of a user's invites to this user
        /// </summary>
        /// <param name="filter">Set the filters, paging, limiting, whatever.</param>
        /// <returns>Result with all of the links, respecting pagination.</returns>
        public abstract Task<CombinedInvitesResult> GetInvites(GetInvitesFilter filter);

        /// <summary>
        /// Send an invitation to a user for them to become a bond or link with a user, depending on the type.
        /// </summary>
        /// <param name="invitee">An Id for the user the invitation is being sent to. (This would be the one from the
        /// graph when getting your 'friends'.)</param>
        /// <param name="type">The relationship to establish. A valid friend request may return different results if the
        /// player was sent an invitation for type 'bond'</param>
        /// <returns>A Result representing the creation of an invite (or resulting creation of a bond/link if the other
        /// player already invited this player).</returns>
        public abstract Task<SendInviteResult> SendInvite(Pid invitee, BondType type);

        /// <summary>
        /// Send an invitation to multiple users for them to become a bond or link with users, depending on the type.
        /// </summary>
        /// <param name="invitees">An Ids for the users the invitations are being sent to. (This would be the ones from
        /// the graph when getting your 'friends'.)</param>
        /// <param name="type">The relationship to establish. A valid friend request may return different results if the
        /// player was sent an invitation for type 'bond'</param>
        /// <returns>A Result representing the creation of invites (or resulting creation of bonds/links if the other
        /// players already invited this player).</returns>
        public abstract Task<SendInvitesResult> SendInvites(IEnumerable<Pid> invitees, BondType type);

        /// <summary>
        /// Send an invitation to multiple users for them to become a bond or link with users, depending on the type.
        /// </summary>
        /// <param name="requestObjects">Contains the list of players and their type</param>
        /// <returns>A Result representing the creation of invites (or resulting creation of bonds/links if the other
        /// players already invited this player).</returns>
        public abstract Task<SendInvitesResult> SendInvites(IEnumerable<TypedPlayerRequestObject> requestObjects);

        /// <summary>
        /// Mark a specific invite as viewed.
        /// </summary>
        /// <param name="inviter">The Id of the player who sent the invitation.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<MarkInviteAsViewedResult> MarkInviteAsViewed(Pid inviter, BondType type);

        /// <summary>
        /// Mark all invites as viewed.
        /// </summary>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<MarkInvitesAsViewedResult> MarkInvitesAsViewed();

        /// <summary>
        /// Mark invites as viewed matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public abstract Task<MarkInvitesAsViewedResult> MarkInvitesAsViewed(MarkInvitesAsViewedFilter filter);

        /// <summary>
        /// Mark a specific link as viewed.
        /// </summary>
        /// <param name="with">The Id of the player with whom a new link has been established.</param>
        /// <param name="type">The type of link.</param>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<MarkLinkAsViewedResult> MarkLinkAsViewed(Pid with, LinkType type);

        /// <summary>
        /// Mark all links as viewed.
        /// </summary>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<MarkLinksAsViewedResult> MarkLinksAsViewed();

        /// <summary>
        /// Mark links as viewed matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public abstract Task<MarkLinksAsViewedResult> MarkLinksAsViewed(MarkLinksAsViewedFilter filter);

        /// <summary>
        /// Discard a specific incoming invite.
        /// </summary>
        /// <param name="inviter">The Id of the player who sent the invitation.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<DiscardIncomingInviteResult> DiscardIncomingInvite(Pid inviter, BondType type);

        /// <summary>
        /// Discard multiple incoming invites.
        /// </summary>
        /// <param name="inviters">The Ids of the players whose invitations should be discarded.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<DiscardIncomingInvitesResult> DiscardIncomingInvites(IEnumerable<Pid> inviters, BondType type);

        /// <summary>
        /// Discard incoming invites matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public abstract Task<DiscardIncomingInvitesResult> DiscardIncomingInvites(IncomingInviteDeletionFilter filter);

        /// <summary>
        /// Discard a specific outgoing invite.
        /// </summary>
        /// <param name="invitee">The Id of the player to whom an invite was sent.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<DiscardOutgoingInviteResult> DiscardOutgoingInvite(Pid invitee, BondType type);

        /// <summary>
        /// Discard multiple outgoing invites.
        /// </summary>
        /// <param name="invitees">The Ids of the players to whom invites were sent.</param>
        /// <param name="type">The type of invitation (bond or link).</param>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<DiscardOutgoingInvitesResult> DiscardOutgoingInvites(IEnumerable<Pid> invitees, BondType type);

        /// <summary>
        /// Discard outgoing invites matching the filter
        /// </summary>
        /// <param name="filter">Filters results</param>
        /// <returns>A result that signifies success</returns>
        public abstract Task<DiscardOutgoingInvitesResult> DiscardOutgoingInvites(OutgoingInviteDeletionFilter filter);

        /// <summary>
        /// Discard all invites (either sent or received).
        /// </summary>
        /// <returns>A Result that signifies success.</returns>
        public abstract Task<CombinedInvitesResult> DiscardAllInvites();

        /// <summary>
        /// Create a "one-way" relationship between two players. Use this instead of SendInvite for creating one-way
        /// relationships.
        /// </summary>
        /// <param name="player">The Id of the player to whom the link is pointed.</param>
        /// <param name="type">The type of link to establish.</param>
        /// <returns>A Result representing the creation of a one-way link.</returns>
        public abstract Task<CreateLinkResult> CreateLink(Pid player, LinkType type);

        /// <summary>
        /// Create multiple "one-way" relationships between a root player (the one requesting the relationship) and
        /// other players. Use this instead of SendInvite for creating one-way relationships.
        /// </summary>
        /// <param name="players">The Ids of the players to whom the links are pointed.</param>
        /// <param name="type">The type of link to establish.</param>
        /// <returns>A Result representing the creation of one-way links.</returns>
        public abstract Task<CreateLinksResult> CreateLinks(IEnumerable<Pid> players, LinkType type);

        /// <summary>
        /// Create multiple "one-way" relationships between a root player (the one requesting the relationship) and
        /// other players. Use this instead of SendInvite for creating one-way relationships.
        /// </summary>
        /// <param name="requestObjects">Contains the list of players and their type</param>
        /// <returns>A Result representing the creation of one-way links.</returns>
        public abstract Task<CreateLinksResult> CreateLinks(IEnumerable<TypedPlayerRequestObject> requestObjects);

        /// <summary>
        /// Delete a link between a user and another player.
        /// </summary>
        /// <param name="with">The Id of the target player of the link.</param>
        /// <param name="type">The type of link to delete.</param>
        /// <returns>A Result representing the deletion of the link.</returns>
        public abstract Task<DeleteLinkResult> DeleteLink(Pid with, LinkType type);

        /// <summary>
        /// Delete links between a user and multiple player.
        /// </summary>
        /// <param name="with">The Ids of the target players of the links.</param>
        /// <param name="type">The type of links to delete.</param>
        /// <returns>A Result representing the deletion of the links.</returns>
        public abstract Task<DeleteLinksResult> DeleteLinks(IEnumerable<Pid> with, LinkType type);

        /// <summary>
        /// Delete links between a user and multiple player matching the filter criteria.
        /// </summary>
        /// <param name="filter">Filtering criteria.</param>
        /// <returns>A Result representing the deletion of the links.</returns>
        public abstract Task<DeleteLinksResult> DeleteLinks(LinkDeletionFilter filter);

        /// <summary>
        /// Delete all links between a user and all other players.
        /// </summary>
        /// <returns>A Result representing the deletion of the links.</returns>
        public abstract Task<DeleteLinksResult> DeleteAllLinks();

        /// <summary>
        /// Mark a bond the user or an observer has with another player as viewed
        /// </summary>
        /// <param name="with">The Id of the target player of the bond.</param>
        /// <param name="type">The type of bond to mark as viewed.</param>
        /// <returns>A result that represents the success or failure of the information.</returns>
        public abstract Task<BondResult> MarkBondAsViewed(Pid with, BondType type);
        /// <summary>
        /// Mark the bonds the user or an observer has as viewed
        /// </summary>
        /// <returns>A result that represents the success or failure of the information.</returns>
        public abstract Task<BondsResult> MarkBondsAsViewed();
        /// <summary>
        /// Mark the bonds the user or an observer has matching the filter as viewed
        /// </summary>
        /// <param name="filter">The filter settings for which bonds to filter on</param>
        /// <returns>A result that represents the success or failure of the information.</returns>
        public abstract Task<BondsResult> MarkBondsAsViewed(MarkBondsAsViewedFilter filter);

        /// <summary>
        /// Delete a bond the user or an observer has with another player
        /// </summary>
        /// <param name="with">The Id of the target player of the bond.</param>
        /// <param name="type">The type of bond to delete.</param>
        /// <returns>A Result representing the deletion of the bond.</returns>
        public abstract Task<BondResult> DeleteBond(Pid with, BondType type);
        /// <summary>
        /// Delete multiple bonds a user or an observer has with other players
        /// </summary>
        /// <param name="with">The Ids of the target players for bonds to be deleted.</param>
        /// <param name="type">The type of bonds to delete.</param>
        /// <returns>A Result representing the deletion of the bonds.</returns>
        public abstract Task<BondsResult> DeleteBonds(IEnumerable<Pid> with, BondType type);
        /// <summary>
        /// Delete bonds a user or an observer has with other players matching the filter.
        /// </summary>
        /// <param name="filter">The settings for filtering which bonds to delete in a Dictionary.</param>
        /// <returns>A Result representing the deletion of the bonds.</returns>
        public abstract Task<BondsResult> DeleteBonds(BondDeletionFilter filter);
        /// <summary>
        /// Delete all bonds a user or an observer has with all other players.
        /// </summary>
        /// <returns>A Result representing the deletion of the bonds.</returns>
        public abstract Task<BondsResult> DeleteAllBonds();

        //
        // .:: BLOCKED PLAYERS ::.  Access methods for graph service's '<player>/blocked' pseudo-social channel
        //

        /// <summary>
        /// Mark a player as "blocked". The player will not be acknowledged by the system, and will not receive any
        /// invites from other players.
        /// </summary>
        /// <param name="player">Id of the player to mark as blocked.</param>
        /// <returns>Result from server.</returns>
        public abstract Task<BlockPlayerResult> BlockPlayer(Pid player);

        /// <summary>
        /// Mark other players as "blocked". The player will not be acknowledged by the system, and will not receive any
        /// invites from other players.
        /// </summary>
        /// <param name="players">Iterator of Pids of players to mark as blocked.</param>
        /// <returns>Result from server.</returns>
        public abstract Task<BlockPlayersResult> BlockPlayers(IEnumerable<Pid> players);

        /// <summary>
        /// Mark other players as "blocked". The player will not be acknowledged by the system, and will not receive any
        /// invites from other players.
        /// </summary>
        /// <param name="requestObjects">Request objects containing pid of the players to block</param>
        /// <returns>Result from server.</returns>
        public abstract Task<BlockPlayersResult> BlockPlayers(IEnumerable<BasicPlayerRequestObject> requestObjects);

        /// <summary>
        /// Mark player as "unblocked".
        /// </summary>
        /// <param name="player">Id of the player to unblock.</param>
        public abstract Task<BlockDatumResult> UnblockPlayer(Pid player);

        /// <summary>
        /// Mark other players as "unblocked".
        /// </summary>
        /// <param name="players">Collection of the players to unblock.</param>
        public abstract Task<BlockDataResult> UnblockPlayers(IEnumerable<Pid> players);

        /// <summary>
        /// Mark other players as "unblocked" with some configurable filter settings.
        /// </summary>
        /// <param name="filter">Entry for getting relevant persons based on settings.</param>
        public abstract Task<BlockDataResult> UnblockPlayers(UnblockPlayersFilter filter);

        /// <summary>
        /// Mark all players as "unblocked"
        /// </summary>
        public abstract Task<BlockDataResult> UnblockAllPlayers();

        /// <summary>
        /// Gets the players blocked by a user or an observer
        /// </summary>
        public abstract Task<BlockDataResult> GetBlockedPlayers();

        /// <summary>
        /// Gets the players blocked by a user or an observer matching the filter.
        /// </summary>
        /// <param name="filter">How to filter the results.</param>
        public abstract Task<BlockDataResult> GetBlockedPlayers(GetBlockedPlayersFilter filter);
    }
}
