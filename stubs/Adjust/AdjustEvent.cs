// Stands in for AdjustEvent of the Adjust SDK for Unity.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	/// <summary>
	/// One event to track: its token, callback parameters and revenue.
	/// </summary>
	public class AdjustEvent
	{
		public AdjustEvent(string eventToken)
		{
			EventToken = eventToken;
			CallbackParameters = new List<KeyValuePair<string, string>>();
		}

		public string EventToken { get; private set; }

		public List<KeyValuePair<string, string>> CallbackParameters { get; private set; }

		public double? Revenue { get; private set; }

		public string Currency { get; private set; }

		public void addCallbackParameter(string key, string value)
		{
			CallbackParameters.Add(new KeyValuePair<string, string>(key, value));
		}

		public void setRevenue(double amount, string currency)
		{
			Revenue = amount;
			Currency = currency;
		}
	}
}
