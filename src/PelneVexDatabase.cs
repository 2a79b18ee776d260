/*
 * Holds every loaded ProtoData record in a string-keyed dictionary that a derived class fills in
 * Load, and exposes it through static lookups on the instance set in Awake. Awake must run first:
 * it calls Load, which must assign _datas and the two cache maps, then copies each key into its
 * record's id. Type queries scan all records once per type and keep the result per type, and the
 * level and setting helpers build on those queries. Settings go through an optional redirect
 * before the records stored by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PelneVexDatabase : MonoBehaviour
{
    protected ProtoDatabase _protoDB;
    /// <summary>
    /// Set in Awake to the latest instance; static lookups read through it, so they need Awake to
    /// have run.
    /// </summary>
    public static PelneVexDatabase instance = null;

    protected Dictionary<string, ProtoData> _datas;
    /// <summary>
    /// Results of GetDataByType keyed by the requested T; values are Dictionary&lt;string, T&gt;
    /// held as non-generic IDictionary so one map can hold every T.
    /// </summary>
    protected Dictionary<Type, System.Collections.IDictionary> _cachedSearches;
    /// <summary>
    /// Same role as _cachedSearches, holding SODictionary&lt;T&gt; results for
    /// GetSODictionaryByType.
    /// </summary>
    protected Dictionary<Type, System.Collections.IDictionary> _cachedSOSearches;

    public Dictionary<string, ProtoData> datas
    {
        get { return _datas; }
    }

    // Optional lookup that is asked first and overrides the settings in the database.
    public static Func<string, ProtoSetting> GetSettingRedirect;

    /// <summary>
    /// Must assign _datas, and the cache maps too if type lookups are to return results; Awake
    /// calls it before stamping ids.
    /// </summary>
    protected abstract void Load();

    public void Awake()
    {
        instance = this;
        this.Load();

        // Stamps each record with its key, so after loading a record's id matches where it is
        // stored; GetTopLevelMultiscopeEntries sorts by this id.
        foreach (string key in this._datas.Keys)
        {
            this._datas[key].id = key;
        }
    }

    void OnDestroy()
    {
        // Drops the database reference but leaves instance pointing at this object.
        _protoDB = null;
    }

    public static ProtoDatabase getProtoDB()
    {
        return instance._protoDB;
    }

    public static SODictionary<T> GetSODictionaryByType<T>(bool cache = true) where T : class
    {
        System.Collections.IDictionary iDatas = null;

        // We can be not initialized at this point.
        if (instance._cachedSOSearches == null)
        {
            return null;
        }

        // On a miss, scans all records once and keeps those that are a T; with cache false the
        // scan repeats on every call. A cached dictionary is the same object handed to every later
        // caller, so editing it changes what they see.
        if (instance._cachedSOSearches.TryGetValue(typeof(T), out iDatas) == false)
        {
            iDatas = new SODictionary<T>();

            foreach (string key in instance.datas.Keys)
            {
                ProtoData pd = instance.datas[key];
                if (pd is T)
                {
                    T pdc = pd as T;
                    iDatas.Add(key, pdc);
                }
            }
            if (cache)
            {
                instance._cachedSOSearches.Add(typeof(T), iDatas);
            }
        }
        return iDatas as SODictionary<T>;
    }

    public static ProtoData GetDataByID(string Id)
    {
        ProtoData data = null;

        instance.datas.TryGetValue(Id, out data);

        return data;
    }

    public static Dictionary<string, T> GetDataByType<T>(bool cache = true) where T : class
    {
        System.Collections.IDictionary iDatas = null;

        // We can be not initialized at this point.
        if (instance._cachedSearches == null)
        {
            return null;
        }

        // The first call for a T builds the map from every record that is a T, so a base type and
        // a subtype requested separately get separate maps. Nothing here rebuilds a cached map if
        // _datas changes afterwards.
        if (instance._cachedSearches.TryGetValue(typeof(T), out iDatas) == false)
        {
            iDatas = new Dictionary<string, T>();

            foreach (string key in instance.datas.Keys)
            {
                ProtoData pd = instance.datas[key];
                if (pd is T)
                {
                    T pdc = pd as T;
                    iDatas.Add(key, pdc);
                }
            }
            if (cache)
            {
                instance._cachedSearches.Add(typeof(T), iDatas);
            }
        }
        return iDatas as Dictionary<string, T>;
    }

    public static T GetDataByTypeAndId<T>(string id) where T : class
    {
        ProtoData data = null;

        // Unlike the other lookups this one returns null when there is no instance; a record of
        // the wrong type also yields null.
        if (instance != null)
        {
            instance.datas.TryGetValue(id, out data);
            if (data != null && data is T)
            {
                return data as T;
            }
        }

        return null;
    }

    public static List<T> GetTopLevelMultiscopeEntries<T>(string id) where T : ProtoData
    {
        List<T> protoDataEntries = new List<T>(0);

        //if the protodata is exactly an id, or starts with an id plus an @, it is one of the entries.
        string idWithSeperator = id + "@";

        // Example for id "shop": keys "shop" and "shop@2" match, while "shops" does not because
        // the separator is required.
        foreach (KeyValuePair<string, ProtoData> pd in instance.datas)
        {
            if (pd.Key == id || pd.Key.StartsWith(idWithSeperator))
            {
                T entry = pd.Value as T;
                if (entry != null)
                {
                    protoDataEntries.Add(entry);
                }
            }
        }

        //sort by subid, empty first
        protoDataEntries.Sort(delegate(T a, T b)
        {
            // Uses the ids stamped in Awake; the bare id is a prefix of every "id@..." key, so it
            // sorts first.
            return a.id.CompareTo(b.id);
        });

        return protoDataEntries;
    }

    public static ProtoLevel GetProtoLevelForXp(int xp)
    {
        var levels = GetDataByType<ProtoLevel>().Values;
        ProtoLevel bestLevel = null;

        // Relies on levels being enumerated in ascending xpRequirement order, since the loop stops
        // at the first level whose requirement exceeds xp. Example: requirements 0, 100, 250 with
        // xp 150 give the 100 level; xp below the first requirement gives null.
        foreach (ProtoLevel level in levels)
        {
            if (level.xpRequirement <= xp)
            {
                bestLevel = level;
            }
            else
            {
                break;
            }
        }

        return bestLevel;
    }

    public static ProtoLevel GetMaxLevel()
    {
        var levels = GetDataByType<ProtoLevel>().Values;
        int maxLevel = 0;
        ProtoLevel maxLvlData = null;

        // Ties fail the strict comparison, so the first level with the highest number is kept;
        // levels numbered 0 or less are never picked, so the result can be null.
        foreach (ProtoLevel level in levels)
        {
            if (maxLevel < level.level)
            {
                maxLevel = level.level;
                maxLvlData = level;
            }
        }

        return maxLvlData;
    }

    public static ProtoSetting GetSetting(string key)
    {
        // The redirect wins only when it returns a non-null setting; a null result falls through
        // to the stored record with that key.
        if (GetSettingRedirect != null)
        {
            ProtoSetting redirected = GetSettingRedirect(key);
            if (redirected != null)
            {
                return redirected;
            }
        }

        return GetDataByTypeAndId<ProtoSetting>(key);
    }

    public static int GetSettingOrDefault(string key, int val)
    {
        ProtoSetting setting = GetSetting(key);
        // Converts through ProtoSetting's explicit operator; the fallback applies only when no
        // setting exists.
        return setting != null ? (int)setting : val;
    }

    public static float GetSettingOrDefault(string key, float val)
    {
        ProtoSetting setting = GetSetting(key);
        return setting != null ? (float)setting : val;
    }

    public static string GetSettingOrDefault(string key, string val)
    {
        ProtoSetting setting = GetSetting(key);
        return setting != null ? (string)setting : val;
    }

    public static string[] GetSettingAndSplit(string setting, char separater = ';')
    {
        string val = (string)GetSetting(setting);
        // Example: "a;b;c" gives three parts; an empty value gives null rather than an empty
        // array.
        if (string.IsNullOrEmpty(val)) return null;
        return val.Split(separater);
    }

    public static ProtoLevel GetProtoLevelForLevel(int level)
    {
        var levels = GetDataByType<ProtoLevel>().Values;
        ProtoLevel bestLevel = null;

        // Same ordered early-exit scan as GetProtoLevelForXp but on level numbers: returns the
        // highest level not above the argument, assuming ascending enumeration.
        foreach (ProtoLevel lvl in levels)
        {
            if (lvl.level <= level)
            {
                bestLevel = lvl;
            }
            else
            {
                break;
            }
        }

        return bestLevel;
    }
}
