/*
 * Wraps a tuning value as text plus an expression, with implicit conversions to int, float, string
 * and ProtoExpression; a null tuning converts to 0, 0f, an empty string or null, but a null
 * stringValue still converts to a null string.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(227, typeof(ProtoData))]
public class ProtoTuning : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string stringValue { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression expressionValue { get; set; }

	/// <summary>
	/// int.Parse uses the current culture while the float conversion uses the invariant one; text
	/// that is not an integer, such as "1.5", throws FormatException here.
	/// </summary>
	public static implicit operator int(ProtoTuning d)
	{
		if(d == null || string.IsNullOrEmpty(d.stringValue))
			return 0;
		return int.Parse(d.stringValue);
	}

	public static implicit operator float(ProtoTuning d)
	{
		if(d == null || string.IsNullOrEmpty(d.stringValue))
			return 0f;
		return float.Parse(d.stringValue, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static implicit operator string(ProtoTuning d)
	{
		if(d == null)
			return string.Empty;
		return d.stringValue;
	}

	public static implicit operator ProtoExpression(ProtoTuning d)
	{
		if (d == null)
			return null;
		return d.expressionValue;
	}
}
