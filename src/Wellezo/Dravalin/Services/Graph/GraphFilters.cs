using System.Collections.Generic;
using Wellezo.Dravalin.Services.Common;
using UnityEngine;

namespace Wellezo.Dravalin.Services.Graph
{
    /// <summary>
    /// Range object for filtering dates and pagination.
    /// </summary>
    public class FilterRange
    {
        /// <summary>
        /// Neither bound is checked. Start may exceed End or be negative, and it is sent as given.
        /// </summary>
        public FilterRange(int start, int end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Start of the range
        /// </summary>
        public readonly int Start;
        /// <summary>
        /// End of the range
        /// </summary>
        public readonly int End;

        /// <summary>
        /// Convert this range to a string representation for submitting via REST
        /// </summary>
        /// <returns>Start followed by a comma and then end</returns>
        public override string ToString()
        {
            // For example, new FilterRange(0, 50) gives "0,50" and new FilterRange(-7, 0) gives
            // "-7,0". The same format is used whether the range is an age or a page.
            return this.Start + "," + this.End;
        }
    }

    /// <summary>
    /// Limit object for filtering.
    /// </summary>
    public class FilterLimit
    {
        public FilterLimit(int limit)
        {
            // Zero and negative limits are stored as given. No bound is enforced here.
            this.Limit = limit;
        }

        /// <summary>
        /// Set the number of items to return
        /// </summary>
        public readonly int Limit;

        /// <summary>
        /// Convert this limit to a string for submitting to the server.
        /// </summary>
        /// <returns>The limit in a string</returns>
        public override string ToString()
        {
            // For example, new FilterLimit(25) gives "25".
            return this.Limit.ToString();
        }
    }

    /// <summary>
    /// Set base information for nameaddition settings, leave null if not using name addition
    /// </summary>
    public abstract class FilterCommon
    {
        /// <summary>
        /// The namespace of your game to retrieve from PlayerAttributes. Specify attributes you want retrieved
        /// in NameAdditionAttributes. Leave this null to not retrieve PlayerAttributes
        /// </summary>
        public string NameAdditionNamespace;

        /// <summary>
        /// The player attributes to request for the corresponding ASID.s
        /// </summary>
        public IEnumerable<string> NameAdditionAttributes;

        /// <summary>
        /// Whether or not you want presence information retrieved along with each ASID. If no player attributes
        /// are being requested then decide this.
        /// </summary>
        public bool IncludePresenceAddition;

        /// <summary>
        /// Tests if this namefilter is proper
        /// </summary>
        /// <returns>returns true if this NameAdditionFilter is valid</returns>
        public virtual bool IsValid()
        {
            // This is valid when no attributes are requested, or when a namespace is given. An
            // empty but non-null attribute list still needs a non-empty namespace. A namespace
            // without attributes is valid, and IncludePresenceAddition is not checked.
            return this.NameAdditionAttributes == null || !string.IsNullOrEmpty(this.NameAdditionNamespace);
        }
    }

    /// <summary>
    /// Object representing filtering options for graph retrieval
    /// </summary>
    public class GetLinksFilter : FilterCommon
    {
        /// <summary>
        /// If not set, return links in either direction. Only return links of the specified direction.
        /// </summary>
        public Direction? Direction;

        /// <summary>
        /// Only return links that have this viewed status. Can be useful if you only want to display items which were added since
        /// the user has last logged in.
        /// </summary>
        public ViewedStatus? ViewedStatus;

        /// <summary>
        /// Provide this object to limit results within the range of the start and end date. Can be used
        /// to get links which were added a relative amount of time from now, or which fall within a specified range.
        /// </summary>
        public FilterRange Age;

        /// <summary>
        /// Provide this object to provided paging support. Set yourself to provide start and end indexes you would like
        /// returned.
        /// </summary>
        public FilterRange Page;

        /// <summary>
        /// Provide this object if you want to set a maximum number of items to return, without worrying about pagination.
        /// </summary>
        public FilterLimit Limit;

        /// <summary>
        /// Only return links which the specified players have with this user. Leave null to not filter.
        /// </summary>
        public IEnumerable<Pid> To;

        /// <summary>
        /// Only return links which this user has with the specified players. Leave null to not filter.
        /// </summary>
        public IEnumerable<Pid> From;

        /// <summary>
        /// Set this to return only links of certain types.
        /// </summary>
        public IEnumerable<LinkType> Types;
    }

    /// <summary>
    /// Object representing filtering options for graph retrieval
    /// </summary>
    public class GetBondsFilter : FilterCommon
    {
        /// <summary>
        /// Only return bonds that have this viewed status. Can be useful if you only want to display items which were added since
        /// the user has last logged in.
        /// </summary>
        public ViewedStatus? ViewedStatus;

        /// <summary>
        /// Provide this object to limit results within the range of the start and end date. Can be used
        /// to get bonds which were added a relative amount of time from now, or which fall within a specified range.
        /// </summary>
        public FilterRange Age;

        /// <summary>
        /// Provide this object to provided paging support. Set yourself to provide start and end indexes you would like
        /// returned.
        /// </summary>
        public FilterRange Page;

        /// <summary>
        /// Provide this object if you want to set a maximum number of items to return, without worrying about pagination.
        /// </summary>
        public FilterLimit Limit;

        /// <summary>
        /// Only return bonds which this user has with the specified players. Leave null to not filter.
        /// </summary>
        public IEnumerable<Pid> To;

        /// <summary>
        /// Set this to return only links of certain types.
        /// </summary>
        public IEnumerable<BondType> Types;
    }
}
