/*
 * Picks a locale and loads its localization data into ZLoc. On Start the locale comes from the
 * device locale, mapped through a prefix table to one of the supported codes, with en_US as the
 * fallback. Assigning Locale triggers a reload: downloaded locale files are used if any match,
 * otherwise the bundled base asset plus consecutive numbered event assets. These are decompressed,
 * deserialized and merged in order before ConfigureLocalization runs and LocaleChanged fires. A
 * custom-key callback on ZLoc redirects missing leveled item keys to their level-01 form.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin.ZLocalization.Serializer;
using Legacy.Wellezo.Dravalin.ZLocalization.Command;

public sealed class ZLocManager : MonoBehaviour
{
  public delegate void LocaleChangedHandler();

  const string kLogCategory = "zLoc";

  /// <summary>
  /// Set by the constructor and cleared in OnDestroy; with more than one component the latest
  /// constructed wins, and destroying any of them clears it.
  /// </summary>
  public static ZLocManager Instance = null;

  const string kDefaultLanguageLocale = "en_US";

  string _locale = null;
  
  static SystemLanguage _preferredLanguage = SystemLanguage.Unknown;

  /// <summary>
  /// Filled only by AddLanguageLocale in the static constructor; the list keeps English names and
  /// locale codes in registration order, and the translation dictionary maps each code to its
  /// native name, which SwitchLocale uses as its whitelist.
  /// </summary>
  public static readonly List<KeyValuePair<string, string>> _languageLocale = new List<KeyValuePair<string, string>>();

  public static readonly Dictionary<string, string> _languageLocaleTranslation = new Dictionary<string, string>();

  /// <summary>
  /// Keys are lowercase prefixes that DefaultLocale matches against the lowercased,
  /// underscore-separated device locale.
  /// </summary>
  public static readonly Dictionary<string, string> _languageToLocale = new Dictionary<string, string>();

  public static event LocaleChangedHandler LocaleChanged;

  public static void RaiseLocaleChanged()
  {
    if (LocaleChanged != null)
    {
      LocaleChanged();
    }
  }

  /// <summary>
  /// Runs once before the type is first used; a duplicate code or key here would make
  /// Dictionary.Add throw and leave the type unusable.
  /// </summary>
  static ZLocManager()
  {
    AddLanguageLocale("English", kDefaultLanguageLocale, "English");

    AddLanguageLocale("Danish", "da_DK", "Dansk");
    AddLanguageLocale("Dutch", "nl_NL", "Nederlands");
    AddLanguageLocale("French", "fr_FR", "Français");
    AddLanguageLocale("German", "de_DE", "Deutsch");
    AddLanguageLocale("Italian", "it_IT", "Italiano");
    AddLanguageLocale("Japanese", "ja_JP", "日本語");
    AddLanguageLocale("Korean", "ko_KR", "한국어");
    AddLanguageLocale("Norwegian", "nb_NO", "Norsk");
    AddLanguageLocale("Portuguese", "pt_BR", "Português");
    AddLanguageLocale("Russian", "ru_RU", "Русский");
    AddLanguageLocale("Spanish", "es_ES", "Español");
    AddLanguageLocale("Swedish", "sv_SE", "Svenska");

    AddLanguageLocale("Simplified Chinese", "zh_CN", "简体中文");
    AddLanguageLocale("Traditional Chinese", "zh_TW", "繁體中文");

    _languageToLocale.Add("en", kDefaultLanguageLocale);
    _languageToLocale.Add("da", "da_DK");
    _languageToLocale.Add("nl", "nl_NL");
    _languageToLocale.Add("fr", "fr_FR");
    _languageToLocale.Add("de", "de_DE");
    _languageToLocale.Add("it", "it_IT");
    _languageToLocale.Add("ja", "ja_JP");
    _languageToLocale.Add("ko", "ko_KR");
    _languageToLocale.Add("nb", "nb_NO");
    _languageToLocale.Add("pt", "pt_BR");
    _languageToLocale.Add("ru", "ru_RU");
    _languageToLocale.Add("es", "es_ES");
    _languageToLocale.Add("sv", "sv_SE");
    // https://developer.apple.com/library/mac/documentation/MacOSX/Conceptual/BPInternational/Articles/LanguageLocaleIDs.html
    // Simplified.
    _languageToLocale.Add("zh_cn", "zh_CN");
    // Region and script variants such as zh_sg or zh_hans all collapse to one of the two Chinese
    // locales.
    _languageToLocale.Add("zh_sg", "zh_CN");
    _languageToLocale.Add("zh_hans", "zh_CN");
    _languageToLocale.Add("zh_chs", "zh_CN");
    // Traditional.
    _languageToLocale.Add("zh_tw", "zh_TW");
    _languageToLocale.Add("zh_hk", "zh_TW");
    _languageToLocale.Add("zh_mo", "zh_TW");
    _languageToLocale.Add("zh_hant", "zh_TW");
    _languageToLocale.Add("zh_cht", "zh_TW");
  }

  public ZLocManager()
  {
    if (this.GetType() == typeof(ZLocManager))
    {
      ZLocManager.Instance = this; 
    }
  }

  static void AddLanguageLocale(string nameInEnglish, string localeCode, string nameInNativeLang)
  {
    _languageLocale.Add(new KeyValuePair<string, string>(nameInEnglish, localeCode));
    _languageLocaleTranslation.Add(localeCode, nameInNativeLang);
  }

  public string Locale
  {
    get { return _locale; }
    
    set
    {
      // Reloads only on an actual change, so assigning the current locale does nothing; the
      // fallback in LoadConfigureLocalizer relies on this to stop.
      if (_locale != value) 
      {
        _locale = value; 
        
        LoadConfigureLocalizer();
      }
    }
  }
  
  static string _defaultLocale = null;
  
  public static string DefaultLocale
  {
    get
    {
      if (_defaultLocale == null)
      {
        // Example: a device locale of "fr_CA" becomes "fr_ca", starts with "fr" and resolves to
        // fr_FR; an unmatched or missing device locale yields en_US. The result is cached for the
        // life of the process.
        _defaultLocale = (DeviceLocale ?? string.Empty).ToLower();

        bool found = false;
        // The first matching prefix in dictionary enumeration order wins.
        foreach (var keyValuePair in _languageToLocale)
        {
          if (_defaultLocale.StartsWith(keyValuePair.Key))
          {
            found = true;
            _defaultLocale = keyValuePair.Value;
            break;
          }
        }

        if (!found)
        {
          _defaultLocale = kDefaultLanguageLocale;
        }
      }

      return _defaultLocale;
    }
  }

  static string _deviceLocale = null;

  public static string DeviceLocale
  {
    get
    {
      if (_deviceLocale == null)
      {
        RefreshDeviceLocale();
      }

      return _deviceLocale;
    }
  }

  public string Language
  {
    get
    {
      string language = null;
     
      string locale = Locale;
      if (!string.IsNullOrEmpty(locale))
      {
        // For "en_US" this gives "en".
        language = locale.Substring(0, 2); // first two characters of locale are the language (ie. "en" for "en_US")
      }
     
      return language;
    }
  }

  static string _deviceLanguage = null;

  public static string DeviceLanguage
  {
    get
    {
      if (_deviceLanguage == null)
      {
        RefreshDeviceLocale();
      }
      
      return _deviceLanguage;
    }
  }

  static string _deviceCountryCode = null;
  
  public static string DeviceCountryCode
  {
    get
    {
      if (_deviceCountryCode == null)
      {
        RefreshDeviceLocale();
      }
      
      return _deviceCountryCode;
    }
  }
  
  static void RefreshDeviceLocale()
  {
    // On a null or empty result the language and country stay null, so their getters query the
    // plugin again on every read.
    _deviceLocale = SVPlugin.GetDefaultLocale(); // will give ICU value for OS device country-language
    if (!string.IsNullOrEmpty(_deviceLocale))
    {
      _deviceLocale = _deviceLocale.Replace('-', '_'); // for consistency; ICU uses dashes
      GetLocaleFields(_deviceLocale, out _deviceLanguage, out _deviceCountryCode);
    }
  }
  
  public static void GetLocaleFields(string locale, out string language, out string countryCode)
  {
    language = string.Empty;
    countryCode = string.Empty;
    
    if (!string.IsNullOrEmpty(locale))
    {
      // Splitting at the last underscore keeps script subtags with the language: "zh_Hans_CN"
      // gives "zh_Hans" and "CN", and "fr" gives "fr" and an empty country; null or empty input
      // yields two empty strings.
      int index = locale.LastIndexOf('_'); // where dashes have been converted to underscores
      if (index == -1)
      {
        language = locale; // just a language
      }
      else
      {
        language = locale.Substring(0, index);
        countryCode = locale.Substring(index + 1);
      }
    }
  }

  public static SystemLanguage PreferredLanguage
  {
    get
    {
      // If the system also reports Unknown, the cache never fills and every read queries it again.
      if (_preferredLanguage == SystemLanguage.Unknown)
      {
        _preferredLanguage = Application.systemLanguage;
      }

      return _preferredLanguage;
    }
  }
  
  void OnDestroy()
  {
    ZLocManager.Instance = null; 
  }
  
  // Use this for initialization
  void Start()
  {
    // Assigning through the property loads the localization data and raises LocaleChanged.
    Locale = DefaultLocale;
  }
  
  List<ProtoLanguage> GetTopLevelMultiscopeEntries(string id)
  {
    List<ProtoLanguage> ret = new List<ProtoLanguage>(0);

    // Override localized asset bundles should live locally in the Documents folder
    if (SVAssetManager.DownloadedLocalePaths.Count > 0)
    {
      // Matching is by substring on the path; if any downloaded file matches, the bundled base and
      // event assets are not loaded at all.
      foreach (string path in SVAssetManager.DownloadedLocalePaths)
      {
        if (path.Contains(id))
        {
          LoadBytes(ret, path, File.ReadAllBytes(path));
        }
      }
      if (ret.Count > 0)
      {
        return ret;
      }
    }

    LoadAsset(ret, "Localization/" + id);

    // Probes event folders 1 to 998, for example "Localization/Event001/en_US@Event001", and stops
    // at the first missing number, so events must be numbered without gaps.
    for (int eventId = 1; eventId < 999; eventId++)
    {
      if (!LoadAsset(ret, string.Format("Localization/Event{0:D3}/" + id + "@Event{0:D3}", eventId)))
        break;
    }

    return ret;
  }

  bool LoadAsset(List<ProtoLanguage> ret, string assetName)
  {
    TextAsset scopedLocalizationAsset = SVAssetManager.Load<TextAsset>(assetName);
    if (scopedLocalizationAsset == null)
    {
      return false;
    }

    LoadBytes(ret, assetName, scopedLocalizationAsset.bytes);
    return true;
  }
    
  void LoadBytes(List<ProtoLanguage> ret, string filename, byte[] fileBytes)
  {
    ProtoLanguage language = new ProtoLanguage();
    language.id = filename;
    language.data = fileBytes;

    ret.Add(language);
  }

  void LoadConfigureLocalizer()
  {
    // The locale code itself is the asset id, so each locale needs its own data.
    List<ProtoLanguage> scopedLanguages = GetTopLevelMultiscopeEntries(_locale);
    if (scopedLanguages.Count > 0)
    {
      StringPackage stringPackage = CombineAll(scopedLanguages);

      ConfigureLocalization command = new ConfigureLocalization();
      command.Execute(_locale, stringPackage, null);
      RaiseLocaleChanged();
    }
    else
    {
      // As a fallback, a plain text asset named by the locale is passed as text instead of as a
      // merged package.
      TextAsset englishAsset = SVAssetManager.Load<TextAsset>(_locale);

      if ( null != englishAsset ) 
      {
        ConfigureLocalization command = new ConfigureLocalization();
        command.Execute(_locale, englishAsset.text, null);
        RaiseLocaleChanged();
      }
      else
      {
        // Retries with en_US through the setter; if the current locale already is en_US the setter
        // does nothing, so a missing default does not recurse. The outer call then continues
        // below.
        Locale = kDefaultLanguageLocale;
      }
    }
    
    // Removing before adding keeps exactly one subscription even though this runs on every reload,
    // including the nested fallback call.
    ZLoc.GetCustomKey -= GetCustomKeyCallback;
    ZLoc.GetCustomKey += GetCustomKeyCallback;
  }

  StringPackage CombineAll(List<ProtoLanguage> scopedLanguages)
  {
    StringPackage baseLanguage = null;

    foreach (ProtoLanguage scoped in scopedLanguages)
    {
      // Each entry is zlib-decompressed and decoded as UTF-8 before deserialization; entries that
      // deserialize to null are skipped, and null is returned if none succeed.
      byte[] data = Ionic.Zlib.ZlibStream.UncompressBuffer(scoped.data);
      var locdata = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);

      IStringPackageSerializer deserializer = SerializerFactory.NewSerializer(null);
      StringPackage sp = deserializer.Deserialize(locdata);

      if (sp != null)
      {
        // Merging in list order lets later entries, such as higher-numbered events, overwrite
        // earlier strings.
        baseLanguage = MergeStringPackages(baseLanguage, sp);;
      }
    }

    return baseLanguage;
  }
  
  /// <summary>
  /// Merges rhs into lhs in place and returns lhs; if either side is null, the other is returned.
  /// </summary>
  StringPackage MergeStringPackages(StringPackage lhs, StringPackage rhs)
  {
    if (lhs == null)
    {
      return rhs;
    } 

    if (rhs == null)
    {
      return lhs;
    }

    foreach (KeyValuePair<string, StringBundle> rhsPair in rhs.bundles)
    {
      string rhsKey = rhsPair.Key;
      StringBundle rhsBundle = rhsPair.Value;

      // A bundle named "Item@Event002" is folded into the "Item" bundle, so event files extend the
      // base bundles.
      int keyStart = rhsKey.IndexOf("@");
      if (keyStart != -1)
      {
        rhsKey = rhsKey.Substring(0, keyStart);
      }
      
      StringBundle lhsBundle;
      bool foundBundle = lhs.bundles.TryGetValue(rhsKey, out lhsBundle);

      if (!foundBundle)
      {
        // A bundle that lhs lacks is added whole.
        lhs.bundles[rhsKey] = rhsBundle;
        continue;
      }

      // For overlapping keys, the rhs value wins in each of the four maps.
      foreach (KeyValuePair<string, string> pair in rhsBundle.strings)
      {
        lhsBundle.strings[pair.Key] = pair.Value;
      }

      foreach (KeyValuePair<string, object> pair in rhsBundle.variations)
      {
        lhsBundle.variations[pair.Key] = pair.Value;
      }

      foreach (KeyValuePair<string, object> pair in rhsBundle.defaultAttributes)
      {
        lhsBundle.defaultAttributes[pair.Key] = pair.Value;
      }

      foreach (KeyValuePair<string, object> pair in rhsBundle.cases)
      {
        lhsBundle.cases[pair.Key] = pair.Value;
      }
    }

    return lhs;
  }

  string GetCustomKeyCallback(string pkg, string key)
  {
    // Keys that already exist are returned unchanged, as are keys outside the Item package.
    if (ZLoc.instance.Exists(pkg, key))
    {
      return key;
    }

    if (pkg == "Item")
    {
      if (key.EndsWith("_name") || key.EndsWith("_description"))
      {
        // Example: in "sword_05_name" the last underscore sits before "name", so index points at
        // '5', index-1 at '0' and index-2 at '_', and the key becomes "sword_01_name". A level
        // that is already 01, or that is not two digits, is left as it is.
        int index = key.LastIndexOf('_') - 1;

        if (index >= 2 && Char.IsDigit(key[index]) && !(key[index] == '1' && key[index - 1] == '0') && Char.IsDigit(key[index - 1]) && key[index - 2] == '_')
        {
          // Replace the level of the item with a 1.
          var charArray = key.ToCharArray();
          charArray[index - 1] = '0';
          charArray[index] = '1';

          return new string(charArray);
        }
      }
    }

    return key;
  }
  
  // Sometimes handlers will be added to systems (MainHUDController) tied to the life of an Instance scene (MainHUD).
  // These might be added from Awake() calls before LoadConfigureLocalizer() above, so the systems should be
  // localized immediately to ensure proper loading state.
  //
  // This seemed like the most elegant way to deal with this; alternatively they could localize themselves in Awake()
  // and then again in OnEnable() or Start() calls, which would have all constant updates handled by the zLocManager
  // regardless of load/init order.
  
  // NOTE: in the rare cases where you don't want to add a handler, go straight to zLoc.LocaleChanged handler instead
  public LocaleChangedHandler AddLocalizeHandler(LocaleChangedHandler handler, bool localizeNow = true)
  {
    // The handler runs at once only when ZLoc already has an instance, then joins the static
    // event, which outlives this component; the return value lets the caller unsubscribe it later.
    if (localizeNow && ZLoc.instance != null)
    {
      handler();
    }
    
    LocaleChanged += handler;
    
    return handler;
  }
  
  public bool SwitchLocale(string newLocale)
  {
    // Only codes registered in the static constructor are accepted; empty, unchanged or unknown
    // codes return false without a reload.
    if (!string.IsNullOrEmpty(newLocale) && Locale != newLocale && _languageLocaleTranslation != null && _languageLocaleTranslation.ContainsKey(newLocale))
    {
      Locale = newLocale;

      return true;
    }

    return false;
  }
}
