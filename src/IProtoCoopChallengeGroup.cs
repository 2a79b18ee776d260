/// <summary>
/// Proto group holding arrays of coop challenges and their themes.
/// </summary>
public interface IProtoCoopChallengeGroup
{
	ProtoCoopChallenge[] challenges
	{
		get;
		set;
	}
	
	ProtoCoopChallengeTheme[] themes
	{
		get;
		set;
	}
}
