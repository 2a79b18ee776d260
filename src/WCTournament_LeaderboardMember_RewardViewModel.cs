/*
 * Shows one reward cell in a leaderboard row. The row view model creates a RewardInfo for each
 * cell and passes it here as the first model. The getters then read either its item reward (icon,
 * name, description, chest tint) or its league (promotion direction, icon, number, name). Icons
 * and tints depend on the one-based rank stored in RewardInfo.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using UnityEngine;

/// <summary>
/// ViewModel for 1 cell in the reward table for a leaderboard list member
/// </summary>
public class WCTournament_LeaderboardMember_RewardViewModel : ViewModelBase
{
    // This wraps up all the data needed for a given 'member.'
    public class RewardInfo
    {
        /// <summary>
        /// One-based display rank copied from the row.
        /// </summary>
        public int rank;
        // These are set in the constructor.
        public BaseReward reward;
        /// <summary>
        /// Set by the item constructor; the row view model passes false for its item cells.
        /// </summary>
        public bool special;

        /// <summary>
        /// Set only by the league constructor. A non-null value makes this a league cell, and
        /// reward then stays null.
        /// </summary>
        public ProtoRealLeague league;
        /// <summary>
        /// True for a move up a league, false for a move down.
        /// </summary>
        public bool promote;

        public RewardInfo(int rank, BaseReward reward, bool special)
        {
            this.rank = rank;
            this.reward = reward;
            this.special = special;
        }

        public RewardInfo(int rank, ProtoRealLeague league, bool promote)
        {
            this.rank = rank;
            this.league = league;
            this.promote = promote;
        }
    }

    // Note: These values must be cached to avoid GC issues.
    private object[] _colorsFirst = null;
    private object[] _colorsSecond = null;
    private object[] _colorsThird = null;
    private object[] _colorsDefault = null;

    /// <summary>
    /// Tint for the first colour slot of rank 1, 2 and 3 chest rewards, in that order.
    /// </summary>
    public Color[] _chestColorTints = new Color[3] {
        new Color(1.000f, 0.8509804f, 0.000f), // gold
        new Color(0.8156863f, 0.84313726f, 0.85882354f), // silver
        new Color(1.000f, 0.627451f, 0.44705883f)  // bronze
    };

    // This holds the reward data for this reward item.
    private RewardInfo _info;

				public WCTournament_LeaderboardMember_RewardViewModel()
				{
				}

    // ---------------------------------------------------------------
    // ViewModelBase methods
    // ---------------------------------------------------------------
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Each array tints only its first slot and leaves the other two white. The arrays are
        // built before model validation, so getItemColor always has arrays to return.
        _colorsFirst = new object[3] { _chestColorTints[0], Color.white, Color.white };
        _colorsSecond = new object[3] { _chestColorTints[1], Color.white, Color.white };
        _colorsThird = new object[3] { _chestColorTints[2], Color.white, Color.white };
        _colorsDefault = new object[3] { Color.white, Color.white, Color.white };

        // Check the concrete type and validate the model count.
        if (models.Length < 1 || !(models[0] is RewardInfo))
            return;
						
				// base.Initialize has already run by this point; _info is kept only when the first
				// model is a RewardInfo.
				RewardInfo info = (RewardInfo)models[0];
				_info = info;
    }

    // ---------------------------------------------------------------
    // Getter methods, exposed to outside field.
    // ---------------------------------------------------------------
    public string getItemIcon
    {
        get
        {
            // League cells have no reward, so the item getters return empty strings for them.
            if (_info.reward == null)
            {
                return string.Empty;
            }

            // Save the item name (icon).
            string iconName = _info.reward.ProtoItem.icon;

            // Coin rewards swap the proto icon by rank. For example, rank 12 gets the handful icon
            // and rank 5 the satchel icon, while ranks 1 to 3 keep the coin proto's own icon.
            if (_info.reward.ItemId == "coin")
            {
                if (_info.rank >= 10)
                {
                    iconName = "IAP_HandfulofCoins_01_Icon";
                }
                else if (_info.rank >= 4)
                {
                    iconName = "IAP_SatchelofCoins_01_icon";
                }
            }

            return iconName;
        }
    }

    public System.Object getItemColor
    {
        get
        {
            // Only rewards with this chest icon are tinted, and only at ranks 1, 2 and 3.
            // Everything else, league cells included, gets all white.
            if (_info.reward != null && _info.reward.ProtoItem.icon == "Inn_Rating_Chest_icon")
            {
                if (_info.rank == 1)
                {
                    return _colorsFirst;
                }
                else if (_info.rank == 2)
                {
                    return _colorsSecond;
                }
                else if (_info.rank == 3)
                {
                    return _colorsThird;
                }
            }
            return _colorsDefault;
        }
    }

    public string getItemName
    {
        get
        {
            if (_info.reward == null)
            {
                return string.Empty;
            }

            string name;
            // Coins and the hard currency include the quantity in their name, the same rule the
            // row tooltip uses.
            if (_info.reward.ItemId == "coin" || _info.reward.ItemId == GameProtoDatabase.GetHardCostCurrencyName())
            {
                name = ZLoc.T2("App", "ObjectWithCount", "count", _info.reward.Quantity, "thing", HeroItemExtensions.GetItemNameToken(_info.reward.ProtoItem as ProtoData, _info.reward.Quantity));
            }
            else
            {
                name = (_info.reward.ProtoItem as ProtoData).GetItemName();
            }

            return name;
        }
    }

    public string getItemDescription
    {
        get
        {
            if (_info.reward == null)
            {
                return string.Empty;
            }
            return (_info.reward.ProtoItem as ProtoData).GetItemDescription();
        }
    }

    public bool isSpecial
    {
        get
        {
            return _info.special;
        }
    }

    /// <summary>
    /// Null for item cells, so the league getters below return false or empty strings for them.
    /// </summary>
    ProtoRealLeague League { get { return _info.league; } }

    public bool isLeaguePromotion
    {
        get
        {
            return (null != League);
        }
    }

    public bool isLeaguePromotionUp
    {
        get
        {
            // Needs both a league and the promote flag, so a demotion cell has isLeaguePromotion
            // true and this false.
            return (League != null && _info.promote == true);
        }
    }

    public string getLeagueIcon
    {
        get
        {
            if (League != null)
            {
                return League.leagueIcon;
            }
            return string.Empty;
        }
    }

    public bool doesLeagueHaveNumber
    {
        get
        {
            if (League != null)
            {
                // Leagues with level 0 or below show no number.
                return League.leagueLevel > 0;
            }
            return false;
        }
    }

    public string getLeagueNumber
    {
        get
        {
            if (League != null)
            {
                return League.GetLeagueNumber();
            }
            return string.Empty;
        }
    }

    public string getLeagueName
    {
        get
        {
            if (League != null)
            {
                return League.GetLeagueName();
            }
            return string.Empty;
        }
    }
}
