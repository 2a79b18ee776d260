/*
 * Handle for a begun recorded event, compared, hashed and ordered by its unsigned counter value
 * alone; the default value carries id 0.
 */
namespace Wellezo.Metrics.Analytics
{
	public struct RecordedEventId : System.IComparable<RecordedEventId>, System.IEquatable<RecordedEventId>
	{
		internal readonly uint Id;

		internal RecordedEventId(uint id)
		{
			Id = id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is RecordedEventId)
			{
				RecordedEventId recordedEventId = (RecordedEventId)obj;
				return Id == recordedEventId.Id;
			}
			return false;
		}

		public int CompareTo(RecordedEventId other)
		{
			// Unsigned subtraction cast to int: ids 1 and 3 give -2.
			return (int)(Id - other.Id);
		}

		public bool Equals(RecordedEventId other)
		{
			return Id == other.Id;
		}
	}
}
