/*
 * Holds one forager hire option (duration in seconds, cost, old cost, discount and state) and
 * builds arrays of them from text. ParseMultiple passes the text to ObjectValueParser with the ";"
 * and "," separators and casts each returned object back to this type. Parse fills only
 * DurationSeconds and Cost, so OldCost, Discount and State keep their defaults for parsed options.
 */
using System;

public class HirableForagerHireOption : IValueParser
{
  public int DurationSeconds;
  public int Cost;
  public int OldCost;
  public int Discount;

  public HirableForagerHireOptionState State = HirableForagerHireOptionState.RegularHire;

  public HirableForagerHireOption() {
  }

  public HirableForagerHireOption(int inDuration, int inCost, int inOldCost, int inDiscount, HirableForagerHireOptionState inState) {
    DurationSeconds = inDuration;
    Cost = inCost;
    OldCost = inOldCost;
    Discount = inDiscount;

    State = inState;
  }

  public static HirableForagerHireOption[] ParseMultiple(string unparsedHireOptions) {
    object[] parsedValues = ObjectValueParser.Parse(typeof(HirableForagerHireOption), unparsedHireOptions, ";", ",");

    return Array.ConvertAll(parsedValues, item => (HirableForagerHireOption) item);
  }

  /// <summary>
  /// Returns false for any count other than two or for a non-integer value. A failed TryParse still
  /// writes zero to its field, so DurationSeconds can already be set when Cost then fails.
  /// </summary>
  public bool Parse(string[] unparsedValues)
  {
    // Must have 2 values - DurationSeconds and Cost
    if (unparsedValues.Length != 2)
    {
      return false;
    }

    if (!Int32.TryParse(unparsedValues[0], out DurationSeconds))
    {
      return false;
    }

    if (!Int32.TryParse(unparsedValues[1], out Cost))
    {
      return false;
    }

    return true;
  }
}
