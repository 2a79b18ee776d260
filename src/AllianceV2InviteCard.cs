using UnityEngine;

/// <summary>
/// An invite to join an alliance: the alliance's name, and the button to report the invite.
/// </summary>
public class AllianceV2InviteCard : MonoBehaviour
{
	public UILabel NameLabel;

	public SVButtonCallDelegate ReportButton;

	public event AllianceV2ReportInviteHandler ReportClicked;

	public AllianceInviteManager.Invite Invite { get; private set; }

	private void Awake()
	{
		if (ReportButton != null)
		{
			ReportButton.Clicked += OnReportClicked;
		}
	}

	public void Setup(AllianceInviteManager.Invite invite)
	{
		Invite = invite;
		if (NameLabel != null)
		{
			NameLabel.text = invite.AllianceName;
		}
	}

	private void OnReportClicked(SVButtonCallDelegate button)
	{
		if (ReportClicked != null)
		{
			ReportClicked(this, button.transform);
		}
	}
}
