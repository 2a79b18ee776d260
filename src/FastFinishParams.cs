/*
 * Holds the settings for a fast-finish prompt: the body text key and its replacement values, item
 * description, picture URL, cost override, title options and currency. The constructor clears the
 * text, picture and cost fields and takes the currency from GameProtoDatabase's hard-cost
 * currency.
 */
using UnityEngine;
using System.Collections.Generic;

public class FastFinishParams
{
    public FastFinishParams ()
    {
        BodyTextLocKey = null;
        BodyTextReplacements = null;
        ItemDescription = null;
        FinishCurrency = GameProtoDatabase.GetHardCostCurrencyName ();
        PicURL = null;
        FinishCostOverride = 0;
    }

    public string BodyTextLocKey;
    public Dictionary<string, object> BodyTextReplacements;
    public string ItemDescription;
    public string FinishCurrency;
    public string PicURL;
    public int FinishCostOverride;
    public bool IsTitleBoosted = false;
    public string TitleKeyOverride = null;
}
