/*
 * View model that exposes one alliance's banner, name, language, description and member numbers to
 * a join dialog, and forwards the dialog's yes or no to caller-supplied actions. Setup stores both
 * actions and then routes the alliance through Initialize. Every alliance-backed property falls
 * back to a placeholder while no alliance is held.
 */
using UnityEngine;
using System;
using Wellezo.Core.Util;

public class JoinSelectedCoopViewModel : ViewModelBase
{
    private AllianceInfo allianceInfo;
    private Action yesCallback;
    private Action noCallback;

    public JoinSelectedCoopViewModel() { }

    void onDestroy()
    {
        // Dropping both actions makes later onYes and onNo calls do nothing.
        yesCallback = null;
        noCallback = null;
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Anything other than exactly one AllianceInfo is ignored, which leaves any previously
        // held alliance in place; a null alliance passed to Setup ends up here too.
        if (models.Length != 1 || !(models[0] is AllianceInfo))
        {
            return;
        }
        allianceInfo = models[0] as AllianceInfo;
    }

    public void Setup(AllianceInfo selectedAlliance, Action yesCb, Action noCb)
    {
        yesCallback = yesCb;
        noCallback = noCb;
        Initialize(null, selectedAlliance);
    }

    public string coopImage
    {
        get { return allianceInfo != null ? allianceInfo.BannerIcon : string.Empty; }
    }

    public string coopName
    {
        get { return allianceInfo != null ? allianceInfo.Name : "A friendly Coop"; }
    }

    public long helpingHands
    {
        get { return allianceInfo != null? allianceInfo.KnightsDonated : 0; }
    }

    public long coopSize
    {
        get { return allianceInfo != null ? allianceInfo.MemberCount : 0; }
    }

    public int maxCoopSize
    {
        // Comes from AllianceManager rather than the selected alliance, so it is available even
        // without one.
        get { return AllianceManager.MaximumMembersPerAlliance; }
    }

    public string getCoopLanguage
    {
        get { return allianceInfo != null ? allianceInfo.Language : string.Empty; }
    }

    public string getCoopDescription
    {
        get { return allianceInfo != null ? allianceInfo.Description : string.Empty; }
    }
    
    public void onYes() 
    {
        if (yesCallback != null) 
        {
            yesCallback();
        }
    }
    
    public void onNo() 
    {
        if (noCallback != null) 
        {
            noCallback();
        }
    }
}
