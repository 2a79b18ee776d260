using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

namespace Legacy.Wellezo.Dravalin {
/// <summary>
/// Result of one call: either data, or an error with a message, type and optional data.
/// </summary>
public struct DapiResponse
{
	public DapiResponse(string errMsg, string errType, object data)
	{
		this.error = true;
		this.errorMessage = errMsg;
		this.errorType = errType;
		this.data = data;
	}

	public DapiResponse(Dictionary<string, object> resp)
	{
		// if requested with dict
		// { "calls": [
		//   { "error": { "type": "versionNotFound", message: "version not found: v1" } }
		// ] }

		// if requested with array
		// [{ "error": { "type": "versionNotFound", message: "version not found: v1" } }]
		
		// if the call itself errors, the contents of the "data" hash will be null, for example:
		//  { "result": "ok", "data" : null }
		
		// If the backend api hits an error, it's just the following:
		//  { "result": "error", "error":
		//      { "type": "versionNotFound", 
		//        "message": "version not found: v1" } }

		if (resp.ContainsKey("error") || !resp.ContainsKey("data"))
		{
			this.error = true;
			Dictionary<string, object> errorDict = new Dictionary<string, object>();
			if (resp.ContainsKey ("error") && resp ["error"] is Dictionary<string, object>) {
				errorDict = (Dictionary<string, object>)resp["error"];
				errorMessage = WellezoUtil.GetOrDefault(errorDict, "message", "Unknown error");
				errorType = WellezoUtil.GetOrDefault(errorDict, "type", "unknown");
				if (errorDict.ContainsKey ("data") && errorDict ["data"] is Dictionary<string, object>) {
					data = (Dictionary<string,object>)errorDict["data"];
				} else if (errorDict.ContainsKey ("data") && errorDict ["data"] is string){
					// String error data is parsed as JSON; a non-JSON string makes data null or
					// whatever the parser returns.
					data = Json.Deserialize((string)errorDict["data"]);
				} else {
					data = null;
				}
			} else {
				errorMessage = "No error hash given!";
				errorType = "noErrorHashGiven";
				data = null;
			}
		}

		else
		{
			error = false;
			errorMessage = null;
			errorType = null;
			this.data = resp["data"];
		}
	}

	public string ErrorMessage { get { return errorMessage; } }
	public string ErrorType { get { return errorType; } }

	public bool Error { get { return error; } }
	public object Data { get { return data; } }

	// ------------------------------------------------------

	private bool error;
	private string errorMessage;
	private string errorType;
	private object data;
}

}
