/// <summary>
/// Exposes a weekly challenge score history to view bindings as read-only numbers: trophy counts
/// per finishing place, star counts per tier, and the maximum and average score. The history is
/// stored only when exactly one model of that type is passed, and until then every getter returns
/// 0.
/// </summary>
public class WCTournament_ScoreHistoryViewModel : ViewModelBase
{
    private WeeklyChallengeEventV2ScoreHistory _history;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        //attempt to do base init first
        base.Initialize(parent, models);
        
        if (models.Length != 1)
        {
            return;
        }
        
        if (!(models[0] is WeeklyChallengeEventV2ScoreHistory))
        {
            return;
        }
        
        _history = models[0] as WeeklyChallengeEventV2ScoreHistory;
    }


    /// <summary>
    /// Bronze maps to the third-place count, Silver to second and Gold to first.
    /// </summary>
    public int NumTrophies_Bronze
    {
        get
        {
            if (_history != null)
            {
                return _history.ThirdPlaceCount;
            }
            return 0;
        }
    }

    public int NumTrophies_Silver
    {
        get
        {
            if (_history != null)
            {
                return _history.SecondPlaceCount;
            }
            return 0;
        }
    }

    public int NumTrophies_Gold
    {
        get
        {
            if (_history != null)
            {
                return _history.FirstPlaceCount;
            }
            return 0;
        }
    }

    /// <summary>
    /// Star counts come from the tier fields: one star is the bronze tier, two is silver and three
    /// is gold.
    /// </summary>
    public int NumStars_One
    {
        get
        {
            if (_history != null)
            {
                return _history.BronzeTier;
            }
            return 0;
        }
    }

    public int NumStars_Two
    {
        get
        {
            if (_history != null)
            {
                return _history.SilverTier;
            }
            return 0;
        }
    }

    public int NumStars_Three
    {
        get
        {
            if (_history != null)
            {
                return _history.GoldTier;
            }
            return 0;
        }
    }

    public int MaxScore
    {
        get
        {
            if (_history != null)
            {
                return _history.MaxScore;
            }
            return 0;
        }
    }

    public int AverageScore
    {
        get
        {
            if (_history != null)
            {
                return _history.AverageScore;
            }
            return 0;
        }
    }
}
