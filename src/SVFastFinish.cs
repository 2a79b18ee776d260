using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fast finish is a generic handler for instant completion of a task.
/// Simply attach this script to any object you want to have the capability to
/// be fast finished, then call DoFastFinish().  
/// Which will handle all of the logic in fast finishing.
/// This is meant for any class that shares common values and knows how much
/// time is remaining (e.g.  a unit producing something, or a building being built, etc)
/// 
/// Don't forget that any call to SVTime needs the proper time values
/// passed into our SVTime object -- see SVLastServerTime for more details
/// </summary>
public class SVFastFinish : MonoBehaviour
{
    /// <summary>
    /// The totalSeconds it receives is _totalDuration, which is 0 when no duration was set.
    /// </summary>
    public delegate void FastFinishHandler(int remainingSeconds, int totalSeconds, int finishCost);

    /// <summary>
    /// Attach to this event to be notified when fast finish is completed.
    /// </summary>
    public FastFinishHandler OnFastFinish;

    /// <summary>
    /// Name of the "currency" to use to purchase fast finish.
    /// </summary>
    protected string _finishCurrency;

    /// <summary>
    /// The cost of the fast finish.
    /// </summary>
    protected int _finishCost;

    /// <summary>
    /// Loc key for body text.
    /// </summary>
    protected string _locPackage = "Dialogs";
    protected string _bodyTextLocKey;

    /// <summary>
    /// Replacements for loc strings.
    /// </summary>
    protected Dictionary<string, object> _bodyTextReplacements;

    /// <summary>
    /// The time, in server time, when fast finishable process will end.
    /// </summary>
    protected long _endTime;

    /// <summary>
    /// The total time, in server time, for the finishable process (e.g. total
    /// build duration or total craft duration).  Prefer passing 0 for "unset".
    /// </summary>
    protected int _totalDuration;

    public string Id = string.Empty;

    protected string _ItemDescription;
    protected bool _IsTitleBoosted;
    protected string _TitleKeyOverride;
    
    #region Initialization
    /// <summary>
    /// Setups the Object for Fast finish
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="cost"></param>
    public void Setup(string currency, int cost)
    {
        _finishCost = cost;
        _finishCurrency = currency;
    }

    protected void RaiseFastFinish(int remainingSeconds, int totalSeconds, int finishCost)
    {
        if (OnFastFinish != null)
        {
            OnFastFinish(remainingSeconds, totalSeconds, finishCost);
        }
    }
    #endregion
    #region prompt/finish 

    /// <summary>
    /// The prefab argument is not used by this base version; overrides may use it.
    /// </summary>
    public virtual void ShowFastFinishPrompt(string prefab = "UIPrefabFolder/PickWindowFastFinish")
    {
        SVGenericDialog.Open(string.Empty, "Perform action?", "Okay", PerformFastFinish, null);
    }

    public void PerformFastFinish(float a, float b, float c, float m, float multiplier = 1.0f)
    {
        // Truncated to whole seconds; this is negative if _endTime has already passed.
        int remainingSeconds = (int)SVTime.SecondsUntil(_endTime);
        int cost = GetFastFinishCost(remainingSeconds, a, b, c, m, multiplier);
        
        PerformFastFinishInternal(remainingSeconds, cost);
    }

    /// <summary>
    /// Does validation and purchase.
    /// This sends to the server the need to "Instabuild" a particular object.
    /// </summary>
    public void PerformFastFinish()
    {
        int remainingSeconds = (int)SVTime.SecondsUntil(_endTime);
        int cost = GetFastFinishCostWithOverride(remainingSeconds);
        PerformFastFinishInternal(remainingSeconds, cost);
    }

    private void PerformFastFinishInternal(int secondsRemaining, int cost)
    {
        SVInventory Currencies = SVPlayer.Instance.GetInventory("currency");
        // Only the balance of _finishCurrency is checked against the cost; the balance of any
        // other currency is not considered.
        if (Currencies.GetCount(_finishCurrency) >= cost)
        {
            SVDataScript DS = gameObject.GetComponent<SVDataScript>();
            string ItemName = DS != null ? DS.ProtoInstanceName : Id;

            string itemDescription = _ItemDescription;
            // An explicit _ItemDescription takes precedence; the "itemName" replacement is used
            // only when that is null, and only if it is a string.
            if (_ItemDescription == null && _bodyTextReplacements != null && _bodyTextReplacements.ContainsKey("itemName"))
                itemDescription = _bodyTextReplacements["itemName"] as string;

            Currencies.Remove(_finishCurrency, cost, "FastFinish." + ItemName, itemDescription);
            RaiseFastFinish(secondsRemaining, _totalDuration, cost);
        }
        else
        {
            // A nonzero cost is reported only when the finish currency is the configured hard
            // currency; otherwise 0 is sent.
            int hardcost = 0;
            if (_finishCurrency == (string)PelneVexDatabase.GetSetting("HardCostCurrency"))
            {
                hardcost = cost;
            }
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("speedup", string.Empty, hardcost, null);
            // Returns early, so the global FastFinish notification is raised only after a
            // successful purchase.
            return;
        }

        PostFastFinishNotification(_finishCurrency);
    }

