/*
 * Describes a tweet as a message, a url and an icon, with the message and icon checked by
 * validator attributes.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class ProtoTwitterTweet 
{
	/// <summary>
	/// Passed as the length argument of the StringReferenceValidator on message, together with
	/// "Dialogs".
	/// </summary>
	private const int MaxTweetMessageLength = 94;

	[StringReferenceValidator("Dialogs", MaxTweetMessageLength, true)]
	[ProtoMember(1, IsRequired=false)]
	public string message;
	[ProtoMember(2, IsRequired=false)]
	public string url;
	[ProtoMember(3, IsRequired=false)]
	[IconReferenceValidator]
	public string icon;
}
