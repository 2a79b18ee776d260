using System;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// A player's identity on one social network: the id and the network. Equal when both match.
	/// </summary>
	public class ZidSnid : IEquatable<ZidSnid>
	{
		public readonly long Zid;
		public readonly ZDKSNID SnId;

		public ZidSnid(long zid, ZDKSNID snid)
		{
			Zid = zid;
			SnId = snid;
		}

		public bool Equals(ZidSnid other)
		{
			return other != null && Zid == other.Zid && SnId == other.SnId;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ZidSnid);
		}

		public override int GetHashCode()
		{
			return Zid.GetHashCode() * 31 + (int)SnId;
		}

		public override string ToString()
		{
			return Zid + ":" + SnId;
		}
	}
}
