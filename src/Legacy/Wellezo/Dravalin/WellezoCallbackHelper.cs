using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// Keeps callbacks that native code answers later by key.
	/// </summary>
	public static class WellezoCallbackHelper
	{
		static readonly Dictionary<string, object> _callbacks = new Dictionary<string, object>();
		static int _nextKey;

		/// <summary>
		/// Stores the callback and returns the key that names it.
		/// </summary>
		public static string AddCallbackObjectToCallbackDictionary(object callback)
		{
			string key = "cb" + (++_nextKey);
			_callbacks[key] = callback;
			return key;
		}
	}
}
