using System;
using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3


[ProtoContract]
[ProtoSettingValidator]
public class ProtoSetting : ProtoData
{ //ASSETS:: any references to assets need an  // [ReferenceValidator(typeof(AssetRegistry)] 

    //The value of the setting 
    [ProtoMember(2, IsRequired = false)]
	public string stringValue { get; set; }
    /// <summary>
    /// Runtime-only and not serialized. It holds the value from before an override so that it can
    /// be used when the override fails to parse.
    /// </summary>
    public string originalStringValue { get; set; }
    /// <summary>
    /// Runtime-only. It must be set whenever stringValue has been replaced, otherwise the
    /// conversions below never fall back to originalStringValue.
    /// </summary>
    public bool isOverridden { get; set; }
	
	//The value of the setting assuming it's a Expression : will be prioritized over string value
	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression expressionValue { get; set; }

    /// <summary>
    /// A null setting, or a value that cannot be parsed, gives 0. For example, an override of "abc"
    /// over an original of "5" gives 5, with a failure logged. If both fail to parse, the result is
    /// 0.
    /// </summary>
    public static implicit operator int(ProtoSetting d)
    {
      if (d != null)
      {
        int value = 0;
        // TryParse leaves value at 0 on failure, which is the result when no fallback succeeds.
        if (!int.TryParse(d.stringValue, out value))
        {
          if (d.isOverridden)
          {
                SVDebugLog.SplunkLogSampled("ProtoSetting: override int parse failure! Attempting to use original value.", "ParseFailure", string.Format("{0}: override - {1}", d.id, d.stringValue));
                if (!int.TryParse(d.originalStringValue, out value))
            {
              SVDebugLog.SplunkLogSampled("ProtoSetting: int parse failure! ProtoDB has an invalid setting and override.", "ParseFailure", string.Format("{0}: override - {1}, original - {2}", d.id, d.stringValue, d.originalStringValue));
            }
          }
          else
          {
              SVDebugLog.SplunkLogSampled("ProtoSetting: int parse failure! ProtoDB has an invalid setting.", "ParseFailure", string.Format("{0}: {1}", d.id, d.stringValue));
          }
        }
        return value;
      }
      return 0;
    }

    /// <summary>
    /// Follows the same fallback order as the int conversion. float.TryParse uses the current
    /// culture, so a decimal separator can parse differently depending on the device locale.
    /// </summary>
    public static implicit operator float(ProtoSetting d)
    {
      if (d != null)
      {
        float value = 0;
        if (!float.TryParse(d.stringValue, out value))
        {
          if (d.isOverridden)
          {
                SVDebugLog.SplunkLogSampled("ProtoSetting: override float parse failure! Attempting to use original value.", "ParseFailure", string.Format("{0}: override - {1}", d.id, d.stringValue));
                if (!float.TryParse(d.originalStringValue, out value))
            {
                    SVDebugLog.SplunkLogSampled("ProtoSetting: float parse failure! ProtoDB has an invalid setting and override.", "ParseFailure", string.Format("{0}: override - {1}, original - {2}", d.id, d.stringValue, d.originalStringValue));
            }
          }
          else
          {
              SVDebugLog.SplunkLogSampled("ProtoSetting: float parse failure! ProtoDB has an invalid setting.", "ParseFailure", string.Format("{0}: {1}", d.id, d.stringValue));
          }
        }
        return value;
      }
      return 0f;
    }

    /// <summary>
    /// Returns the raw string. It ignores expressionValue and does not fall back to
    /// originalStringValue.
    /// </summary>
    public static implicit operator string(ProtoSetting d)
    {
        return d == null ? null : d.stringValue;
    }

    public static implicit operator ProtoExpression(ProtoSetting d)
    {
        return d == null ? null : d.expressionValue;
    }

	/// <summary>
	/// Splits on commas without trimming, so "a, b" yields "a" and " b". A null value yields an
	/// empty array, while an empty string yields one empty entry.
	/// </summary>
	public string[] GetValueArray()
	{
		if(stringValue != null){
			return stringValue.Split(',');
		}
		return new string[]{};
	}
}
