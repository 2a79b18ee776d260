/*
 * Loads marketing popups from the database and, whenever Restart is set, restarts the
 * special-event manager and queues each qualifying popup as a MARKETING event. Each queued event
 * rechecks eligibility before running, marks the popup seen in the player's flags inventory, and
 * opens a localized dialog whose confirm button stops MARKETING events and runs the popup's
 * action. The seen count is exposed to popup expressions through the registered marketingSeen
 * function.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SVMarketingPopupManager : MonoBehaviour {
	public bool Restart = false;
	private Dictionary<string, ProtoMarketingPopup> _marketingPopups;

    private void Awake()
    {
        ProtoExpressionInit();
    }

    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        ProtoExpression.RegisterFunction("marketingSeen", "'marketing_id'", marketingSeen);
    }

	// Use this for initialization
	void Start () 
	{
		_marketingPopups = PelneVexDatabase.GetDataByType<ProtoMarketingPopup>();
		StartCoroutine("DelayedStart");
	}
	
	void AddSpecialEvents() 
	{
		SVSpecialEventManager manager = SVSpecialEventManager.Instance;
		if (manager == null) return;
		// Decremented before each use, so popups get 0, -1, -2 and so on in key order.
		int ticker = 1;

		foreach (string id in _marketingPopups.Keys)
		{
			// Copied into a per-iteration local so each delegate keeps its own id.
			string lamid = id;
			ticker--;
			ProtoMarketingPopup motd = _marketingPopups[lamid];

			if (motd == null) 
                continue;

            // Popups marked retry are queued even when not yet eligible, since the check delegate
            // evaluates them again later.
            if (!motd.retry && !motd.eligible()) 
                continue;

            manager.Add(lamid, SVSpecialEventPriority.MARKETING, ticker,
                delegate(out SVSpecialEventDoubleCheckResult result)
                {
                    // Eligible popups run; the rest are dropped.
                    result = motd != null && motd.eligible() ? SVSpecialEventDoubleCheckResult.VALID : SVSpecialEventDoubleCheckResult.Canceled;
                }, 
                delegate()
                {
					SetMarketingSeen(lamid);
					SVGenericDialog.Open("", Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Marketing", motd.id + "_body", null), Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Marketing", motd.id + "_actiontext", null), delegate()
					{
						if (manager != null)
						{			
							manager.StopPriority(SVSpecialEventPriority.MARKETING);
						}

                        //If we wake up and we no longer qualify for the content, don't try to do anything
                        if (motd == null) 
                            return;

                        motd.DoEvent();
					}, delegate()
					{

					});
				});
		}
	}
	
	IEnumerator DelayedStart()
	{		
		yield return null;	
	}
	
	void FixedUpdate()
	{
		if (Restart)		
		{
			// Cleared first, so a request is dropped when no manager exists.
			Restart = false;
			var manager = SVSpecialEventManager.Instance;
			if (manager == null) return;
			manager.Restart();
			AddSpecialEvents();		
		}
	}

    static void SetMarketingSeen(string id)
    {
        var player = SVPlayer.Instance;
        if (player == null)
            return;

        var flags = player.GetInventory("flags");
        if (flags == null)
            return;

        flags.Add("seen_" + id, 1, "Flag", false, null, true);
    }

    static int GetMarketingSeen(string id)
    {
        var player = SVPlayer.Instance;
        if (player == null)
            return 0;

        var flags = player.GetInventory("flags");
        if (flags == null)
            return 0;

        return flags.GetCount("seen_" + id);
    }


    /// <summary>
    /// Expression function taking one id; returns how many times that popup was marked seen, or 0
    /// without a player or flags inventory.
    /// </summary>
    public static object marketingSeen(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("marketingSeen", args, "marketingId");
        return GetMarketingSeen((string)args[0]);
    }
}
