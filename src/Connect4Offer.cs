/*
 * Models one cell of a Connect4 board: a request for an amount of one item, with XP, coin and
 * point rewards, and a state (Disabled, Incomplete, Fulfilled or Complete as used here).
 * RefreshState derives the state from the player's item count but never moves an offer out of
 * Complete; only Reset can. State changes raise the static OfferUpdated event, which each offer
 * set subscribes to and filters by membership, and becoming hot raises OfferHot.
 */
using System;

public class Connect4Offer
{
    public static event Action<Connect4Offer> OfferUpdated;
    private void RaiseOfferUpdated()
    {
        if (OfferUpdated != null)
        {
            OfferUpdated(this);
        }
    }

    public static event Action<Connect4Offer> OfferHot;
    private void RaiseOfferHot()
    {
        if (OfferHot != null)
        {
            OfferHot(this);
        }
    }

    private ProtoConnect4Offer _data;
    private bool _isHot;
    private Connect4OfferState _state;
    private ProtoInventoryItem _item;

    public string Id { get { return _data == null ? string.Empty : _data.id; } }
    public bool Hidden { get; private set; }
    public bool IsJackpot { get { return _data == null ? false : _data.isJackpot; } }
    public bool ShowWinFX { get; private set; }
    public int XP { get { return _data == null ? 0 : _data.xp; } }
    public int Coins { get { return _data == null ? 0 : _data.coins; } }
    public int CoinsBoosted { get { return BoostManager.ApplyBoost(Coins, BoostModifierType.BonusSellCoins, ItemId); } }
    public int Points { get { return BoostManager.ApplyBoost(_data.points, BoostModifierType.EventPoints); } }
    /// <summary>
    /// The required amount is scaled by the setting multiplier and truncated, so amount 5 with
    /// multiplier 1.5 gives 7.
    /// </summary>
    public int Amount { get { return _data == null ? 0 : (int)(_data.amount * AmountMultiplier); } }
    public string ItemId { get { return _item == null ? null : _item.id; } }
    /// <summary>
    /// A completed offer never reports hot, even if its flag was left set.
    /// </summary>
    public bool IsHot { get { return State != Connect4OfferState.Complete && _isHot; } }

    private float AmountMultiplier
    {
        get
        {
            ProtoSetting multiplierSetting = PelneVexDatabase.GetSetting("Connect4_OfferAmountMultiplier");
            float multiplier = 1.0f;
            // Falls back to 1 when the setting is missing or its string does not parse; the
            // setting is read again on every Amount access.
            if(multiplierSetting != null && float.TryParse(multiplierSetting.stringValue,out multiplier))
            {
                return multiplier;
            }
            return 1.0f;
        }
    }

    public Connect4OfferState State
    {
        get { return _state; }
        private set
        {
            // Only a real change raises OfferUpdated, so repeated refreshes with the same result
            // do not re-run the board checks.
            if (_state != value)
            {
                _state = value;
                RaiseOfferUpdated();
            }
        }
    }

    public ProtoInventoryItem Item { get { return _item; } }

    public Connect4Offer(ProtoConnect4Offer data)
    {
        _data = data;
        _state = data.initialState;
        // The item lookup may yield null, in which case ItemId and Item are null.
        _item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(data.item);
    }

    public void Initialize()
    {
        // Covers both an offer configured as complete and one already completed, for example from
        // saved data. When _state is already Complete, Complete returns at once and RefreshState
        // then does nothing.
        bool isInitialComplete = _data.initialState == Connect4OfferState.Complete || _state == Connect4OfferState.Complete;
        if (isInitialComplete)
        {
            Complete();
        }

        RefreshState(InventoryHelper.Currency.GetCount(_data.item));
    }

    public void Reset()
    {
        // Fields are written directly, so no OfferUpdated is raised; the owning set runs its own
        // check after resetting all offers.
        _state = _data.initialState;
        _isHot = false;
        ShowWinFX = false;
        Hidden = false;
    }

    public bool IsFulfilledByDefault()
    {
        return _data.initialState == Connect4OfferState.Fulfilled;
    }

    public void SetHotness(bool hot)
    {
        _isHot = hot;
        // OfferHot fires on every call that leaves the offer hot and not complete; clearing
        // hotness raises nothing.
        if (IsHot)
        {
            RaiseOfferHot();
        }
    }

    public void Complete()
    {
        if (_state == Connect4OfferState.Complete)
        {
            return;
        }
        // This bypasses the State setter but raises OfferUpdated itself, then requests a save so
        // the completion persists.
        _state = Connect4OfferState.Complete;
        RaiseOfferUpdated();
        SVGameManager.RequestSaveUserBlob();
    }

    public void ToggleWinFX(bool showWinFX, bool hidden = true)
    {
        // Hidden is applied only together with a change of ShowWinFX; a call that leaves ShowWinFX
        // unchanged changes nothing.
        if (ShowWinFX == showWinFX)
        {
            return;
        }

        ShowWinFX = showWinFX;
        Hidden = hidden;
        RaiseOfferUpdated();
    }

    public void RefreshState(int total)
    {
        if (State == Connect4OfferState.Complete)
        {
            return;
        }

        // Disabled offers stay disabled whatever the count.
        if (_data.initialState == Connect4OfferState.Disabled)
        {
            State = Connect4OfferState.Disabled;
        }
        else
        {
            // For example, with Amount 7, a count of 7 gives Fulfilled and a count of 6 gives
            // Incomplete. An offer configured as Fulfilled stays Fulfilled regardless of count.
            if (total >= Amount || _data.initialState == Connect4OfferState.Fulfilled)
            {
                State = Connect4OfferState.Fulfilled;
            }
            else
            {
                State = Connect4OfferState.Incomplete;
            }
        }
    }
}
