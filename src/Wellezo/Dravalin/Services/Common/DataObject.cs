using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common {
	[Obsolete("This class is deprecated. Do not use.")]
	public abstract class DataObject {
		#region Protected members

		protected DataObject() {}

		/// <summary>
		/// This is a left rotation of a 32-bit value. For example, val = 0x80000001 with count 1
		/// gives (0x00000002) | 1 = 3. The mask discards the sign bits that the arithmetic right
		/// shift copies in.
		/// </summary>
		protected int RotateBits(int val, int count) {
			// shift in the bits rotated off the high end of val
			return (val << count) | ((val >> (32-count)) & ((1 << count)-1));
		}

		protected bool SequenceEqual<T>(IEnumerable<T> a, IEnumerable<T> b, Func<T,T,bool> compare = null)
        {
            // You can't use SequenceEquals directly because of serialization/deserialization from json to strong types

            var enumerator1 = a.GetEnumerator();
            // Both sequences are enumerated in full to compare their lengths before any element is
            // compared.
            var enumerator1Count = 0;

            var enumerator2 = b.GetEnumerator();
            var enumerator2Count = 0;

            while(enumerator1.MoveNext()) enumerator1Count++;
            while(enumerator2.MoveNext()) enumerator2Count++;

            if(enumerator1Count != enumerator2Count) return false;
            enumerator1 = a.GetEnumerator();
            enumerator2 = b.GetEnumerator();

            while (enumerator1.MoveNext() && enumerator2.MoveNext())
            {
                if(compare == null)
                {
                    // Without a comparer, the first sequence's elements must be non-null, because
                    // Equals is called on them.
                    if (!enumerator1.Current.Equals(enumerator2.Current)) return false;
                }
                else
                {
                    if(!compare(enumerator1.Current,enumerator2.Current)) return false;
                }
            }
            return true;
        }

		// this is because a.Equals() won't check the member equality of the dictionary
		// we are also using the default value comparer because c# is a pile of monkey vomit
		// see http://stackoverflow.com/questions/3804367/idictionarystring-object-equals-idictionarystring-object-on-same-objects for more hilarity
		protected bool DictionaryEqual<TKey, TValue>(
				Dictionary<TKey, TValue> a,
				Dictionary<TKey, TValue> b)
		{
			// This covers two references to the same dictionary and the case where both are null.
			if (a == b)
				return true;
			if (a == null || b == null)
				return false;

			if (a.Count != b.Count)
				return false;

			// The default comparer handles null values, so a null value equals only another null
			// value.
			EqualityComparer<TValue> valueComparer = EqualityComparer<TValue>.Default;

			foreach (var kvp in a)
			{
				TValue value2;
				// Keys are looked up using b's own key comparer.
				if (!b.TryGetValue(kvp.Key, out value2))
					return false;
				if (!valueComparer.Equals(kvp.Value, value2))
					return false;
			}
			return true;
		}
		#endregion //Protected members
	}
}
