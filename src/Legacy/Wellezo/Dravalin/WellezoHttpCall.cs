/*
 * A Unity component that sends one HTTP request through the HTTP library's Request and passes the
 * finished Request to a callback. ZGCall serializes a dictionary payload to UTF-8 JSON and applies
 * the caller's headers. ZGCallEncodedPayload sends a string body as form-encoded data and adds a
 * "Token" Authorization header from the DapiClientV2 session unless told not to. Every header is
 * lowercased, trimmed and recorded, so GetHeaderFromZGCall and wwwRequestDescription can read it
 * back. The finished flag is set when the response callback runs; after that, further calls on the
 * same instance throw.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using Legacy.Wellezo.Dravalin;
using HTTP;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

namespace Legacy.Wellezo.Dravalin {
public class WellezoHttpCall : MonoBehaviour {

public delegate void WellezoHttpCallback(Request ZRequest);


	private bool finished = false;
  	public bool lowPriority = false;
	private Dictionary<string, List<string>> headersForDescription = new Dictionary<string, List<string> >();


	public void ZGCall(string url, Dictionary<string,object> payload = null, Dictionary<string, string> headers = null, string method="GET", WellezoHttpCallback callback=null )
	{
		if (finished) 
		{
			throw new System.Exception ("Please initiate another EconomyHttpCall. The current call is already finished");
		}

		if (url.Length == 0) 
        {
			throw new System.Exception("Please add a url to call for WellezoGuilds.");
		}

		string payloadString = string.Empty;
		byte[] payloadBytes = null;

		// An empty or missing payload sends no body bytes.
		if ((payload != null) && (payload.Count > 0) ) 
		{
			payloadString = Json.Serialize(payload);
			System.Text.UTF8Encoding utfEncoder = new System.Text.UTF8Encoding();
			payloadBytes = utfEncoder.GetBytes(payloadString);
		}

		Request req = new Request(method, url, payloadBytes);
		req.lowPriority = lowPriority;


		if (headers != null) {
			foreach(var pair in headers)
			{
				AddHeaderToWWWRequest(pair.Key, pair.Value, req);	
			}
		}

		req.Send ((Request wellezoRequest) => {
				finished = true; 
				if (callback!=null) {
					callback(wellezoRequest);
				}
			});
			
	}

	public void ZGCall(string url, Dictionary<string,object> payload=null, string method="GET", WellezoHttpCallback callback=null )
	{
		this.ZGCall(url, payload, null, method, callback);
	}

	public void ZGCallEncodedPayload(string url, string payload=null, string method="GET", WellezoHttpCallback callback=null, bool hasAuthorization=true )
	{
		if (finished) 
		{
			throw new System.Exception ("Please initiate another WellezoHttpCall. The current call is already finished");
		}

		DapiClientV2 dapiClient = DapiClientV2.Singleton;
		// Without a session, an authorized call sends nothing and reports null to the callback.
		if (hasAuthorization && dapiClient.CurrentSessionObject == null) 
        {
			if(callback!=null)
			{
				callback(null);
			}
			return;
		}


		if (url.Length == 0) 
        {
			throw new System.Exception("Please add a url to call for WellezoGuilds.");
		}

		string payloadString = string.Empty;
		if (payload != null) {
			payloadString = payload;
		}
		System.Text.UTF8Encoding utfEncoder = new System.Text.UTF8Encoding();
		byte[] payloadBytes = utfEncoder.GetBytes(payloadString);

		Request req = new Request(method, url, payloadBytes);

		if (hasAuthorization) {
			AddHeaderToWWWRequest("Authorization","Token " + dapiClient.CurrentSessionObject.SessionToken, req);
		} 



		AddHeaderToWWWRequest("Content-Type","application/x-www-form-urlencoded", req);
		AddHeaderToWWWRequest("Accept","*/*", req);

		req.Send ((Request wellezoRequest) => {
				finished = true; 
				if (callback!=null) {
					callback(wellezoRequest);
				}
			});
	}

	public void ZGCallExternalEncodedPayload(string url, string payload=null, string method="GET", WellezoHttpCallback callback=null )
	{
		// Passes false, so external calls need no session and carry no Authorization
		// header.
		this.ZGCallEncodedPayload(url,payload,method,callback,false);
	}

	private void AddHeaderToWWWRequest(string name, string value, Request wwwRequest) {
		name = name.ToLower().Trim();
		value = value.Trim();
		
		// Values for the same name accumulate, and the request receives each one.
		if(!headersForDescription.ContainsKey(name)) {
			headersForDescription[name] = new List<string>();
		}
		
		headersForDescription[name].Add(value);
		wwwRequest.headers.Add(name, value);
	}
	
	/// <summary>
	/// Returns the first recorded value, or an empty string if the header was never added. The name
	/// is lowercased, so "Authorization" finds the stored "authorization".
	/// </summary>
	public string GetHeaderFromZGCall(string name) {
		name = name.ToLower().Trim();
		if(!headersForDescription.ContainsKey(name)) {
			return string.Empty;
		}
		
		return (string)headersForDescription[name][0];
	}
	
	/// <summary>
	/// Builds one line of text with the URL, the method, selected headers and the decoded body, in
	/// the form "url: ... method: POST headers: ... payloadString: ...".
	/// </summary>
	private string wwwRequestDescription(Request wwwRequest) {
		string description = string.Empty;

		string url = string.Empty;
		string method = string.Empty;
		string headers = string.Empty;
		string payloadString = string.Empty;
		
		url = wwwRequest.uri.AbsoluteUri;
		method = wwwRequest.method;
		headers = headers	+ "x-authorization-appid: " + GetHeaderFromZGCall("x-authorization-appid") 
							+ " x-authorization-zid: " + GetHeaderFromZGCall("x-authorization-zid") 
							+ " x-authorization-token: " + GetHeaderFromZGCall("x-authorization-token") 
							+ " x-authorization-snid: " + GetHeaderFromZGCall("x-authorization-snid") 
							+ " Authorization: " + GetHeaderFromZGCall("Authorization") 
							+ " Content-Type: " + GetHeaderFromZGCall("Content-Type") 
							+ " Accept: " + GetHeaderFromZGCall("Accept") ;

		payloadString = Encoding.UTF8.GetString(wwwRequest.bytes, 0, wwwRequest.bytes.Length);
		description = string.Format("url: {0} method: {1} headers: {2} payloadString: {3}", url, method,headers,payloadString);
		return description;
	}

}

}
