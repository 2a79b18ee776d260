using Legacy.Wellezo.Dravalin;
using UnityEngine;

/// <summary>
/// The alliance dialog: the player's alliance page when in one, the list of top alliances to
/// join otherwise, another alliance's page when asked for one; joining, leaving and network
/// failures switch between them.
/// </summary>
public class AllianceV2ManagerDialog : MonoBehaviour
{
	public AllianceV2MyAlliancePanel MyAlliancePanel;

	public AllianceV2MoreInfoPanel MoreInfoPanel;

	public AllianceV2TopAlliancesPanel TopAlliancesPanel;

	public AllianceV2NetworkInfoPanel NetworkInfoPanel;

	private string _joiningId;

	private bool _shown;

	/// <summary>
	/// True while the dialog waits for an alliance's page to load before it shows.
	/// </summary>
	public static bool WaitingForInfoToOpen { get; private set; }

	/// <summary>
	/// The player's alliance, null when not in one.
	/// </summary>
	public AllianceInfo Alliance
	{
		get { return AllianceManager.CurrentAlliance; }
	}

	/// <summary>
	/// Whether the player leads the alliance.
	/// </summary>
	public bool IsLeader
	{
		get { return Alliance != null && Alliance.LocalPlayerIsLeader; }
	}

	private void Awake()
	{
		foreach (AllianceV2BasePanel panel in GetComponentsInChildren<AllianceV2BasePanel>(true))
		{
			panel.Manager = this;
		}
		if (MyAlliancePanel != null)
		{
			MyAlliancePanel.LeftAlliance += OnLeftAlliance;
			MyAlliancePanel.MembersRefreshRequested += MyAlliancePanel.Refresh;
		}
		if (MoreInfoPanel != null)
		{
			MoreInfoPanel.JoinClicked += OnJoinClicked;
			MoreInfoPanel.BackClicked += ShowHome;
		}
		if (TopAlliancesPanel != null)
		{
			TopAlliancesPanel.AllianceClicked += ShowAlliance;
		}
	}

	/// <summary>
	/// Opens on the given alliance's page, or on the home page (the player's alliance or the
	/// alliances to join).
	/// </summary>
	public void Show(bool showCreate, string allianceId)
	{
		_shown = true;
		if (!string.IsNullOrEmpty(allianceId) && (Alliance == null || Alliance.Id != allianceId))
		{
			ShowPanel(MoreInfoPanel);
			WaitingForInfoToOpen = true;
			MoreInfoPanel.FetchInfoAndPopulate(allianceId);
			WaitingForInfoToOpen = false;
			return;
		}
		ShowHome();
	}

	/// <summary>
	/// Opened without Show (the club's tap, the castle keep's join button), the dialog opens on
	/// its home page.
	/// </summary>
	private void Start()
	{
		if (!_shown)
		{
			ShowHome();
		}
	}

	private void ShowHome()
	{
		if (Alliance != null)
		{
			ShowPanel(MyAlliancePanel);
			MyAlliancePanel.Refresh();
		}
		else
		{
			ShowPanel(TopAlliancesPanel);
		}
	}

	private void ShowAlliance(AllianceInfo alliance)
	{
		ShowPanel(MoreInfoPanel);
		MoreInfoPanel.Populate(alliance);
	}

	private void ShowPanel(AllianceV2BasePanel shown)
	{
		AllianceV2BasePanel[] panels = { MyAlliancePanel, MoreInfoPanel, TopAlliancesPanel, NetworkInfoPanel };
		foreach (AllianceV2BasePanel panel in panels)
		{
			if (panel != null)
			{
				panel.gameObject.SetActive(panel == shown);
			}
		}
	}

	/// <summary>
	/// Joins the alliance; a second ask for the same alliance while its join is on the way is not
	/// sent again.
	/// </summary>
	private void OnJoinClicked(AllianceInfo alliance, AllianceResultCallback callback)
	{
		if (alliance == null || alliance.Id == _joiningId)
		{
			return;
		}
		_joiningId = alliance.Id;
		AllianceManager.Join(alliance, delegate(GuildsV2.CallbackArgs result)
		{
			_joiningId = null;
			if (!HandleFatalError(result) && result.Result != GuildsV2.Result.Success)
			{
				AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
			}
			if (callback != null)
			{
				callback(result);
			}
		});
	}

	private void OnLeftAlliance()
	{
		ShowHome();
	}

	/// <summary>
	/// A network failure shows the network panel and counts as fatal; any other result does not.
	/// </summary>
	public bool HandleFatalError(GuildsV2.CallbackArgs result)
	{
		if (result == null || result.Result != GuildsV2.Result.NetworkFail)
		{
			return false;
		}
		if (NetworkInfoPanel != null)
		{
			ShowPanel(NetworkInfoPanel);
			NetworkInfoPanel.SwitchToMessage(AllianceV2NetworkInfoPanel.lsNetworkFailure);
		}
		return true;
	}
}
