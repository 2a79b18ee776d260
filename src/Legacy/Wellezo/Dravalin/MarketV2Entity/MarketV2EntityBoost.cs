#pragma warning disable 0618

using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Model;
using UnityEngine;

namespace Legacy.Wellezo.Dravalin.MarketV2Entity
{
	/// <summary>
	/// A social boost entry. Its active window comes from the parent item's StartTime and EndTime,
	/// compared against the server-authoritative clock.
	/// </summary>
	public class MarketV2EntityBoost : MarketV2EntityBase
	{
		#region Fields

		private const string KEY_BOOST = "boostId";
		private const string KEY_ACTIVATOR = "activatorId";

		private long _readTimestamp = -1;

		/// <summary>
		/// Flag that is set at the end of the LoadJson function.
		/// If it wasn't able to load the config from the boostId (item),
		///   then this entity is considered invalid.
		/// </summary>
		private bool _isValid = false;
		#endregion

		#region Properties

		public string BoostId { get; private set; }
		public string ActivatorId;

		#endregion

		#region MarketV2EntityBoost
		public MarketV2EntityBoost(MarketDataModel parentItem) : base(parentItem)
		{

		}
		#endregion

		#region MarketV2EntityBoost

		/// <summary>
		/// An empty ActivatorId, the load default, matches only an empty player id.
		/// </summary>
		public bool IsMine()
		{
			return (ActivatorId == SVGameManager.PlayerIDString);
		}

		public bool IsExpired()
		{
			long expiration = ParentItem.EndTime.Value;
			long now = NetStatus.GetServerAuthoritativeTime("socialBoosts");
			// Treated as expired one second early. For example an EndTime of 1000 counts as
			// expired at 999.
			return now >= expiration - 1;
		}

		public bool NotStarted()
		{
			long start = ParentItem.StartTime.Value;
			long now = NetStatus.GetServerAuthoritativeTime("socialBoosts");
			// The server time threshold allows for clock skew. With a threshold of 5, a start of
			// 1000 counts as started from 995.
			return (now < (start - NetStatus.ServerTimeThreshold));
		}

		/// <summary>
		/// Returns the unix timestamp at which this boost was marked as read,
		/// or -1 if it has not been marked yet.
		/// </summary>
		/// <returns></returns>
		public long GetReadTime()
		{
			return _readTimestamp;
		}

		/// <summary>
		/// Marks the boost as read by recording the current unix time.
		/// Only the first call has an effect.
		/// </summary>
		public void MarkRead()
		{
			if(_readTimestamp < 0)
			{
				_readTimestamp = SVTime.CurrentUnix();
			}
		}

		public int SecondsUntilExpired()
		{
			long expiration = ParentItem.EndTime.Value;
			long now = NetStatus.GetServerAuthoritativeTime("socialBoosts");
			// Clamped at 0 once past the end; the cast to int truncates gaps longer than the int
			// range.
			return Mathf.Max(0, (int)(expiration - now));
		}

		#endregion

		#region MarketV2EntityBase

		protected override bool LoadEntityFromDict(Dictionary<string, object> dict)
		{
			if(dict == null) { return false; }

			BoostId = dict.GetOrDefault(KEY_BOOST, string.Empty);
			ActivatorId = dict.GetOrDefault(KEY_ACTIVATOR, string.Empty);

			// Check if this boostId is a valid boost in our config.
			BoostConfig config = DynamicBoostManager.Instance.GetConfigFromItem(BoostId);
			if(config != null)
            {
				_isValid = true;
			}
            else
            {
				_isValid = false;
            }

			// Returns true even when the boost config is unknown; validity is reported through
			// IsActive, not through the load result.
			return true;
		}

		protected override void SaveEntityToDict(Dictionary<string, object> dict)
		{
			if(BoostId != null) { dict[KEY_BOOST] = BoostId; }
			if(ActivatorId != null) { dict[KEY_ACTIVATOR] = ActivatorId; }
		}
		#endregion

		#region MarketV2EntityBoost

		public virtual bool IsActive()
		{
			// Active only when this is the entity the parent item returns, so any extra boost
			// entities on the same item never count as active.
			if(_parentItem.State.HasValue == false || _parentItem.GetEntity<MarketV2EntityBoost>() != this) { return false; }
			if(!_isValid) { return false; }

			MarketV2ItemState state = _parentItem.State.Value;
			if(state != MarketV2ItemState.ACTIVE) { return false; }

			if(!SocialManager.FastConnectivityCheck()) { return false; }
			if(NotStarted()) { return false; }
			if(IsExpired()) { return false; }

			return true;
		}

		#endregion
	}
}
#pragma warning restore 0618