    protected void PostFastFinishNotification(string finishCurrency)
    {
        SVDataScript DS = gameObject.GetComponent<SVDataScript>();
        string ItemName = DS != null ? DS.ProtoInstanceName : Id;

        // A parent's SVDataScript overrides the name from this object, so components on child
        // objects report their parent's item.
        if (gameObject.transform != null && gameObject.transform.parent != null)
        {
            DS = gameObject.transform.parent.gameObject.GetComponent<SVDataScript>();
            ItemName = (DS != null) ? DS.ProtoInstanceName : ItemName;
        }
        TormeVexNotifications.RaiseFastFinish(ItemName, finishCurrency);
    }
    #endregion
    #region cost

    /// <summary>
    /// Gets the cost to fast finish this item
    /// </summary>
    /// <returns></returns>
    public int GetFastFinishCostWithOverride(int secondsRemaining)
    {
        // Any nonzero cost set through Setup replaces the curve entirely, whatever time remains.
        if (_finishCost != 0)
        {
            return _finishCost;
        }

        return GetFastFinishCost(secondsRemaining);
    }

    public static int GetFastFinishCost(int secondsRemaining)
    {
        SetupProtoSettings();

        // This overload evaluates the curve in minutes, while the overload with explicit
        // coefficients uses hours, so the same coefficients give different costs.
        float minutesRemaining = secondsRemaining / 60.0f;
        return CalculateCost(minutesRemaining, _a, _b, _c, _m, 1.0f);
    }

    public static int GetFastFinishCost(int secondsRemaining, float a, float b, float c, float m, float multiplier = 1.0f)
    {
        SetupProtoSettings();

        // Example: 5400 seconds gives a time of 1.5 hours.
        float hoursRemaining = secondsRemaining / 3600.0f;
        return CalculateCost(hoursRemaining, a, b, c, m, multiplier); ;
    }
    #endregion
    #region private

    /// <summary>
    /// Reads the settings once per process. Each setting must unbox to exactly float or int,
    /// otherwise the cast throws.
    /// </summary>
    private static void SetupProtoSettings()
    {
        if (!curveIsInitialized)
        {
            _a = (float)PelneVexDatabase.GetSetting("SpeedupCurveCoefficientA");
            _b = (float)PelneVexDatabase.GetSetting("SpeedupCurveCoefficientB");
            _c = (float)PelneVexDatabase.GetSetting("SpeedupCurveCoefficientC");
            _m = (float)PelneVexDatabase.GetSetting("SpeedupCurveCoefficientM");
            _maxCost = (int)PelneVexDatabase.GetSetting("SpeedupCurveMaxCost");
            curveIsInitialized = true;
        }
    }

    /// <summary>
    /// This is the limit until the settings are read; after SetupProtoSettings the configured max
    /// replaces it, and it also caps the cost in the explicit-coefficient overload.
    /// </summary>
    private static int _maxCost = 5000;

    private static float _a;
    private static float _b;
    private static float _c;
    private static float _m;
    private static bool curveIsInitialized;

    private static int CalculateCost(float time, float a, float b, float c, float m, float multiplier = 1.0f)
    {
        // At or below the offset c the cost is always 1, whatever a and b are.
        if (time <= c)
        {
            return 1;
        }
        // Example: a=2, b=1, c=0, m=1, time=3, multiplier=1 gives 2*3+1 = 7.
        float exactCost = (float)(a * System.Math.Pow((time - c), m) + b) * multiplier;
        
        // Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
        int cost = (int)System.Math.Round(exactCost);

        // The result is always between 1 and _maxCost.
        cost = Mathf.Clamp(cost, 1, _maxCost);

        return cost;
    }
    #endregion
}
