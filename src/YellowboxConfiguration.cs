/*
 * Holds display fields for a news entry, filled from a parsed JSON dictionary.
 */
using System.Collections.Generic;

public class YellowboxConfiguration {
	// properties
	public string Id;
	public string Title;
	public string Body;
	public string Button;
	public string Eos;
	public string ExternalUrl;

	#region Json Deserialization
	/// <summary>
	/// Reads the "title", "body", "button", "eos" and "url" keys, and each missing key becomes an
	/// empty string.
	/// </summary>
	public YellowboxConfiguration(Dictionary<string, object> data) {
		this.Title = data.GetOrDefault("title",string.Empty);
		this.Body = data.GetOrDefault("body",string.Empty);
		this.Button = data.GetOrDefault("button",string.Empty);
		this.Eos = data.GetOrDefault("eos",string.Empty);
		this.ExternalUrl = data.GetOrDefault("url",string.Empty);
	}
	#endregion
}
