/*
 * Sends one batch of DAPI calls as a single POST and hands each call its part of the reply. The
 * constructor builds the payload {"t": token, "c": [{"m": method, "al": arguments}, ...]},
 * serializes it to JSON in form field "p" next to version "v", and prepares the request; Start
 * sends it. OnResponse matches the entries of the reply's "calls" array to the stored calls by
 * position. On a transport error, unparsable text, a top-level "error", or a missing or empty
 * "calls" array, every call gets an error response instead. Afterwards the request marks itself
 * finished and leaves the client's in-progress list.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

namespace Legacy.Wellezo.Dravalin {
public class DapiRequestV2
{
	private List<DapiCallV2> batchedCallStore;
	private IWebRequest webRequest;

	public DapiRequestV2(List<DapiCallV2> v2calls, Dictionary<string, object> token, string apiVersion)
	{
		hasFinished = false;
		batchedCallStore = v2calls;

		// create "p" for payload
		// create "v" for version
		Dictionary<string, object> payload = new Dictionary<string, object>();

		// A null token, as in public context, leaves "t" out of the payload.
		if (token != null)
			payload.Add("t", token);

		List<object> calls = new List<object>(v2calls.Count);
		foreach (DapiCallV2 v2call in v2calls) {
			Dictionary<string, object> call = new Dictionary<string, object>();
			call.Add("m", v2call.MethodName);
			call.Add("al", v2call.Arguments);
			calls.Add (call);
		}
		payload.Add("c", calls);

		Dictionary<string, string> postData = new Dictionary<string, string>();
		postData["v"] = apiVersion;
		postData["p"] = Json.Serialize(payload);
		webRequest = WebService.CreateRequest( WellezoConstants.DapiUrl, postData, OnResponse );
	}

	public void Start()
	{
		// A finished request is not sent again.
		if (!hasFinished)
			webRequest.Send();
	}

	public bool hasFinished { get; private set; }

	private void EverythingFailed(string errorMessage)
	{
		foreach (DapiCallV2 v2call in this.batchedCallStore)
		{
			if (v2call.Callback != null)
				v2call.Callback(new DapiResponse(errorMessage, "0", null));
		}
	}

	private void OnResponse(IWebRequest webRequest, IWebResponse webResponse)
	{
		string requestError = null;

		// check for error
		if (!string.IsNullOrEmpty(webResponse.Error))
		{
			requestError = webResponse.Error;
			EverythingFailed(requestError);
		}

		// check for json
		else
		{
			Dictionary<string, object> resp;
			try
			{
				// A reply that is not a dictionary makes the cast throw and is treated like
				// unparsable text.
				resp = (Dictionary<string, object>)Json.Deserialize(webResponse.Text);
			}
			catch
			{
				resp = null;
			}

			if (resp == null)
			{
				EverythingFailed("corrupt response");
			}

			// valid server response using json
			else
			{
				if (resp.ContainsKey ("error"))
				{
					var errorResp = resp ["error"];
					string err = Json.Serialize (errorResp);
					EverythingFailed ("error");
				}
				
				// corrupt response			
				else if (!resp.ContainsKey("calls") || !(resp["calls"] is List<object>) || ((List<object>)resp["calls"]).Count <= 0)
				{
					EverythingFailed("corrupt response");
				}

				else
				{
					List<object> calls = (List<object>)resp["calls"];

					for (int i = 0; i < calls.Count; i++)
					{
						DapiCallV2 v2call = this.batchedCallStore[i];
						DapiResponse v2resp = new DapiResponse((Dictionary<string, object>)calls[i]);

						if (v2call.Callback != null)
							v2call.Callback(v2resp);
					}
				}


			}
		}

        // done
        batchedCallStore.Clear();
        hasFinished = true;
        // Unregisters from the singleton client.
        DapiClientV2.Singleton.RemoveInProgressRequest (this);	
		
	}
}

}
