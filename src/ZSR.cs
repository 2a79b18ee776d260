/*
 * Builds and sends HTTP requests with auth headers chosen by AuthMode, plus a form POST that
 * accepts a viral id. Call takes the session from DapiClientV2. AcceptViral takes the Facebook
 * session and reads its URL from runtime config.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using UnityEngine;


public static class ZSR
{
	public enum AuthMode
	{
		TokenUser,
		DirectApp,
		DirectUser
	}
	
	public static void Call(string method, string fullUrl, string payload, AuthMode authMode, Action<HTTP.Request> callback)
	{
		HTTP.Request request = new HTTP.Request(method, fullUrl);
		
		WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;
		if (session == null)
		{
			// Without a session the callback gets the request without it ever being sent.
			callback(request);
			return;
		}
		
		switch (authMode)
		{
			case AuthMode.TokenUser:
				request.headers.Add("Authorization", "Token " + session.SessionToken);
				break;
			case AuthMode.DirectApp:
				request.headers.Add("auth-type", "app");
				request.headers.Add("app-id", WellezoConstants.AppId);
				break;
			case AuthMode.DirectUser:
				request.headers.Add("auth-type", "user");
				request.headers.Add("app-id", WellezoConstants.AppId);
				request.headers.Add("network-id", "24");  // Facebook.
				request.headers.Add("network-player-id", WellezoConvert.ToStringInvariant(session.Zid));
				request.headers.Add("zid", WellezoConvert.ToStringInvariant(session.Zid));
				request.headers.Add("player-id", session.PlayerId);
				break;
		}
		
		// A null payload sends no body and no Content-Type. An empty string sends an empty body
		// with the JSON header.
		if (payload != null)
		{
			request.headers.Add("Content-Type", "application/json");
			request.bytes = System.Text.Encoding.UTF8.GetBytes(payload);
		}
		
		// Redirects are not handled here. They only trigger a diagnostic dump of the request.
		request.OnRedirect = (uri) =>
		{
			WellezoUtil.DiagnoseRequestResponse(request);
		};
		
		request.Send(callback);
	}
	
	
	public static void AcceptViral(string viralId, Action<bool> successCallback)
	{
		WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook);
		// Throws instead of calling the callback when there is no Facebook session or its Zid is
		// zero.
		if ((session == null) || (session.Zid == 0))
		{
			throw new Exception("No facebook session.");
		}
		
		// If the key is missing, the callback gets false and no request is sent.
		string WebViralURL = SVZRuntime.GetOrDefault("WebViralURL", (string)null);
		
		if (WebViralURL == null)
		{
			successCallback(false);
			return;
		}
		
		HTTP.Request request = new HTTP.Request("POST", WebViralURL);
		if (WebViralURL.Contains("farm2.wellezo.com"))
		{
			request.headers.Add("Client-Source", "internal");
		}
		
		request.headers.Add("Facebook-Zid", WellezoConvert.ToStringInvariant(session.Zid));
		request.headers.Add("Content-Type", "application/x-www-form-urlencoded");
		request.bytes = System.Text.Encoding.UTF8.GetBytes("viralId=" + viralId);
		
		request.Send((r) =>
		{
			WellezoUtil.DiagnoseRequestResponse(request);
			
			// A missing or empty response never calls successCallback. Otherwise the body must be
			// a JSON object with an entry keyed by viralId. For example, for viralId "abc",
			// {"abc":{"resultCode":"SUCCESS"}} yields true, and any other code or shape yields
			// false.
			if ((r.response != null) && !String.IsNullOrEmpty(r.response.Text))
			{
				Dictionary<string, object> responseJson = ZMiniJSON.Json.Deserialize(r.response.Text) as Dictionary<string, object>;
				Dictionary<string, object> json = (responseJson == null) ? null : WellezoUtil.GetDictionary(responseJson, viralId);
				string result = (json == null) ? null : WellezoUtil.GetOrDefault(json, "resultCode", (string)null);
				
				if (successCallback != null)
				{
					successCallback(result == "SUCCESS");
				}
			}
		});
	}
}
