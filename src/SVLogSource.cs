/// <summary>
/// The game systems whose log lines SVLogger tags.
/// </summary>
public enum SVLogSource
{
	General,
	Conversations
}
