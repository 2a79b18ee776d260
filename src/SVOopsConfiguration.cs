/*
 * Builds one message configuration from a deserialized dictionary, reading each field with a
 * default when its key is absent: version -1, id empty, amount 0, scale 100. The title, body and
 * button maps are copied key by key, with each value turned into an invariant string and a null
 * conversion stored as an empty string. Currency and amount can then be replaced from an override
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;

public class SVOopsConfiguration
    
{

    public int Version;
    public string Id;
    public bool isTargetedOops;
    public Dictionary<string, string> Title;
    public Dictionary<string, string> Body;
    public Dictionary<string, string> Button;
    public String Currency;
    public Int32 Amount;
    public Int32 Scale;

    public SVOopsConfiguration(Dictionary<string, object> data, Dictionary<string, object> eosOverride=null)
    {
        this.Version = data.GetOrDefault("version", -1);
        this.Id = data.GetOrDefault("id", string.Empty);
        this.isTargetedOops = data.GetOrDefault("isTargetedOops", false);

        // The three text maps are always created, so a missing section leaves an empty map rather
        // than null.
        this.Title = new Dictionary<string, string>();
        Dictionary<string, object> titleDictList = data.GetDictionary("title");
        if (titleDictList != null)
        {
            foreach (var item in titleDictList)
            {
                string valueConvert = WellezoConvert.ToStringInvariant(item.Value) ?? string.Empty;
                this.Title[item.Key] = valueConvert;
            }
        }
        this.Body = new Dictionary<string, string>();
        Dictionary<string, object> bodyDictList = data.GetDictionary("body");
        if (bodyDictList != null)
        {
            foreach (var item in bodyDictList)
            {
                string valueConvert = WellezoConvert.ToStringInvariant(item.Value) ?? string.Empty;
                this.Body[item.Key] = valueConvert;
            }
        }

        this.Button = new Dictionary<string, string>();
        Dictionary<string, object> buttonDictList = data.GetDictionary("button");
        if (buttonDictList != null)
        {
            foreach (var item in buttonDictList)
            {
                string valueConvert = WellezoConvert.ToStringInvariant(item.Value) ?? string.Empty;
                this.Button[item.Key] = valueConvert;
            }
        }
        this.Currency = data.GetOrDefault("currency", string.Empty);
        this.Amount = data.GetOrDefault("amount", 0);
        
        // An override with no entries is skipped, so currency and amount keep the values from
        // data; an override holding only "amount" = 50 sets the amount to 50 and keeps the
        // currency read from data, because each lookup falls back to the current value.
        if (eosOverride != null && eosOverride.Count > 0) 
        {
            this.Currency = eosOverride.GetOrDefault("currency", this.Currency);
            this.Amount = eosOverride.GetOrDefault("amount", this.Amount);
        }
        
        this.Scale = data.GetOrDefault("scale", 100);

        //actively flipping the "targeted" flag if set 
        //if we've received an oops config where the targeted flag is left unassigned, we kill the preference to promote basic targeted OOPSes
        this.isTargetedOops = data.GetOrDefault("targeted", false);
    }
}
