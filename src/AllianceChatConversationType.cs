/// <summary>
/// Alliance conversation kinds; Invalid is -1, so Chat is 0, Notif 1, and NUM_TYPES equals the
/// count of real kinds, 2.
/// </summary>
public enum AllianceChatConversationType
{
	Invalid = -1,
	Chat,
	Notif,
	NUM_TYPES
}
