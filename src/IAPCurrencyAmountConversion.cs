/*
 * Scales the soft-currency amount granted by each in-app purchase according to player level. After
 * startup, Initialize records each purchase's unscaled soft-currency amount in _baseCoinAmounts,
 * then waits for a non-zero level and rewrites every purchase's currencyAmounts array from those
 * base values. The same conversion runs on each level-up and whenever an experiment override
 * changes a purchase's soft-currency entry. Each conversion starts from the stored base, so
 * repeated conversions do not compound. CoinGrantMultiplierFunction holds the formula and is also
 * exposed to proto expressions through applyCoinGrantMultiplier.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class IAPCurrencyAmountConversion : MonoBehaviour
{
  public const string CURRENCY_AMOUNTS_FIELD_NAME = "currencyAmounts";
  public const char CURRENCY_AMOUNTS_FIELDS_SEPARATOR = '.';
  public const string CURRENCY_AMOUNTS_FIELDS_KEY = "key";
  public const string CURRENCY_AMOUNTS_FIELDS_VALUE = "value";

  // Stores the id and base (unconverted) coin currency amount for each ProtoInAppPurchase
  Dictionary<ProtoInAppPurchase, int> _baseCoinAmounts = new Dictionary<ProtoInAppPurchase, int>();

  void Awake()
  {
    SVStartupManager.AddInitializer(Initialize, new Type[] {typeof(ExperimentManager)});
    // The override subscription happens in Awake, before Initialize fills _baseCoinAmounts, so
    // overrides arriving earlier find no entry and are ignored.
    GameExperimentOverrideManager.OnOverrodeValue += OnOverrodeValue;
  }

  /// <summary>
  /// Acts only on purchases already in _baseCoinAmounts and on field names shaped like
  /// currencyAmounts.index.field. For example, "currencyAmounts.0.value" becomes "0.value" after
  /// the prefix and the separator are cut, and splitting that gives index "0" and field "value".
  /// </summary>
  public void OnOverrodeValue(string id, string path, string overrideValue, string fieldName)
  {
    bool overrodeBaseCoinAmount = false;
    ProtoInAppPurchase protoPurchase = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(id);
    if ((protoPurchase != null) && (_baseCoinAmounts != null) && (_baseCoinAmounts.ContainsKey(protoPurchase)))
    {
      // The fieldName/path should be currencyAmounts.index.field, like currencyAmounts.0.value
      if (fieldName.StartsWith(CURRENCY_AMOUNTS_FIELD_NAME))
      {
        string partsOfField = fieldName.Substring(CURRENCY_AMOUNTS_FIELD_NAME.Length + 1);
        string[] currencyAmountsFields = partsOfField.Split(CURRENCY_AMOUNTS_FIELDS_SEPARATOR);

        if (currencyAmountsFields.Length != 2)
        {
          SVDebugLog.SplunkLog("IAPCurrencyAmountConversion.OnOverrodevalue currencyAmountsFields.Length="
                               + currencyAmountsFields.Length + "!=2 id=" + id + " path=" + path + " overrideValue="
                               + overrideValue + " fieldName=" + fieldName);
        }
        else
        {
          int index = 0;
          if (!int.TryParse(currencyAmountsFields[0], out index))
          {
            SVDebugLog.SplunkLog("IAPCurrencyAmountConversion.OnOverrodevalue currencyAmountsFields[0]="
                                 + currencyAmountsFields[0] + " not int id=" + id + " path=" + path + " overrideValue="
                                 + overrideValue + " fieldName=" + fieldName);
          }

          // If this is the base coin value, store it
          if (currencyAmountsFields[1] == CURRENCY_AMOUNTS_FIELDS_KEY)
          {
            // A key override counts only when the new key is the soft currency; the base then
            // becomes that entry's current value.
            if (overrideValue == (string) PelneVexDatabase.GetSetting("SoftCostCurrency"))
            {
              _baseCoinAmounts[protoPurchase] = protoPurchase.currencyAmounts[index].Value;
              overrodeBaseCoinAmount = true;
            }
          }
          else if (currencyAmountsFields[1] == CURRENCY_AMOUNTS_FIELDS_VALUE)
          {
            // A value override counts only when the entry at that index is the soft-currency
            // entry.
            if (protoPurchase.currencyAmounts[index].Key == (string) PelneVexDatabase.GetSetting("SoftCostCurrency"))
            {
              _baseCoinAmounts[protoPurchase] = protoPurchase.currencyAmounts[index].Value;
              overrodeBaseCoinAmount = true;
            }
          }
        }
      }
    }

    // A changed base triggers a full reconversion of every purchase, not just the overridden one.
    if (overrodeBaseCoinAmount)
    {
      ConvertCurrencyAmounts();
    }
  }

  IEnumerator Initialize()
  {
    // Not in Visit Mode
    if (!SVGameManager.VisitMode)
    {
      // Save off base currency values so when we go one level to the next, we don't have to square our above
      //   conversion. We want to multiply the base value by a factor.
      foreach (KeyValuePair<string, ProtoInAppPurchase> databaseEntry in (PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true)))
      {
        for (int i = 0; i < databaseEntry.Value.currencyAmounts.Length; ++i)
        {
          KeyValuePair<string, int> currencyEntry = databaseEntry.Value.currencyAmounts[i];
          // Only the first soft-currency entry of each purchase is recorded. Purchases without one
          // get no base and are skipped by the conversion.
          if (currencyEntry.Key == (string) PelneVexDatabase.GetSetting("SoftCostCurrency"))
          {
            _baseCoinAmounts.Add(databaseEntry.Value, currencyEntry.Value);
            break;
          }
        }
      }

      // Level-up conversions are wired only outside visit mode, together with the stored bases.
      SVLevelManager.LevelUp += new LevelUpHandler(OnLevelUp);

      // This will wait until Startup is complete to do the initial level-based conversion
      StartCoroutine(WaitToDoInitialConversion());
    }

    yield break;
  }

  IEnumerator WaitToDoInitialConversion()
  {
    // A level of 0 is treated as not yet loaded, so this polls once per frame until a real level
    // appears.
    while (SVLevelManager.Instance.Level == 0)
    {
      yield return null;
    }

    ConvertCurrencyAmounts();
  }

	void OnDestroy()
	{
    // A new delegate with the same target and method compares equal to the subscribed one, so this
    // removes the earlier subscription.
    SVLevelManager.LevelUp -= new LevelUpHandler(OnLevelUp);
    GameExperimentOverrideManager.OnOverrodeValue -= OnOverrodeValue;
  }

  void OnLevelUp(SVLevelManager m, ProtoLevel l)
  {
    ConvertCurrencyAmounts();
  }

  void ConvertCurrencyAmounts()
  {
    int level = SVLevelManager.Instance.Level;

    // Iterate through all the ProtoInAppPurchases creating a new array and replacing it
    foreach (ProtoInAppPurchase p in PelneVexDatabase.GetDataByType<ProtoInAppPurchase>(true).Values)
    {
      // Each purchase gets a fresh array that replaces the old one whole, rather than being edited
      // in place.
      KeyValuePair<string, int>[] newCurrencyAmounts = new KeyValuePair<string, int>[p.currencyAmounts.Length];
      
      for (int i = 0; i < p.currencyAmounts.Length; ++i)
      {
        KeyValuePair<string, int> kvp = p.currencyAmounts[i];

        if (kvp.Key == (string) PelneVexDatabase.GetSetting("SoftCostCurrency"))
        {
          if (!_baseCoinAmounts.ContainsKey(p))
          {
            continue;
          }

          int baseCoinAmount = _baseCoinAmounts[p];
          int newCoinAmount = CoinGrantMultiplierFunction(level, baseCoinAmount);
          newCurrencyAmounts[i] = new KeyValuePair<string, int>(kvp.Key, newCoinAmount);
        }
        else
        {
          newCurrencyAmounts[i] = kvp;
        }
      }

      p.currencyAmounts = newCurrencyAmounts;
    }
  }

  public static int CoinGrantMultiplierFunction(int level, int baseAmount)
  {
    int coinExpLevelMax = (int) PelneVexDatabase.GetSetting("CoinExpLevelMax");
    double coinExpMultiplier = double.Parse((string) PelneVexDatabase.GetSetting("CoinExpMultiplier"), CultureInfo.InvariantCulture);

    // Levels above CoinExpLevelMax scale as if at that maximum.
    if (level > coinExpLevelMax)
    {
      level = coinExpLevelMax;
    }

    double multiplier = 1.0;
    int log = 1;
    // Variants 0 and 1 keep multiplier 1, while 2, 3 and 4 use 0.7, 1.5 and 2.0. Any other variant
    // leaves multiplier 1 and log 1, so the amount scales as at level 1 whatever the real level.
    switch (EosManager.Instance.GetExperimentVariantAsInt("tt_iap_coinmultipliers"))
    {
      case 0:
      case 1:
        multiplier = 1.0;
        log = level;
        break;
      case 2:
        multiplier = .7;
        log = level;
        break;
      case 3:
        multiplier = 1.5;
        log = level;
        break;
      case 4:
        multiplier = 2.0;
        log = level;
        break;
    }

    // Example: with CoinExpMultiplier 0.1, level 10, multiplier 1 and base 1000, exp(1) is about
    // 2.718, and the int cast truncates the result to 2718. Rounding then gives 2718 / 50 = 54.36,
    // which rounds to 54, so the result is 2700.
    int newAmount = (int) (Math.Exp(coinExpMultiplier * log) * multiplier * baseAmount);

    // Round to nearest 50
    double roundBy = newAmount / 50.0;
    // Math.Round with one argument rounds halves to even, so 2725 (54.5) becomes 2700 while 2775
    // (55.5) becomes 2800.
    double amountToAdd = Math.Round(roundBy);
    newAmount = (int) (amountToAdd * 50.0);

    return newAmount;
  }

  public static object applyCoinGrantMultiplier(ProtoExpressionEvalContext evalContext, object[] args)
  {
    ProtoExpression.CheckArgCount("applyCoinGrantMultiplier", args, new String[] { "level", "baseAmount" });

    int level = Convert.ToInt32(args[0]);
    int baseAmount = Convert.ToInt32(args[1]);

    // In the editor the base amount is returned unscaled.
    if (evalContext.IsEditor)
    {
      return baseAmount;
    }

    return CoinGrantMultiplierFunction(level, baseAmount);
  }
}
