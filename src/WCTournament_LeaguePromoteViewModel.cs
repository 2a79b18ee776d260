/*
 * Drives the league promotion dialog, showing the current league, the leagues one step up and
 * down, the rank thresholds and the rewards passed in. Initialize needs the event context and a
 * reward list. A button click doobers each reward from the button's position and closes the dialog
 * a second later, and OnDialogClosing runs any callback given to SetCloseCallback. A rules panel
 * toggles with ToggleLeagueRules and pauses the dialog's playing particle systems while shown; any
 * click reported by the shared touch listener hides it one frame later.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WCTournament_LeaguePromoteViewModel : ViewModelBase
{
    private WeeklyChallengeEventV2Manager.EventContext _eventContext;
    private List<BaseReward> _rewards;
    /// <summary>
    /// Optional, and set through SetCloseCallback.
    /// </summary>
    private System.Action _closeCallback = null;
    private bool _showLeagueRules = false;
    /// <summary>
    /// Particle systems paused when the rules panel opened; null while the panel is hidden or when
    /// none were playing.
    /// </summary>
    private List<ParticleSystem> _restorePS = null;

    /// <summary>
    /// Must be set before Initialize, which subscribes to its Clicked event.
    /// </summary>
    public SVButtonCallDelegate Button;

    /// <summary>
    /// Null when there is no event context.
    /// </summary>
    private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext _tournament
    {
        get
        {
            return (_eventContext != null) ? _eventContext.Tournament : null;
        }
    }

    // ---------------------------------------------------------------
    // ViewModelBase methods
    // ---------------------------------------------------------------
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Check the concrete type and validate the model count.
        if (models.Length != 2 || !(models[0] is WeeklyChallengeEventV2Manager.EventContext) || !(models[1] is List<BaseReward>))
            return;

        _eventContext = (models[0] as WeeklyChallengeEventV2Manager.EventContext);
        _rewards = (models[1] as List<BaseReward>);

        // Without a tournament, base.Initialize is skipped and nothing is subscribed.
        if (_tournament == null)
            return;

        base.Initialize(parent, models);

        
        // Both handlers are removed in OnDestroy; the touch listener is a shared instance, so its
        // handler must not outlive the dialog.
        Button.Clicked += DooberRewards;
        GenericTouchListener.Instance.OnClick += OnClickAnywhere;

        NotifyAllPropertiesChanged();
    }

    private void OnDestroy()
    {
        Button.Clicked -= DooberRewards;
        GenericTouchListener.Instance.OnClick -= OnClickAnywhere;
        base.OnDestroy();
    }

    public void SetCloseCallback(System.Action cb)
    {
        _closeCallback = cb;
    }

    private void DooberRewards(SVButtonCallDelegate button)
    {
        // Turn off the button.
        Button.gameObject.SetActive(false);
        // Unsubscribed at once so a second click can't doober the rewards twice.
        Button.Clicked -= DooberRewards;

        // Doober all the rewards.
        int counter = 0;
        foreach (BaseReward reward in _rewards)
        {
            // counter gives each doober its index, starting at 0 for the first reward.
            UIHelper.DooberReward(reward.ItemId, reward.Quantity, button.transform.position, counter++);
        }

        // Close the dialog.
        StartCoroutine(CloseAfterDelay(1.0f));
    }

    private IEnumerator CloseAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    /// <summary>
    /// Runs the close callback, if one was set.
    /// </summary>
    void OnDialogClosing()
    {
        if (_closeCallback != null)
        {
            _closeCallback();
        }
    }

    // ---------------------------------------------------------------
    // Getters
    // ---------------------------------------------------------------
    public ProtoLeague getCurrentLeague
    {
        get
        {
            if (_tournament != null &&
                _tournament.Leaderboard != null)
            {
                return _tournament.Leaderboard.CurrentLeague;
            }
            return null;
        }
    }

    public ProtoLeague getPromoteLeague
    {
        get
        {
            if (_tournament != null && _tournament.Leaderboard != null)
            {
                RealLeaderboard real = _tournament.Leaderboard as RealLeaderboard;
                if (real != null)
                {
                    // Passing +1 asks for the league above. The result is null when there is none
                    // or when the leaderboard is not a RealLeaderboard.
                    return real.GetAdjacentLeague(1);
                }
            }
            return null;
        }
    }

    public ProtoLeague getDemoteLeague
    {
        get
        {
            if (_tournament != null && _tournament.Leaderboard != null)
            {
                RealLeaderboard real = _tournament.Leaderboard as RealLeaderboard;
                if (real != null)
                {
                    // Passing -1 asks for the league below, with the same null cases as the
                    // promote league.
                    return real.GetAdjacentLeague(-1);
                }
            }
            return null;
        }
    }

    public string getDemoteLeagueCategory
    {
        get
        {
            ProtoRealLeague realProto = getDemoteLeague as ProtoRealLeague;
            if (realProto != null)
            {
                return realProto.GetLeagueCategory();
            }
            return string.Empty;
        }
    }

    public string getDemoteLeagueIcon
    {
        get
        {
            ProtoRealLeague realProto = getDemoteLeague as ProtoRealLeague;
            if (realProto != null)
            {
                return realProto.leagueIcon;
            }
            return string.Empty;
        }
    }

    public string getDemoteLeagueNumber
    {
        get
        {
            ProtoRealLeague realProto = getDemoteLeague as ProtoRealLeague;
            if (realProto != null)
            {
                return realProto.GetLeagueNumber();
            }
            return string.Empty;
        }
    }

    public string getDemoteLeagueName
    {
        get
        {
            ProtoRealLeague realProto = getDemoteLeague as ProtoRealLeague;
            if (realProto != null)
            {
                return realProto.GetLeagueName();
            }
            return string.Empty;
        }
    }

    // ----------------------------

    public bool isDiamondLeague
    {
        get
        {
            // True whenever no promote league is found, which also covers a missing tournament or
            // a leaderboard that is not a RealLeaderboard.
            return (getPromoteLeague == null);
        }
    }

    public bool canBeDemoted
    {
        get
        {
            ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
            if (league != null)
            {
                // A demoteRank of 0 or less means this league has no demotion.
                return (league.demoteRank > 0);
            }
            return false;
        }
    }

    public int getDemoteRank
    {
        get
        {
            ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
            if (league != null && league.demoteRank > 0)
            {
                // Example: numParticipants 30 and demoteRank 5 give 30 - 5 + 1 = 26, the first of
                // the last five places.
                return (league.numParticipants - league.demoteRank) + 1;
            }
            return 0;
        }
    }

    public int getPromoteRank
    {
        get
        {
            ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
            if (league != null)
            {
                // Returned as stored, without the conversion getDemoteRank applies.
                return league.promoteRank;
            }
            return 0;
        }
    }

    public string getCurrentLeagueCategory
    {
        get
        {
            ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.GetLeagueCategory();
            }
            return string.Empty;
        }
    }

    public string getCurrentLeagueIcon
    {
        get
        {
            ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.leagueIcon;
            }
            return string.Empty;
        }
    }

    public string getCurrentLeagueNumber
    {
        get
        {
            ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.GetLeagueNumber();
            }
            return string.Empty;
        }
    }

    public string getCurrentLeagueName
    {
        get
        {
            ProtoRealLeague league = getCurrentLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.GetLeagueName();
            }
            return string.Empty;
        }
    }

    // ----------------------------

    public string getPromoteLeagueCategory
    {
        get
        {
            ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.GetLeagueCategory();
            }
            return string.Empty;
        }
    }

    public string getPromoteLeagueIcon
    {
        get
        {
            ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.leagueIcon;
            }
            return string.Empty;
        }
    }

    public string getPromoteLeagueNumber
    {
        get
        {
            ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.GetLeagueNumber();
            }
            return string.Empty;
        }
    }

    public string getPromoteLeagueName
    {
        get
        {
            ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
            if (league != null)
            {
                return league.GetLeagueName();
            }
            return string.Empty;
        }
    }

    public BaseReward[] getPromoteRewards
    {
        get
        {
            // Copies the rewards given to Initialize into a new array on each call.
            return _rewards.ToArray();
        }
    }

    public bool isPromoteLeagueDiamond
    {
        get
        {
            ProtoRealLeague league = getPromoteLeague as ProtoRealLeague;
            if (league != null)
            {
                // Checks the category of the league above. isDiamondLeague instead checks whether
                // any league above exists.
                return (league.leagueCategory == LeagueCategory.Diamond);
            }
            return false;
        }
    }

    public bool showLeagueRules
    {
        get
        {
            return _showLeagueRules;
        }
    }

    public void ToggleLeagueRules()
    {
        // Flips the flag and notifies before touching particles, so the panel shows or hides
        // first.
        _showLeagueRules = !_showLeagueRules;
        NotifyPropertyChanged("showLeagueRules");

        if (_showLeagueRules)
        {
            // Only systems that are playing are stopped and remembered, so systems that were
            // already stopped stay stopped when the panel closes.
            ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in systems)
            {
                if (ps.isPlaying)
                {
                    ps.Stop();
                    if (_restorePS == null)
                    {
                        _restorePS = new List<ParticleSystem>();
                    }
                    _restorePS.Add(ps);
                }
            }
        }
        else
        {
            if (_restorePS != null)
            {
                foreach (var ps in _restorePS)
                {
                    ps.Play();
                }
                // The list is dropped after replay, so the next opening collects a fresh set.
                _restorePS.Clear();
                _restorePS = null;
            }
        }
    }

    /// <summary>
    /// Any click reported by GenericTouchListener hides the rules panel, if it is showing.
    /// </summary>
    private void OnClickAnywhere(GameObject go)
    {
        HideLeagueRules();
    }

    private void HideLeagueRules()
    {
        if (_showLeagueRules)
        {
            // We need to have a given frame to make sure that the clicking action has passed.
            StartCoroutine(HideLeagueRulesRoutine());
        }
    }

    private IEnumerator HideLeagueRulesRoutine()
    {
        yield return new WaitForEndOfFrame();

        // Checked again after the wait, because the panel may have been closed during that frame,
        // and toggling again would reopen it.
        if (_showLeagueRules)
        {
            ToggleLeagueRules();
        }
    }
}
