using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.GuildsModelV2 {
	/// <summary>
	/// Request body for changing a currency by name.
	/// </summary>
	public class CurrencyActionParameters {
		public long? Amount;
		public string Name;
		public string Description;

		/// <summary>
		/// Initializes a new instance of the <see cref="Legacy.Wellezo.Dravalin.GuildsModelV2.CurrencyActionParameters"/> class.
		/// </summary>
		/// <param name="name">Name of the currency.</param>
		/// <param name="amount">Amount of the currency.</param>
		/// <param name="description">Description of the currency (optional).</param>
		/// <exception cref="ArgumentException">An argument supplied 
		/// was invalid.</exception>
		public CurrencyActionParameters(string name, long amount, string description)
		{
			// Name is required because ToJson leaves out an empty name, and the request would then
			// name no currency.
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentException("CurrencyActionParameters constructor: name must be non-empty");
			}

			Name = name;
			Amount = amount;
			Description = description;
		}

		/// <summary>
		/// Converts an instance of this class to a dictionary suitable 
		/// for use in a JSON HTTP transaction.
		/// </summary>
		/// <returns>The JSON dictionary.</returns>
		public Dictionary<string, object> ToJson()
		{
			// Keys are added only when they have content, so an empty description is left out
			// rather than sent as "".
			var jsonDict = new Dictionary<string, object>();

			if (!string.IsNullOrEmpty(Name)) {
				jsonDict["name"] = Name;
			}
			if (Amount.HasValue) {
				// Amount is always set by the constructor, so it is always sent, even when it is
				// zero.
				jsonDict["amount"] = Amount.Value;
			}
			if (!string.IsNullOrEmpty(Description)) {
				jsonDict["description"] = Description;
			}
			return jsonDict;
		}
	}
}
