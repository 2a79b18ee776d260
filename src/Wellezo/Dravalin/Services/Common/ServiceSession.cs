/*
 * Holds one player's login identity together with the auth token and player id the service returns
 * later. SetToken and SetPlayerId store the values and raise TokenSet and PidChanged so listeners
 * such as the service client can react.
 */
using System;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    public class ServiceSession
	{
		public event EventHandler TokenSet;
		public event EventHandler PidChanged;

		public string Password { get; private set; }
		public Zid Zid { get; private set; }
		public Pid PlayerId { get; private set; }
		public Snid Snid { get; private set; }
		public Snuid Snuid { get; private set; }

		public string Token { get; private set; }
		public DateTime Expires { get; private set; }
		public bool HasToken { get; private set; }
		public bool HasPlayerId { get; private set; }
		/// <summary>
		/// A token counts only while Expires is at or after the current time; a token expiring
		/// exactly now is still ready.
		/// </summary>
		public bool Ready { get { return HasToken && Expires >= TimeUtil.CurrentDateTime(); } }

		public ServiceSession(string password, Zid zid, Snid snid, Snuid snuid)
		{
			this.Password = password;
			this.HasToken = false;
			this.HasPlayerId = false;

			this.Zid = zid;
			this.Snid = snid;
			this.Snuid = snuid;
		}

		public void SetToken (string token, DateTime expires)
		{
			this.Token = token;
			this.Expires = expires;
			this.HasToken = true;

			// Raised after all three fields are set, so handlers already see the new token and
			// HasToken as true.
			TokenSet?.Invoke (this, System.EventArgs.Empty);
		}

		public void SetPlayerId (Pid playerId)
		{
			// Compared before the assignment, so PidChanged fires only for a different id; setting
			// the same id again just sets HasPlayerId.
			bool changed = playerId != this.PlayerId;
			this.PlayerId = playerId;
			this.HasPlayerId = true;

			if (changed)
				PidChanged?.Invoke (this, System.EventArgs.Empty);
		}
	}
}
