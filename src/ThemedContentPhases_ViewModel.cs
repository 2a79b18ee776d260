/*
 * Backs the themed event's phase screen. The main view model reads the active theme's end time and
 * reports the seconds left each second; it closes its dialog when the theme finishes expiring.
 * Phase card view models are children of a progress view model: each one reports its phase's
 * title, icon, selection and quest state, and refreshes these whenever any phase is selected.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ThemedContentPhases_MainViewModel : ViewModelBase
{
    private ProtoThemedContent _theme;
    private long _endtime;

    public ThemedContentPhases_MainViewModel()
    {

    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // With no active theme or missing data, _endtime stays 0, so the remaining time is
        // negative and HasEnded reads true.
        string activeThemeId = ThemedContentManager.GetActiveThemeId();

        if(string.IsNullOrEmpty(activeThemeId))
        {
            return;
        }

        _theme =  PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(activeThemeId);

        if (_theme == null)
        {
            return;
        }

        _endtime = (long)ProtoExpressionExtensions.EvaluateOrDefault(_theme.endTimeExpression, 0);
    }

    public void Start()
    {
        ToggleTab[] tabs = this.gameObject.GetComponentsInChildren<ToggleTab>();

        if(tabs != null && tabs.Length > 0)
        {
            // The first tab found is selected so the screen opens on a tab.
            tabs[0].Select();
        }
        
        // Register for UI/Closure events
        ThemedContentManager.Instance.OnThemedContentFinishExpire += OnThemedContentEnd;
        Initialize(null, null);
        
    }

    [Observe(ObserveFrequency.Second)]
    public long GetTimeRemaining
    {
        get
        {
            return _endtime - SVTime.CurrentUnix();
        }
    }

    [Observe(ObserveFrequency.Second)]
    public bool HasEnded
    {
        get
        {
            return GetTimeRemaining <= 0;
        }
    }

    protected override void OnDestroy()
    {
        // Remove from game state
        if (SVGameStateManager.Instance != null)
        {
            // Leaving the screen pops the mini HUD state and resets dispersed HUD tweens.
            SVGameStateManager.Instance.PopGameState(MiniHudState.Instance);
        }
        
        HUDTween.RaiseReset(HUDTweenType.disperse);
        
        ThemedContentManager.Instance.OnThemedContentFinishExpire -= OnThemedContentEnd;
    }

    void OnThemedContentEnd(string inactiveThemeId)
    {
        SVUIManager.Instance.CloseDialog(this.gameObject, false);
    }
}

public class ThemedContentPhases_PhaseCardViewModel : ViewModelBase
{
    private ProtoThemedContentPhase _phase;
    private ThemedContentPhases_ProgressViewModel _parentViewModel;
    private ProtoQuest _quest;
    private int _index;

    public ThemedContentPhases_PhaseCardViewModel()
    {

    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Models must be exactly a phase and its int index, with a progress view model as parent.
        // Otherwise the card stays uninitialized and does not subscribe to selection changes.
        if (models.Length != 2 || !(models[0] is ProtoThemedContentPhase))
        {
            return;
        }
        else if (!(parent is ThemedContentPhases_ProgressViewModel))
        {
            return;
        }
        else
        {
            _phase = models[0] as ProtoThemedContentPhase;
            _index = (int)models[1];
            _parentViewModel = parent as ThemedContentPhases_ProgressViewModel;
            _quest = SVQuestManager.Instance.GetQuest(_phase.questId);

            _parentViewModel.OnPhaseSelected += OnAnyPhaseSeleted;
            base.Initialize(parent, models);
        }
    }

    protected override void OnDestroy()
    {
        _parentViewModel.OnPhaseSelected -= OnAnyPhaseSeleted;
        base.OnDestroy();
    }

    public string GetTitle
    {
        get
        {
            // The displayed number is one-based: _index 0 shows "1".
            return ZLoc.T2("Dialogs", "themedcontent_phasesubtitle", new object[] { "index", (_index + 1).ToString() });
        }
    }

    public bool IsSelected
    {
        get
        {
            // Phases are compared by quest id, not by reference.
            return (_phase.questId == _parentViewModel.GetSelectedPhase().questId);
        }
    }

    public bool IsComplete
    {
        get
        {
            return _quest.IsFullyComplete();
        }
    }

    public bool IsLocked
    {
        get
        {
            // A phase is locked while its quest is neither running nor fully complete.
            return !SVQuestManager.isQuestActive(_quest.id) && !_quest.IsFullyComplete();
        }
    }

    public string GetIcon
    {
        get
        {
            return _phase.iconName;
        }
    }

    public void OnSelect()
    {
        _parentViewModel.SelectPhase(_phase);
    }

    public void OnAnyPhaseSeleted()
    {
        // Every bound property is refreshed on any selection, so quest state changes since the
        // last refresh show up as well.
        NotifyPropertyChanged("IsSelected");
        NotifyPropertyChanged("IsLocked");
        NotifyPropertyChanged("IsComplete");
        NotifyPropertyChanged("GetIcon");
        NotifyPropertyChanged("GetTitle");
    }
}
