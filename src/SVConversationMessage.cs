/*
 * Builds message records from two server shapes. History entries carry the message id as their key
 * and the fields as their value. Pushed records carry their body under "msg", either as a nested
 * object or as a JSON string. Both paths accept meta as an object or a JSON string and map the
 * visibility text through SetVisibilityFromString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Legacy.Wellezo;
using Legacy.Wellezo.Dravalin;

public class SVConversationMessage
{
    // Numeric and string identifiers
    public long MessageID;
    public string FromZid;
    public string ConversationID;
    public string AppID;
    public double CreationTime;
    public string Text;
    /// <summary>
    /// Visibility values the server can send; a missing visibility maps to Normal.
    /// </summary>
    public enum MessageVisibility { Normal, MessageHidden, MessageBlocked, UserHidden, UserBlocked };
    public MessageVisibility Visibility;
    /// <summary>
    /// Starts as an empty dictionary. When a parsed message carries meta, this is replaced rather
    /// than merged.
    /// </summary>
    public Dictionary<string,object> Meta = new Dictionary<string,object>();

	[Conditional("DIAG")]
	static void Diag(string text)
	{
		SVLogger.Debug(text);
	}

	#region Parsing

	// Load a record of an incoming message that was polled from the conversations array
	public static SVConversationMessage FromConvJSON(string gameID, string conversationID, KeyValuePair<string,object> kvp)
	{
		// The value has to be a dictionary of fields. The key is the message id and has to be
		// numeric text, since Convert.ToInt64 throws on anything else.
		Dictionary<string, object> json = kvp.Value as Dictionary<string, object>;

		SVConversationMessage message = new SVConversationMessage();

		// Capture message identifiers
		message.MessageID = Convert.ToInt64(kvp.Key);
		message.ConversationID = conversationID;
		// AppID comes from the caller, not from the message data.
		message.AppID = gameID;

		// Extract sender id
		message.FromZid = WellezoUtil.GetOrDefault( json, "zid", (string)null );

		// Capture metadata
		message.CreationTime = WellezoUtil.GetOrDefault(json, "creationTime", 0.0);
		message.Text = WellezoUtil.GetOrDefault( json, "text", (string)null );
		string visibility = WellezoUtil.GetOrDefault( json, "visibility", (string)null );
		message.SetVisibilityFromString( visibility );

        object metaObject = null;
		if( json.TryGetValue( "meta", out metaObject ) && metaObject != null )
        {
			if( metaObject is Dictionary<string, object> )
			{
				message.Meta = metaObject as Dictionary<string, object>;
			}
			else if( metaObject is string )
			{
				// A meta string is parsed as JSON, and the cast throws if it isn't a JSON object.
				message.Meta = (Dictionary<string,object>)ZMiniJSON.Json.Deserialize( metaObject as string );
			}
        }
			
		return message;
	}
	

	// Load a record of an incoming message that was pushed to us over Zoom
	public static SVConversationMessage FromZoomJSON( Dictionary<string,object> json )
	{
		SVConversationMessage message = new SVConversationMessage();

		// Extract sender id
		message.FromZid = WellezoUtil.GetOrDefault( json, "fromzid", (string)null );
		message.AppID = WellezoUtil.GetOrDefault( json, "appid", (string)null );

		// Capture message identifiers
		if ( json.ContainsKey( "msg" ) )
		{
			// If "msg" is neither a string nor a dictionary, messageJson stays null and the
			// message keeps only its sender and AppID, with MessageID 0.
			object msgObj = json[ "msg" ];
			Dictionary<string, object> messageJson = null;
			if ( msgObj is string )
			{
				messageJson = (Dictionary<string,object>)ZMiniJSON.Json.Deserialize( msgObj as string );
			}
			else if ( msgObj is Dictionary<string, object> )
			{
				messageJson = ( msgObj as Dictionary<string, object> );
			}
			
			if ( messageJson != null )
			{
				message.ConversationID = WellezoUtil.GetOrDefault( messageJson, "conversationID", (string)null );
				message.CreationTime = WellezoUtil.GetOrDefault( messageJson, "creationTime", 0.0 );
				message.MessageID = WellezoUtil.GetOrDefault( messageJson, "messageID", 0L );
				message.Text = WellezoUtil.GetOrDefault( messageJson, "text", (string)null );
				message.FromZid = WellezoUtil.GetOrDefault( messageJson, "zid", message.FromZid );

				string visibility = WellezoUtil.GetOrDefault( json, "visibility", (string)null );
				message.SetVisibilityFromString( visibility );

                object metaObject = null;
		        if( messageJson.TryGetValue( "meta", out metaObject ) && metaObject != null )
                {
			        if( metaObject is Dictionary<string, object> )
			        {
				        message.Meta = metaObject as Dictionary<string, object>;
			        }
			        else if( metaObject is string )
			        {
				        message.Meta = (Dictionary<string,object>)ZMiniJSON.Json.Deserialize( metaObject as string );
			        }
                }
			}
		}

		return message;
	}

	/// <summary>
	/// Unknown strings fall to default and leave Visibility unchanged, which for a freshly built
	/// message is Normal, the enum's first value.
	/// </summary>
	void SetVisibilityFromString( string visibility )
	{
		switch ( visibility )
		{
		case null:
			this.Visibility = MessageVisibility.Normal;
			break;
		case "messageHidden":
			this.Visibility = MessageVisibility.MessageHidden;
			break;
		case "messageBlocked":
			this.Visibility = MessageVisibility.MessageBlocked;
			break;
		case "userHidden":
			this.Visibility = MessageVisibility.UserHidden;
			break;
		case "userBlocked":
			this.Visibility = MessageVisibility.UserBlocked;
			break;
		default:
			break;
		}
	}

	#endregion
}
