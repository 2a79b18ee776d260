/*
 * Source of a conversation message's text and its metadata dictionary.
 */
using System.Collections.Generic;

public interface IGetConversationMessageData
{
	string GetText();
	Dictionary<string, object> GetMetadata();
}
