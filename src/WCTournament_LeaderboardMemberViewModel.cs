/*
 * Builds the display data for one leaderboard row, whether it belongs to the player, a friend or a
 * generated member. Initialize stores the member. When the parent is the leaderboard list view
 * model, it also reads the loot table for the member's rank and turns those rewards, plus any
 * league move, into RewardInfo cells and a comma-joined tooltip, both computed once. Most getters
 * read the member directly, but the boost getters for the player's own row ask the parent list
 * view model. A static reel spin-complete event makes those boost properties notify again. The
 * event is subscribed in Initialize and removed in OnDestroy.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ViewModel for 1 member of the leaderboard list (AI or Friend)
/// </summary>
public class WCTournament_LeaderboardMemberViewModel : ViewModelBase
{
    /// <summary>
    /// Set only by Initialize. Rank, Score, Name and the prize flags fall back to 0, "*" or false
    /// when it is null.
    /// </summary>
    private BaseLeaderboardMember _member = null;
    /// <summary>
    /// Reward cells built once in Initialize: item rewards in loot-table order, then at most one
    /// league cell at the end. The field stays null when the parent is not the leaderboard list
    /// view model.
    /// </summary>
    private WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] _rewards;
    private string _tooltipText = null;
    /// <summary>
    /// Parent list view model, used for the player's own boost ids; set only when the parent has
    /// that type.
    /// </summary>
    private WCTournament_LeaderboardViewModel _leaderboardView;

    private const string FRIEND_NAME_PROPERTY_NAME  = "Name";
    private const string FRIEND_OBJ_PROPERTY_NAME   = "GeneratedPlayerFriendObj";

    public enum PlayerType { PlayerType_User, PlayerType_AI }

    // ---------------------------------------------------------------
    // ViewModelBase methods
    // ---------------------------------------------------------------
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Check the concrete type and validate the model count.
        if (models.Length != 2 || !(models[0] is BaseLeaderboardMember))
            return;

        // Reached only with exactly two models whose first is a leaderboard member; otherwise
        // nothing is stored, no event is subscribed and the row stays empty.
        _member = (models[0] as BaseLeaderboardMember);
        base.Initialize(parent, models);

        if (parent is WCTournament_LeaderboardViewModel)
        {
            _leaderboardView = (parent as WCTournament_LeaderboardViewModel);
            PeriodicLeaderboard leaderboard = _leaderboardView.GetLeaderboard();
            // _member.Rank is the zero-based position, unlike the Rank property, which adds one.
            string lootTableId = leaderboard.GetPossibleRewardForRank(_member.Rank);

            List<BaseReward> outRewards = LootTableManager.Instance.PeekRewards(lootTableId);

            // First pass: if any reward carries a prize box, coin rewards are left out of both the
            // cells and the tooltip below. For example, rewards [coin, boxed item] yield a single
            // boxed-item cell.
            bool hasPrizeBox = false;
            foreach (BaseReward reward in outRewards)
            {
                ProtoInventoryItem item = reward.ProtoItem as ProtoInventoryItem;
                if (item != null && !string.IsNullOrEmpty(item.prizeBoxId))
                {
                    hasPrizeBox = true;
                    break;
                }
            }

            List<string> tooltipList = new List<string>();
            List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo> members = new List<WCTournament_LeaderboardMember_RewardViewModel.RewardInfo>();
            foreach (BaseReward reward in outRewards)
            {
                if (hasPrizeBox && reward.ItemId == "coin")
                {
                    continue;
                }

                // this.Rank is the one-based display rank, which the reward cell uses to pick coin
                // icons and chest tints.
                WCTournament_LeaderboardMember_RewardViewModel.RewardInfo member = new WCTournament_LeaderboardMember_RewardViewModel.RewardInfo(this.Rank, reward, false);
                members.Add(member);

                // Coins and the hard currency show their quantity with the item name; other items
                // show just the name, matching the cell's own name getter.
                if (reward.ItemId == "coin" || reward.ItemId == GameProtoDatabase.GetHardCostCurrencyName())
                {
                   tooltipList.Add(ZLoc.T2("App", "ObjectWithCount", "count", reward.Quantity, "thing", HeroItemExtensions.GetItemNameToken(reward.ProtoItem as ProtoData, reward.Quantity)));
                }
                else
                {
                    tooltipList.Add((reward.ProtoItem as ProtoData).GetItemName());
                }
            }

            if (leaderboard as RealLeaderboard != null)
            {
                RealLeaderboard board = leaderboard as RealLeaderboard;
                // A nonzero result means this rank changes league. The value is passed on as the
                // direction, and a positive value marks the cell as a promotion.
                int leaguePromotion = board.CheckLeaguePromotion(Rank);
                if (leaguePromotion != 0)
                {
                    var nextLeague = board.GetAdjacentLeague(leaguePromotion);
                    // When no league exists in that direction, no league cell or tooltip entry is
                    // added.
                    if (nextLeague != null)
                    {
                        WCTournament_LeaderboardMember_RewardViewModel.RewardInfo newLeagueInfo = new WCTournament_LeaderboardMember_RewardViewModel.RewardInfo(this.Rank, nextLeague, leaguePromotion > 0);
                        members.Add(newLeagueInfo);
                        tooltipList.Add(nextLeague.GetLeagueName());
                    }
                }
            }

            _rewards = members.ToArray();

            // The tooltip lists the same entries as the cells, separated by a comma and a space,
            // and is empty when there are none.
            _tooltipText = string.Join(", ", tooltipList.ToArray());
        }

        // Runs even when the parent is not the list view model, so bindings still read the
        // member-only values.
        NotifyAllPropertiesChanged();

        // The event is static, so OnDestroy must remove this handler or the destroyed row would
        // keep receiving it.
        WCTournament_ReelViewModel.OnSpinComplete += OnSpinComplete;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        WCTournament_ReelViewModel.OnSpinComplete -= OnSpinComplete;
    }

    /// <summary>
    /// Only the player's own row reads live boosts from the parent, so only it notifies again. The
    /// strings below must match the property names exactly.
    /// </summary>
    private void OnSpinComplete()
    {
        // Boost Spins once the current machine spin is finish
        if (_member != null && _member is PlayerLeaderboardMember)
        {
            NotifyPropertyChanged("getBoostIds");
            NotifyPropertyChanged("getTopBoostId");
            NotifyPropertyChanged("getBoostMultiplier");
            NotifyPropertyChanged("getBoostIcon");
            NotifyPropertyChanged("HasBoost");
        }
    }

    // ---------------------------------------------------------------
    // Getters
    // ---------------------------------------------------------------
    public int Rank   // Returns Rank+1 for display purposes
    {
        get
        {
            // Example: the leader has _member.Rank 0 and shows 1.
            return _member == null ? 0 : _member.Rank + 1;
        }
    }

    public int Score
    {
        get
        {
            return _member == null ? 0 : _member.Score;
        }
    }

    public string PlayerImageKey
    {
        get
        {
            return _member == null ? string.Empty : _member.GetPlayerImage();
        }
    }

    public string RankImageKey
    {
        get
        {
            if (_member == null) return null;
            // Switches on the zero-based rank, so positions 0, 1 and 2 get gold, silver and bronze
            // trophies. HasTrophy is true only for these three.
            switch (_member.Rank)
            {
                case 0:
                    return "trophy_gold.psd";
                case 1:
                    return "trophy_silver.psd";
                case 2:
                    return "trophy_bronze.psd";
                default:
                    return null;
            }
        }
    }

    public string[] getBoostIds
    {
        get
        {
            // Create an unsorted list of player boost Ids...
            List<string> boostIds = new List<string> { "", "", "" };
            // The result always has three slots; unfilled slots stay empty strings.
            if (_member != null)
            {
                if (_member is PlayerLeaderboardMember)
                {
                    List<string> unsortedBoostIds = _leaderboardView.GetPlayerBoostIds();
                    // Copies at most three ids. For example, four player boosts keep the first
                    // three, and one boost fills only slot 0.
                    int iterator = (unsortedBoostIds.Count <= boostIds.Count) ? unsortedBoostIds.Count : boostIds.Count;
                    for (int i = 0; i < iterator; ++i)
                    {
                        boostIds[i] = unsortedBoostIds[i];
                    }
                }
                else if (_member is RealLeaderboardMember)
                {
                    RealLeaderboardMember friendMember = (_member as RealLeaderboardMember);
                    boostIds[0] = friendMember.BoostId;
                    boostIds[1] = friendMember.BoostId2;
                    boostIds[2] = friendMember.BoostId3;
                }
            }

            // Sort them based on quality
            boostIds.Sort((a, b) =>
            {
                // Sorts ascending by multiplier, so the lowest-multiplier id comes first.
                // List.Sort is not stable, so ids with equal multipliers may swap.
                int multiA = BoostReward.GetBoostMultiplier(a);
                int multiB = BoostReward.GetBoostMultiplier(b);
                return multiA.CompareTo(multiB);
            });

            return boostIds.ToArray();
        }
    }

    public ProtoBoost[] getBoosts
    {
        get
        {
            // Maps each of the three ids to its proto and drops those that don't resolve, so the
            // array holds zero to three boosts.
            return getBoostIds.Select(BoostManager.GetProtoBoostByID).Where(x => x != null).ToArray();
        }
    }

    public string getTopBoostId
    {
        get
        {
            if (_member != null)
            {
                if (_member is PlayerLeaderboardMember)
                {
                    // The player's top boost comes from the tournament through the parent; friend
                    // rows use their first stored boost id.
                    return _leaderboardView.GetPlayerTopBoostId();
                }
                else if (_member is RealLeaderboardMember)
                {
                    RealLeaderboardMember friendMember = (_member as RealLeaderboardMember);
                    return friendMember.BoostId;
                }
            }
            return null;
        }
    }

    public int getBoostMultiplier
    {
        get
        {
            // The multiplier, the icon and HasBoost all derive from getTopBoostId, so they change
            // together when OnSpinComplete notifies.
            return BoostReward.GetBoostMultiplier(getTopBoostId);
        }
    }

    public string getBoostIcon
    {
        get
        {
            ProtoBoost topBoost = BoostManager.GetProtoBoostByID(getTopBoostId);
            if (topBoost != null)
            {
                return topBoost.icon;
            }
            return null;
        }
    }

    public bool HasBoost
    {
        get
        {
            return !string.IsNullOrEmpty(getTopBoostId);
        }
    }

    public WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[] getReward
    {
        get
        {
            return _rewards;
        }
    }

    public PlayerType ThisPlayerType
    {
        get
        {
            // Every non-player member, friends included, counts as AI here. IsPlayerNPC is what
            // separates out faux members.
            return (_member != null && _member is PlayerLeaderboardMember) ? PlayerType.PlayerType_User : PlayerType.PlayerType_AI;
        }
    }

    public bool IsPlayerNPC
    {
        get
        {
            return (_member != null && _member is FauxLeaderboardMember) ? true : false;
        }
    }

    public bool IsPlayerUser
    {
        get
        {
            return (_member != null && _member is PlayerLeaderboardMember) ? true : false;
        }
    }

    public bool HasOnePrize
    {
        get
        {
            // The thresholds count all cells, the league cell included. For example, two item
            // rewards plus a promotion make all three flags true.
            return _member == null ? false : _rewards.Length >= 1;
        }
    }

    public bool HasTwoPrizes
    {
        get
        {
            return _member == null ? false : _rewards.Length >= 2;
        }
    }

    public bool HasThreePrizes
    {
        get
        {
            return _member == null ? false : _rewards.Length >= 3;
        }
    }

    public bool HasTrophy
    {
        get
        {
            return (RankImageKey != null);
        }
    }

    public string Name
    {
        get
        {
            // Friends show their farm name once SocialManager has their record, and a loading
            // label until then. Other members use their own display name, and a missing member
            // shows "*".
            return (_member == null) ? "*" : ((_member is RealLeaderboardMember) ? ((SocialManager.Instance.GetFriendByPID(_member.PlayerId) == null) ? ZLoc.T2("Dialogs", "WeeklyChallenge_GEM_Leaderboard_Loading_Label") : SocialManager.Instance.GetFriendByPID(_member.PlayerId).FarmName) : _member.GetDisplayName());
        }
    }

    public Friend GeneratedPlayerFriendObj
    {
        get
        {
            if (_member != null)
            {
                if (_member is RealLeaderboardMember)
                {
                    return SocialManager.Instance.GetFriendByPID(_member.PlayerId);
                }
                else if (_member is PlayerLeaderboardMember)
                {
                    return SocialManager.Instance.PlayerAsFriend;
                }
                else
                {
                    // Members that are neither friends nor the player get a new Friend holding
                    // only a "pic" entry, set to SocialManager's PictureURL.
                    Dictionary<string, string> friendData = new Dictionary<string, string> { { "pic", SocialManager.Instance.PictureURL } };
                    return new Friend(friendData);
                }
            }
            return null;
        }
    }

    public string GetTooltipText
    {
        get
        {
            return _tooltipText;
        }
    }

    public GameObject GetParentScrollableHitzone
    {
        get
        {
            // Null when the parent is not the list view model; otherwise the parent's cached drag
            // hit zone.
            var lb = (_parent as WCTournament_LeaderboardViewModel);
            if (null != lb)
								return lb.GetScrollableHitzone;
						return null;
        }
    }

    public void ShowContextMenu()
    {
        Friend friendRef;
        // The player's row opens its profile from PlayerAsFriend, while others look up the friend
        // by player id. When there is no record, no dialog opens.
        if (_member is PlayerLeaderboardMember)
        {
            friendRef = SocialManager.Instance.PlayerAsFriend;
        }
        else
        {
            friendRef = SocialManager.Instance.GetFriendByPID(_member.PlayerId);
        }

        if (friendRef == null)
        { 
            return; 
        }

        RichProfileDialog profileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
        if (profileDialog != null)
        {
            // The profile dialog receives the friend as its first model and null as its second.
            profileDialog.Initialize(null, new object[] { friendRef, null});
        }
    }
}
