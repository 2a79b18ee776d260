/// <summary>
/// Opens the community dialog on the tab named in param1.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class OpenSocialCenterAction : PelneVexActionController
{
	public string tabId;
	public OpenSocialCenterAction( PelneVexAction data )
	: base (data)
	{
		tabId = data.param1;
	}
	
	public override void Start()
	{
		// When offline a toaster is shown instead of the dialog, and the step completes.
		if (!SocialManager.FastConnectivityCheck())
		{
			ToasterHelper.ShowMDSToaster(5f, null);
			_isComplete = true;
			return;
		}
		var dialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab<CommunityDialog>();
		// The default tab is set on the prefab's component before the prefab is passed to
		// QueueOrOpenDialog. If the component is missing, the step still completes.
		CommunityDialog comDialog = dialogPrefab.GetComponent<CommunityDialog>();
		if (comDialog != null)
		{
			comDialog.SetDefaultTab(tabId);
			SVUIManager.Instance.QueueOrOpenDialog(dialogPrefab, true) ;

		}
		_isComplete = true;
	}  
}
