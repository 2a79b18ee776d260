using System;
using System.Collections.Generic;

/// <summary>
/// Builds objects from text: the text is split into entries, each entry into fields, and each
/// entry is parsed by a new object of the given type (an <see cref="IValueParser"/> with a
/// parameterless constructor). Entries the object cannot parse are left out.
/// </summary>
public static class ObjectValueParser
{
	/// <summary>
	/// For example Parse(typeof(T), "3600,50;7200,90", ";", ",") gives two T objects, parsed from
	/// {"3600","50"} and {"7200","90"}. Null or empty text gives none.
	/// </summary>
	public static object[] Parse(Type type, string unparsed, string entrySeparator, string fieldSeparator)
	{
		var parsed = new List<object>();
		if (string.IsNullOrEmpty(unparsed))
		{
			return parsed.ToArray();
		}

		foreach (string entry in unparsed.Split(new[] { entrySeparator }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] fields = entry.Split(new[] { fieldSeparator }, StringSplitOptions.None);
			for (int i = 0; i < fields.Length; ++i)
			{
				fields[i] = fields[i].Trim();
			}

			var parser = (IValueParser)Activator.CreateInstance(type);
			if (parser.Parse(fields))
			{
				parsed.Add(parser);
			}
		}
		return parsed.ToArray();
	}
}
