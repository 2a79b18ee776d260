using System;
using System.Globalization;

public static partial class PelneVexSerializer2Overrides
{
	/// <summary>
	/// Takes the leading number off a field path such as "103.1.0": returns 103 and puts "1.0" in
	/// subfield. A path without a dot gives an empty subfield; a leading part that is not a number
	/// gives -1, which no field has.
	/// </summary>
	public static int SplitField(this string field, out string subfield)
	{
		if (field == null)
		{
			subfield = string.Empty;
			return -1;
		}
		int dot = field.IndexOf('.');
		string head = dot < 0 ? field : field.Substring(0, dot);
		subfield = dot < 0 ? string.Empty : field.Substring(dot + 1);
		int number;
		if (!int.TryParse(head, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			return -1;
		}
		return number;
	}

	/// <summary>
	/// Field 1 is the token stream: "1" replaces it whole (val a string array, or one string of
	/// comma-separated tokens), "1.i" replaces token i. Returns the name of the field changed, or
	/// null when the path names no field.
	/// </summary>
	public static string OverrideValue(this ProtoExpression pd, string field, object val)
	{
		string ret = null;
		string fieldIn;
		switch (SplitField(field, out fieldIn))
		{
			case 1:
				if (string.IsNullOrEmpty(fieldIn))
				{
					string[] tokens = val as string[];
					pd.rpnStream = tokens != null ? tokens : Convert.ToString(val, CultureInfo.InvariantCulture).Split(',');
					ret = "rpnStream";
				}
				else
				{
					int index = SplitField(fieldIn, out fieldIn);
					pd.rpnStream[index] = Convert.ToString(val, CultureInfo.InvariantCulture);
					ret = "rpnStream." + index;
				}
				break;
		}
		return ret;
	}
}
