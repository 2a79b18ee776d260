using System;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// A player's identity on one social network: the id and the network. Equal when both match.
	/// </summary>
	public struct ZidSnid : IEquatable<ZidSnid>
	{
		public readonly long Zid;
		public readonly ZDKSNID Snid;

		public ZidSnid(long zid, ZDKSNID snid)
		{
			Zid = zid;
			Snid = snid;
		}

		public bool Equals(ZidSnid other)
		{
			return Zid == other.Zid && Snid == other.Snid;
		}

		public override bool Equals(object obj)
		{
			return obj is ZidSnid && Equals((ZidSnid)obj);
		}

		public override int GetHashCode()
		{
			return Zid.GetHashCode() * 31 + (int)Snid;
		}

		public override string ToString()
		{
			return Zid + ":" + Snid;
		}
	}
}
