/// <summary>
/// Alliance notification kinds, valued 0 (JoinAccepted) to 6 (InviteDenied) in declaration order.
/// </summary>
public enum AllianceNotificationType
{
	JoinAccepted,
	JoinDenied,
	Promoted,
	Demoted,
	Kicked,
	InviteAccepted,
	InviteDenied
}
