/*
 * Holds one 4x4 Connect4 board of offers, stored row by row, and detects full rows, columns or
 * diagonals of completed offers. Each offer change reaches CheckForConnect4 through the static
 * OfferUpdated event, which rebuilds the winner list and the hot list of cells that alone block a
 * line. Finding winners cools every offer, adds a flag and raises the static Connect4Solved event
 * that the event states react to. Reward points and prize box depend on the line count, looked up
 * through the owning manager's sub-rewards. Save data keeps completed offer indices and the
 * fast-finish deadline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Subscribes to the static OfferUpdated event in its constructor, so Dispose is what detaches it.
/// </summary>
public class Connect4OfferSet : IDisposable
{
    /// <summary>
    /// Board width and height, with index = x + y * 4 over 16 cells.
    /// </summary>
    public const int GRID_SIZE = 4;

    private Connect4OfferSetManager _manager;
    private ProtoConnect4OfferSet _data;
    private List<Connect4Offer> _offers;
    /// <summary>
    /// Incomplete offers that are the only non-complete cell in a line of three completed ones;
    /// rebuilt on every check.
    /// </summary>
    private List<Connect4Offer> _hotList = new List<Connect4Offer>(0);
    private List<Connect4Winner> _winners = new List<Connect4Winner>(0);
    /// <summary>
    /// Completed offers outside every winning line, used for leftover display and for the
    /// three-line points bonus.
    /// </summary>
    private List<Connect4Offer> _leftOverCompletedOffers = new List<Connect4Offer>();

    public static event Action<Connect4OfferSet> Connect4Solved;
    private void RaiseConnect4Solved()
    {
        if (Connect4Solved != null)
        {
            Connect4Solved(this);
        }
    }

    public ProtoConnect4OfferSet Data { get { return _data; } }
    public List<Connect4Offer> Offers { get { return _offers; } }
    public string Id { get { return _data.id; } }
    /// <summary>
    /// True until the deadline set at first Initialize, comparing Unix times.
    /// </summary>
    public bool CanFastFinish { get { return SVTime.CurrentUnix() < FastFinishBonusEndTime; } }
    public long FastFinishBonusEndTime { get; private set; }
    /// <summary>
    /// For example, 600 configured seconds with multiplier 0.5 gives 300.
    /// </summary>
    public int FastFinishTimeSeconds { get { return _data == null ? 0 : (int)(_data.fastFinishTimeSeconds * FastFinishTimeMultiplier); } }
    public int FastFinishBonus { get { return _data == null ? 0 : _data.fastFinishBonus; } }
    public int BuyThroughPrice { get { return _data == null ? 0 : (int)(_data.buyThroughPrice * BuyThroughPriceMultiplier); } }
    public string BuyThroughCurrency { get { return GameProtoDatabase.GetHardCostCurrencyName(); } }

    private float FastFinishTimeMultiplier
    {
        get
        {
            ProtoSetting multiplierSetting = PelneVexDatabase.GetSetting("Connect4_OfferSet_FastFinishTimeMultiplier");
            float multiplier = 1.0f;
            if(multiplierSetting != null && float.TryParse(multiplierSetting.stringValue,out multiplier))
            {
                return multiplier;
            }
            return 1.0f;
        }
    }

    private float BuyThroughPriceMultiplier
    {
        get
        {
            ProtoSetting multiplierSetting = PelneVexDatabase.GetSetting("Connect4_OfferSet_BuyThroughPriceMultiplier");
            float multiplier = 1.0f;
            if (multiplierSetting != null && float.TryParse(multiplierSetting.stringValue, out multiplier))
            {
                return multiplier;
            }
            return 1.0f;
        }
    }

    public Connect4Offer FinalOffer { get; private set; }
    /// <summary>
    /// Clamped to 0..4 even though one check can find up to 10 lines (4 rows, 4 columns, 2
    /// diagonals).
    /// </summary>
    public int NumConnect4s { get { return Mathf.Clamp(_winners.Count, 0, GRID_SIZE); } }
    /// <summary>
    /// A set counts as complete once any line is found or the player has bought through.
    /// </summary>
    public bool IsComplete { get { return NumConnect4s > 0 || DidBuythrough; } }
    public bool DidBuythrough { get; private set; }

    public Connect4OfferSet(ProtoConnect4OfferSet offerSet, Connect4OfferSetManager manager)
    {
        _manager = manager;
        _data = offerSet;
        // One offer per configured entry, in data order, which is the row-major cell order used by
        // the index lookups.
        _offers = _data.offers.Select(o => new Connect4Offer(o)).ToList();
        Connect4Offer.OfferUpdated += OnOfferUpdated;
    }
    public void Dispose()
    {
        Connect4Offer.OfferUpdated -= OnOfferUpdated;
    }

    public void Initialize()
    {
        foreach (Connect4Offer offer in _offers)
        {
            offer.Initialize();
        }

        // Set only while unset (zero or below), so a deadline loaded from save data survives
        // re-initialization.
        if (FastFinishBonusEndTime <= 0)
        {
            FastFinishBonusEndTime = SVTime.CurrentUnix() + FastFinishTimeSeconds;
        }

        // No last offer is passed, so FinalOffer becomes null if the board is already solved at
        // start.
        CheckForConnect4(null);
    }

    public void Reset()
    {
        DidBuythrough = false;
        _hotList.Clear();
        // Winners are cleared first, because CheckForConnect4 below returns early while
        // NumConnect4s is above zero.
        _winners.Clear();

        foreach (Connect4Offer offer in _offers)
        {
            offer.Reset();
        }

        // Offers reset without raising events, so this explicit check recomputes winners and hot
        // flags.
        CheckForConnect4(null);
    }

    private void OnOfferUpdated(Connect4Offer offer)
    {
        // Every set hears every offer's update, so updates from other boards are ignored here.
        if (_offers.Contains(offer))
        {
            CheckForConnect4(offer);
        }
    }

    public void BuyThrough()
    {
        // Buy-through raises Connect4Solved without any line; GetSubReward then rewards it as
        // three lines.
        DidBuythrough = true;
        RaiseConnect4Solved();
    }

    public List<Connect4Offer> GetWinningOffers()
    {
        // An offer shared by two lines, such as a crossing row and column, appears twice in the
        // result.
        List<Connect4Offer> offers = new List<Connect4Offer>(0);

        foreach (Connect4Winner winner in _winners)
        {
            foreach (Connect4Offer offer in winner.offers)
            {
                if (offer != null)
                {
                    offers.Add(offer);
                }
            }
        }

        return offers;
    }

    public List<Connect4Offer> GetLeftOverOffers()
    {
        if (NumConnect4s <= 0)
        {
            // Before any line is found this returns a new list of the first 12 cells (the top
            // three rows). Afterwards it returns the internal leftover list itself.
            return _offers.GetRange(0, GRID_SIZE * GRID_SIZE - GRID_SIZE);
        }
        return _leftOverCompletedOffers;
    }

    public int GetRewardPoints()
    {
        int points = 0;
        // The leftover points bonus applies only at exactly three lines.
        if (NumConnect4s == 3)
        {
            foreach (Connect4Offer offer in _leftOverCompletedOffers)
            {
                points += offer.Points;
            }
        }

        // For example, with 2 lines the points are the second sub-reward's pointsAmount, plus
        // FastFinishBonus if requested before the deadline.
        ProtoConnect4SubReward subReward = _manager.GetSubReward(NumConnect4s);
        if (subReward != null)
        {
            points += subReward.pointsAmount;
        }

        // The time of this call is used, not the time of solving.
        if (SVTime.CurrentUnix() < FastFinishBonusEndTime)
        {
            points += FastFinishBonus;
        }

        return points;
    }

    public string GetRewardPrizeBoxId()
    {
        ProtoConnect4SubReward subReward = _manager.GetSubReward(NumConnect4s);
        if (subReward != null)
        {
            return subReward.prizeBoxId;
        }
        return null;
    }

    public bool IsMyOffer(Connect4Offer offer)
    {
        return _offers.Contains(offer);
    }

    public Connect4Offer GetOfferByCoordinates(int x, int y)
    {
        // For example, x 1 and y 2 give index 9. Only the resulting index is range-checked.
        return GetOfferByIndex(CoordinatesToIndex(x, y));
    }

    public Connect4Offer GetOfferByIndex(int index)
    {
        if (_offers != null
            && index >= 0 && index < _offers.Count)
        {
            return _offers[index];
        }

        return null;
    }

    public bool DoesQualify()
    {
        int level = SVLevelManager.Instance == null ? 0 : SVLevelManager.Instance.Level;
        // A min or max of zero or below means no bound on that side, so minLevel 0 with maxLevel 0
        // admits every level.
        bool meetsMin = level >= _data.minLevel || _data.minLevel <= 0;
        bool meetsMax = level <= _data.maxLevel || _data.maxLevel <= 0;
        bool meetsRequirements = _data.requirements.EvaluateOrDefault(true);

        return meetsMin && meetsMax && meetsRequirements;
    }

    public BlobSaveDictionary GetSaveData()
    {
        BlobSaveDictionary blob = new BlobSaveDictionary();

        BlobSaveList saveList = new BlobSaveList();
        // Only indices of completed offers are saved, as strings; the other states are recomputed
        // from inventory on Initialize.
        for (int index = 0; index < _offers.Count; ++index)
        {
            Connect4Offer offer = _offers[index];
            if (offer.State != Connect4OfferState.Complete)
            {
                continue;
            }
            saveList.Add(index.ToString());
        }
        blob.Add("completedOffers", saveList);

        blob.Add("ffEndTime", FastFinishBonusEndTime);

        return blob;
    }

    public void LoadSaveData(Dictionary<string, object> saveData)
    {
        if (saveData == null)
        {
            return;
        }

        // Entries that do not parse or fall outside the board are skipped.
        List<string> completedOffers = saveData.GetList<string>("completedOffers") ?? new List<string>(0);
        if (completedOffers != null
            && completedOffers.Count > 0)
        {
            foreach (string entry in completedOffers)
            {
                int index = -1;
                if (int.TryParse(entry, out index))
                {
                    Connect4Offer offer = GetOfferByIndex(index);
                    if (offer != null)
                    {
                        // Complete raises OfferUpdated and requests a save, so each restored offer
                        // triggers a board check that may raise Connect4Solved during loading.
                        offer.Complete();
                    }
                }
            }
        }

        // A missing key gives 0, which makes Initialize start a new deadline.
        FastFinishBonusEndTime = saveData.GetOrDefault("ffEndTime", 0);
    }

    public static void IndexToCoordinates(int index, out int x, out int y)
    {
        // For example, index 9 gives x 1 and y 2.
        x = index % GRID_SIZE;
        y = index / GRID_SIZE;
    }

    public static int CoordinatesToIndex(int x, int y)
    {
        return x + (y * GRID_SIZE);
    }

    public bool IsWinningOffer(Connect4Offer offer)
    {
        foreach (Connect4Winner winner in _winners)
        {
            foreach (Connect4Offer winningOffer in winner.offers)
            {
                if (offer == winningOffer)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void CheckForConnect4(Connect4Offer lastOffer)
    {
        // Once a line is found the board is frozen: later updates change neither the winners, the
        // hot offers nor FinalOffer until Reset clears the winners.
        if (NumConnect4s > 0)
        {
            return;
        }

        _hotList.Clear();
        _winners.Clear();

        // 4 rows
        CheckForConnect4RowOrColumn(true);

        // 4 columns
        CheckForConnect4RowOrColumn(false);

        // 2 diagonals
        CheckForConnect4Diagonal(0, 0, 1, 1);
        // This is the anti-diagonal from (0,3) to (3,0), visiting indices 12, 9, 6 and 3.
        CheckForConnect4Diagonal(0, 3, 1, -1);

        // Leftovers are computed after all lines are found, so no offer in a winning line is
        // counted.
        _leftOverCompletedOffers.Clear();
        foreach (Connect4Offer offer in _offers)
        {
            if (offer.State == Connect4OfferState.Complete && !IsWinningOffer(offer))
            {
                _leftOverCompletedOffers.Add(offer);
            }
        }

        if (_winners.Count > 0)
        {
            foreach (Connect4Offer offer in _offers)
            {
                offer.SetHotness(false);
            }
            // The offer whose update completed the line, or null when the board was solved during
            // Initialize or Reset.
            FinalOffer = lastOffer;

            if (!FTUEManager.IsFTUEActive())
            {
                // For manager id X with two lines the flag is X_connect4_2x; it is skipped while
                // FTUEManager reports FTUE active.
                InventoryHelper.Flags.Add(_manager.Id + "_connect4_" + NumConnect4s + "x", 1, "Connect4 Achieved");
            }
            RaiseConnect4Solved();
        }
        else
        {
            foreach (Connect4Offer offer in _offers)
            {
                // Every offer is set hot or not, so offers that left the hot list are cooled, and
                // OfferHot fires again for each hot offer on every check.
                offer.SetHotness(_hotList.Contains(offer));
            }
        }
    }

    /// <summary>
    /// Scans the four rows (y fixed when isRow is true) or the four columns, counting completed
    /// cells and remembering the last non-complete one.
    /// </summary>
    private void CheckForConnect4RowOrColumn(bool isRow)
    {
        List<Connect4Offer> offers = new List<Connect4Offer>(0);
        for (int i = 0; i < GRID_SIZE; i++)
        {
            Connect4Offer offerClose = null;
            for (int j = 0; j < GRID_SIZE; j++)
            {
                Connect4Offer offer = isRow ? GetOfferByCoordinates(j, i) : GetOfferByCoordinates(i, j);
                if (offer == null || offer.State != Connect4OfferState.Complete)
                {
                    // With exactly three completed cells, this remembered cell is the single
                    // blocker that goes on the hot list; a missing cell is never added.
                    offerClose = offer;
                    continue;
                }
                offers.Add(offer);
            }
            if (offers.Count == GRID_SIZE)
            {
                // For example, a row with y 1 whose cells 4 to 7 are all complete becomes one
                // winner.
                _winners.Add(new Connect4Winner(offers.ToArray()));
            }
            else if (offerClose != null && offers.Count == GRID_SIZE - 1)
            {
                if (!_hotList.Contains(offerClose))
                {
                    _hotList.Add(offerClose);
                }
            }
            // The list is reused for each line; ToArray above already copied it for the winner.
            offers.Clear();
        }
    }

    private void CheckForConnect4Diagonal(int startX, int startY, int stepX, int stepY)
    {
        List<Connect4Offer> offers = new List<Connect4Offer>();
        Connect4Offer offerClose = null;
        // Walks from the start cell by the step until it leaves the grid; (0,0,+1,+1) visits
        // indices 0, 5, 10 and 15.
        for (int indexX = startX, indexY = startY; indexX >= 0 && indexX < GRID_SIZE && indexY >= 0 && indexY < GRID_SIZE; indexX += stepX, indexY += stepY)
        {
            Connect4Offer offer = GetOfferByCoordinates(indexX, indexY);
            if (offer == null || offer.State != Connect4OfferState.Complete)
            {
                offerClose = offer;
                continue;
            }
            offers.Add(offer);
        }

        if (offers.Count == GRID_SIZE)
        {
            _winners.Add(new Connect4Winner(offers.ToArray()));
        }

        if (offers.Count == GRID_SIZE - 1 && offerClose != null && !_hotList.Contains(offerClose))
        {
            _hotList.Add(offerClose);
        }
    }
}
