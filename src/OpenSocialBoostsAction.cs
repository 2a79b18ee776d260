/// <summary>
/// Opens the community dialog and then selects its boost tab.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class OpenSocialBoostsAction : PelneVexActionController
{
	public OpenSocialBoostsAction( PelneVexAction data )
	: base (data)
	{

	}
	
	public override void Start()
	{		
		CommunityDialog comDialog =SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();

		if ( comDialog != null )
		{
			// Completion waits until CommunityDialog raises OnCommunityDialogStarted. The handler
			// then selects the tab and unsubscribes itself, so it runs once.
			CommunityDialog.OnCommunityDialogStarted += SocialBoostTabSelect;
		}
		else
		{
			_isComplete = true;
		}
	}  

	private void SocialBoostTabSelect()
	{
		_isComplete = true;
		// Guards on BoostTab before selecting it.
		if (CommunityDialog.Instance != null && CommunityDialog.Instance.BoostTab != null)
		{
			CommunityDialog.Instance.BoostTab.Select();
		}
		CommunityDialog.OnCommunityDialogStarted -= SocialBoostTabSelect;
	}
}
