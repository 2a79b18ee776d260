/*
 * Owns the pool of Connect4 boards for one event and decides which board is active.
 * GetNextOfferSet retires the current board by resetting it and recording its id as completed. It
 * then picks among qualifying, unused boards by the priority matching the next draw number, or at
 * random, initializes the pick, and raises OfferSetInitialized for the first draw or
 * OfferSetChanged later. Inventory changes are forwarded to the active board's offers, and a
 * level-up draws a board when none is active. Save data holds the completed ids, the active board
 * with its own data, and the draw counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subscribes to SVLevelManager.LevelUp when constructed; Dispose detaches it and disposes every
/// board.
/// </summary>
public class Connect4OfferSetManager : IDisposable
{
    public string Id { get; private set; }

    public static event Action<Connect4OfferSet> OfferSetChanged;
    private void RaiseOfferSetChanged()
    {
        if (OfferSetChanged != null)
        {
            OfferSetChanged(_activeOfferSet);
        }
    }

    public static event Action<Connect4OfferSet> OfferSetInitialized;
    private void RaiseOfferSetInitialized()
    {
        if (OfferSetInitialized != null)
        {
            OfferSetInitialized(_activeOfferSet);
        }
    }

    /// <summary>
    /// One sub-reward per line count: entry 0 for one line, entry 1 for two, and so on.
    /// </summary>
    private ProtoConnect4SubReward[] _subRewards;
    private Connect4OfferSet _activeOfferSet;
    /// <summary>
    /// The number of draws so far; the next draw looks for priority _setCount + 1.
    /// </summary>
    private int _setCount;

    private List<Connect4OfferSet> _offerSets = new List<Connect4OfferSet>(0);
    private List<string> _completedOfferSets = new List<string>(0);

    public List<Connect4OfferSet> OfferSets { get { return _offerSets; } }
    public List<string> CompletedOfferSets { get { return _completedOfferSets; } }
    public bool HasActiveOfferSet { get { return _activeOfferSet != null; } }
    public Connect4OfferSet ActiveOfferSet { get { return _activeOfferSet; } }
    public int SetCount { get { return _setCount; } }

    public Connect4OfferSetManager(string managerId, string[] offerSetIds, ProtoConnect4SubReward[] subRewards)
    {
        _subRewards = subRewards;
        Id = managerId;
        foreach (string offerSetId in offerSetIds)
        {
            ProtoConnect4OfferSet offerSetData = PelneVexDatabase.GetDataByTypeAndId<ProtoConnect4OfferSet>(offerSetId);
            // Ids with no data are skipped, so OfferSets can be shorter than offerSetIds and
            // indices refer to this list.
            if (offerSetData == null)
            {
                continue;
            }
            _offerSets.Add(new Connect4OfferSet(offerSetData,this));
        }
        SVLevelManager.LevelUp += OnLevelUp;
    }
    public void Dispose()
    {
        SVLevelManager.LevelUp -= OnLevelUp;
        foreach (Connect4OfferSet set in _offerSets)
        {
            set.Dispose();
        }
    }

    public ProtoConnect4SubReward GetSubReward(int numConnect4s)
    {
        if (ActiveOfferSet != null && ActiveOfferSet.DidBuythrough)
        {
            // A buy-through is rewarded like three lines (GRID_SIZE - 1), whatever count is
            // passed.
            numConnect4s = Connect4OfferSet.GRID_SIZE - 1;
        }
        // For example, with two sub-rewards a count of 3 returns null and a count of 2 returns the
        // second entry.
        if (numConnect4s <= 0
            || _subRewards == null
            || _subRewards.Length < numConnect4s)
        {
            return null;
        }
        return _subRewards[numConnect4s - 1];
    }

    private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        // A new level can make a board qualify when none did earlier, so a board is drawn only
        // while none is active.
        if (!HasActiveOfferSet)
        {
            GetNextOfferSet();
        }
    }

    public void Initialize()
    {
        if (HasActiveOfferSet)
        {
            ActiveOfferSet.Initialize();
        }
    }

    private Connect4OfferSet GetOfferSetById(string id)
    {
        foreach (Connect4OfferSet offerSet in _offerSets)
        {
            if (offerSet.Data.id == id)
            {
                return offerSet;
            }
        }
        return null;
    }

    public Connect4OfferSet GetOfferSetByIndex(int index)
    {
        if (_offerSets == null ||
            _offerSets.Count <= 0)
        {
            return null;
        }
        // Out-of-range indices are clamped, so -1 picks the first set and 99 the last.
        return _offerSets[Mathf.Clamp(index, 0, _offerSets.Count - 1)];
    }

    public int GetIndexOfActiveOfferSet()
    {
        if (ActiveOfferSet == null)
        {
            return -1;
        }
        return _offerSets.IndexOf(ActiveOfferSet);
    }

    public void OnResourceChanged(string inventory, string item, int amount, int delta, bool updateHud = true)
    {
        if (_activeOfferSet == null)
        {
            return;
        }

        foreach (Connect4Offer offer in _activeOfferSet.Offers)
        {
            // Only offers whose item id equals the changed item are refreshed, with amount passed
            // as their total count.
            if (item == offer.ItemId)
            {
                offer.RefreshState(amount);
            }
        }
    }

    public void Reset()
    {
        foreach (Connect4OfferSet offerSet in _offerSets)
        {
            offerSet.Reset();
        }
        _completedOfferSets.Clear();
        _setCount = 0;
        // Clearing the active board first keeps GetNextOfferSet from resetting it again or marking
        // it completed.
        _activeOfferSet = null;
        GetNextOfferSet();
        // The first draw already raised OfferSetInitialized; this also raises OfferSetChanged,
        // with null if nothing qualified.
        RaiseOfferSetChanged();
    }

    public void SetNextOfferSet(int index)
    {
        // Forces a specific board, bypassing qualification and without marking the previous one
        // completed.
        GetNextOfferSet(GetOfferSetByIndex(index));
    }

    public void GetNextOfferSet(Connect4OfferSet debugOfferSet = null)
    {
        if (debugOfferSet != null)
        {
            if (_activeOfferSet != null)
            {
                _activeOfferSet.Reset();
            }
            _activeOfferSet = debugOfferSet;
        }
        else
        {
            if (_activeOfferSet != null)
            {
                _activeOfferSet.Reset();
                // The retired board is reset before a new one is chosen, and its id is recorded
                // only once.
                if (!_completedOfferSets.Contains(_activeOfferSet.Id))
                {
                    _completedOfferSets.Add(_activeOfferSet.Id);
                }
            }

            List<Connect4OfferSet> qualifiedOfferSets = GetQualifiedOfferSets();
            if (qualifiedOfferSets == null || qualifiedOfferSets.Count <= 0)
            {
                // When every qualifying board has been used, the completed list is cleared and
                // selection retried, so boards cycle and the one just retired may return. If none
                // qualify even then, the reset previous board stays active, uninitialized and
                // uncounted.
                _completedOfferSets.Clear();
                qualifiedOfferSets = GetQualifiedOfferSets();
                if (qualifiedOfferSets == null || qualifiedOfferSets.Count <= 0)
                {
                    return;
                }
            }
            _activeOfferSet = null;
            // For example, after two draws a board with priority 3 is taken; boards with priority
            // 0 or below are picked at random when none matches.
            int setIndexToFind = (_setCount + 1);
            foreach (Connect4OfferSet offerSet in qualifiedOfferSets)
            {
                if (offerSet.Data.priority == setIndexToFind)
                {
                    _activeOfferSet = offerSet;
                    break;
                }
            }
            if (_activeOfferSet == null)
            {
                // The integer Random.Range excludes its maximum, so every qualified board has an
                // equal chance.
                _activeOfferSet = qualifiedOfferSets[UnityEngine.Random.Range(0, qualifiedOfferSets.Count)];
            }
        }

        if (_activeOfferSet != null)
        {
            _activeOfferSet.Initialize();

            // OfferSetInitialized fires only while _setCount is still 0, meaning the first draw
            // since construction, Reset or a load with count 0.
            if (_setCount == 0)
            {
                RaiseOfferSetInitialized();
            }
            else
            {
                RaiseOfferSetChanged();
            }

            if (StatManager.Instance != null)
            {
                // track num incomplete offers shown to user
                int numCompletedOffers = 0;
                // Only Fulfilled offers, those already coverable from inventory, are counted; the
                // rest of the 16 are reported as incomplete, so 3 fulfilled reports 13 incomplete.
                foreach (Connect4Offer offer in _activeOfferSet.Offers)
                {
                    if (offer.State == Connect4OfferState.Fulfilled)
                    {
                        ++numCompletedOffers;
                    }
                }
                int numIncompleteOffers = Connect4OfferSet.GRID_SIZE * Connect4OfferSet.GRID_SIZE - numCompletedOffers;
				StatManager.Instance.TrackCount(Id, "view_cardgroup", numIncompleteOffers.ToStringInvariant(), numCompletedOffers.ToStringInvariant(), _activeOfferSet.Id, null, 1);
            }
        }

        // This also counts draws of a forced board.
        ++_setCount;

        SVGameManager.RequestSaveUserBlob();
    }

    private List<Connect4OfferSet> GetQualifiedOfferSets()
    {
        List<Connect4OfferSet> qualifiedOfferSets = new List<Connect4OfferSet>(0);
        foreach (Connect4OfferSet offerSet in _offerSets)
        {
            if (offerSet.DoesQualify()
                && !_completedOfferSets.Contains(offerSet.Id))
            {
                // Boards with priority 0 or below can appear at any draw; a positive priority only
                // at the draw of that number, so priority 2 only as the second draw.
                if (offerSet.Data.priority <= 0 || offerSet.Data.priority == _setCount + 1) // go in prio order
                {
                    qualifiedOfferSets.Add(offerSet);
                }
            }
        }
        return qualifiedOfferSets;
    }

    public BlobSaveDictionary GetSaveData()
    {
        BlobSaveDictionary blob = new BlobSaveDictionary();

        // The list is written only when non-empty, and loading treats a missing key as empty.
        if (_completedOfferSets.Count > 0)
        {
            BlobSaveList saveList = new BlobSaveList();
            foreach (string offerSet in _completedOfferSets)
            {
                saveList.Add(offerSet);
            }
            blob.Add("completeList", saveList);
        }
        if (HasActiveOfferSet)
        {
            blob.Add("activeSet", _activeOfferSet.Id);
            blob.Add("activeSetData", _activeOfferSet.GetSaveData());
        }
        blob.Add("setCount", _setCount);

        return blob;
    }

    public void LoadSaveData(Dictionary<string, object> saveData)
    {
        // Loading replaces the completed list and the counter. An empty active id leaves the
        // current board in place, while an id that is not found sets it to null.
        _completedOfferSets.Clear();

        if (saveData.ContainsKey("completeList"))
        {
            List<string> completeList = saveData.GetList<string>("completeList");
            if (completeList != null && completeList.Count > 0)
            {
                _completedOfferSets.AddRange(completeList);
            }
        }

        string activeSetId = saveData.GetOrDefault<string>("activeSet", string.Empty);
        if (!string.IsNullOrEmpty(activeSetId))
        {
            _activeOfferSet = GetOfferSetById(activeSetId);
            if (_activeOfferSet != null)
            {
                // Only the active board's completed offers and deadline are restored; its
                // Initialize later refreshes the other offers from inventory.
                _activeOfferSet.LoadSaveData(saveData.GetDictionary("activeSetData"));
            }
        }
        _setCount = saveData.GetOrDefault<int>("setCount", 0);
    }
}
