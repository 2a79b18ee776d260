/// <summary>
/// Progress steps for AllianceZaldeLin, valued 0 to 3, with NotStarted as the default.
/// </summary>
public enum AllianceZaldeLin
{
	NotStarted,
	RebuiltEmbassy,
	GrantedFirstKnight,
	UsedFirstKnight
}
