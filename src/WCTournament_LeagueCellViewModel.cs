/// <summary>
/// ViewModel for a single cell in the league chart UI element.
/// </summary>
public class WCTournament_LeagueCellViewModel : ViewModelBase
{
    private ProtoRealLeague _protoLeague = null;
    private WCTournament_LeagueTabViewModel _tabView = null;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Check the concrete type and validate the model count.
        if (models.Length < 1 || !(models[0] is ProtoRealLeague))
        {
            return;
        }

        // Stored before the parent check; with a wrong parent the base setup is skipped and
        // isCurrentLeague would throw.
        _protoLeague = models[0] as ProtoRealLeague;
        _tabView = parent as WCTournament_LeagueTabViewModel;
        if (_tabView == null)
        {
            return;
        }

        base.Initialize(parent, models);

        NotifyAllPropertiesChanged();
    }

    #region Getters

    public bool isCurrentLeague
    {
        get
        {
            // Reference comparison: the current league must be the same proto instance as this
            // cell's.
            return (_tabView.getCurrentLeague == _protoLeague);
        }
    }

    public string getLeagueNumber
    {
        get
        {
            return _protoLeague.GetLeagueNumber();
        }
    }

    #endregion Getters
}
