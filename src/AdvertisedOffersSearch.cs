/*
 * Searches market segments for advertised offers in rounds that widen each time. The constructor
 * picks a random start segment and a first window. GetParams turns the current window and item
 * count into query parameters, and ProcessResult gathers distinct offers. Next widens the window
 * for another round, and IsComplete reports when to stop. OnSuccess shuffles the gathered list and
 * hands it to the stacked callbacks, while OnFailure drops both the callbacks and the list.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.ZLogger;

public class AdvertisedOffersSearch: ITradingSearch, IDisposable
{
    private const string ZRT_KEY_SEARCH_SEGMENTS_SPACE = "Auction_Search_Segments_Space";
    private const string QUERY_ID = "market_query";
    private const string SEARCH_ZID_KEY = "me";
    private const string SEARCH_END_TIME_KEY = "endTime";
    private const string SEARCH_LEVEL_KEY = "level";
    private const string SEARCH_MIN_SEGMENT_KEY = "minSegment";
    private const string SEARCH_MAX_SEGMENT_KEY = "maxSegment";
    private const string SEARCH_FROM_KEY = "from";
    private const string SEARCH_NUM_ITEMS_KEY = "size";
    private const string SEARCH_RANK_KEY = "rank";
    private const string SEARCH_RANK_END_TIME_KEY = "rankEndTime";

    /// <summary>
    /// Counts calls to Next; IsComplete treats more than one call as finished.
    /// </summary>
    private int _retries;
    private int _playerLevel;
    private int _segmentSearchSpace;
    private int _startSegment;
    private int _minSegment;
    private int _maxSegment;
    private bool _searchedAbove;
    
    private int _numSearchSegments;
    private int _numSearchItems;

    private TradingManager.FoundOffers _onSuccess;

    private List<TradingOffer> _offers = new List<TradingOffer>();

    public AdvertisedOffersSearch(int playerLevel, int numSearchItems, int numSearchSegments, TradingManager.FoundOffers onSuccess)
    {
        _playerLevel = playerLevel;
        _numSearchSegments = numSearchSegments;
        // Unity's integer Range excludes its upper bound, so start runs from 0 to
        // _numSearchSegments - 1.
        int start = UnityEngine.Random.Range(0, _numSearchSegments);
        // The first window has the configured width (default 1), but is no wider than the segments
        // left above start. With 128 segments, start 127 and width 1, this gives min 127 and max
        // 128.
        _segmentSearchSpace = Math.Min(SVZRuntime.GetOrDefault(ZRT_KEY_SEARCH_SEGMENTS_SPACE, 1), SVZRuntime.GetOrDefault(TradingManager.ZRT_KEY_NUM_SEARCH_SEGMENTS, TradingManager.NUM_SEARCH_SEGMENTS)
             - start);
        _startSegment = start;
        _minSegment = start;
        _maxSegment = start + _segmentSearchSpace;
        _onSuccess = onSuccess;
        _numSearchItems = numSearchItems;
    }

    #region IDisposable
    public void Dispose()
    {
        _onSuccess = null;
        _offers = null;
    }
    #endregion

    #region ITradingSearch
    public Dictionary<string, object> GetParams()
    {
        // Time, offset and rank fields are fixed; only the level, the segment window and the item
        // count change between rounds.
        return new Dictionary<string, object>()
        {
            {SEARCH_END_TIME_KEY, 0}
            ,{SEARCH_RANK_END_TIME_KEY, 0}
            ,{SEARCH_LEVEL_KEY, _playerLevel}
            ,{SEARCH_MIN_SEGMENT_KEY, _minSegment}
            ,{SEARCH_MAX_SEGMENT_KEY, _maxSegment}
            ,{SEARCH_FROM_KEY, 0}
            ,{SEARCH_RANK_KEY, 1}
            ,{SEARCH_NUM_ITEMS_KEY, _numSearchItems}
            ,{SEARCH_ZID_KEY, TradingService.PlayerId}
        };
    }

    public void SetNewNumSearch(int newNum)
    {
        _numSearchItems = newNum;
    }

    public void ProcessResult(TradingOffer offer)
    {
        if (offer == null) return;
        // could this offer be from the bootstrapping offers?
        if (!_offers.Contains(offer))
        {
            // Offers already held, by List.Contains equality, are not added again, so rounds over
            // overlapping segments don't duplicate entries.
            _offers.Add(offer);
        }
    }

    public List<TradingOffer> GetResults()
    {
        return _offers;
    }

    public ITradingSearch Next()
    {
        ++_retries;
        ITradingSearch next = null;
        // Widens only while the window is narrower than the segment count and has not yet closed
        // back up to the segment just below the start.
        if (_segmentSearchSpace < _numSearchSegments && _maxSegment != _startSegment-1)
        {
            // Each round doubles the width. With 128 segments, start 100 and width 1, the window
            // goes from 100..101 to 102..103, then to 104..107.
            _segmentSearchSpace *= 2;
            // Once the window has reached the top segment it wraps to begin at 0, capped just
            // below the start segment. For example, start 127 gives the next window 0..2.
            if (_maxSegment == _numSearchSegments)
            {
                _minSegment = 0;
                _maxSegment = _segmentSearchSpace;

                if (_maxSegment > _startSegment)
                {
                    _maxSegment = _startSegment - 1;
                }
            }
            else
            {
                _minSegment = _maxSegment + 1;
                _maxSegment += _segmentSearchSpace;
            }

            if (_maxSegment > _numSearchSegments)
            {
                _maxSegment = _numSearchSegments;
            }

            Log.Assert(_maxSegment <= _numSearchSegments);
            Log.Assert(_minSegment >= 0);

            // Returning this reuses the same object with its new window; null means there is no
            // further round.
            next = this;
        }

        return next;
    }

    public void OnSuccess()
    {
        int n = _offers.Count;
        // In-place Fisher-Yates shuffle: each position, from the end down, swaps with a random
        // index from 0 up to itself. The result order therefore does not follow segment order.
        while (n > 1)
        {
            --n;
            int k = UnityEngine.Random.Range(0, n+1); // n inclusive
            var value = _offers[k];
            _offers[k] = _offers[n];
            _offers[n] = value;
        }
        if (_onSuccess != null)
        {
            _onSuccess.Invoke(_offers);
        }
    }

    public void OnFailure()
    {
        // With the callback and list cleared, a later OnSuccess finds nothing to invoke and
        // GetResults returns null.
        Dispose();
    }

    public bool IsComplete()
    {
        // Completion comes after the second call to Next, whether or not enough offers arrived.
        // Before that, it comes once the gathered count reaches the requested size.
        if (_retries > 1)
        {
            return true;
        }
        return _offers != null && _offers.Count >= _numSearchItems;
    }

    public string QueryId
    {
        get
        {
            return QUERY_ID;
        }
    }

    public void AddCompleteCallback(TradingManager.FoundOffers proc)
    {
        // Callbacks stack as a multicast delegate and run in the order they were added when
        // OnSuccess fires.
        if (_onSuccess == null) _onSuccess = proc;
        else _onSuccess += proc;
    }
    #endregion
}
