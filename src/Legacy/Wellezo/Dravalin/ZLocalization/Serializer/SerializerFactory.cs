/*
 * Picks a string-package serializer from the extension of a URL or file name, where json is the
 * only entry. GetFormat supplies the lowercased extension that both HasSerializer and
 * NewSerializer look up.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Serializer
{
	public class SerializerFactory
	{
		private static Dictionary<string, Type> _serializers = new Dictionary<string, Type>()
		{
			{"json", typeof(StringJSONSerializer)},
		};
		
		public static bool HasSerializer(string url)
		{
			string format = GetFormat(url);
			return format != null && _serializers.ContainsKey(format);
		}
		
		public static IStringPackageSerializer NewSerializer(string url = null)
		{
			IStringPackageSerializer output = null;
			// So calling with no argument yields a JSON serializer; an unknown extension yields
			// null.
			if (string.IsNullOrEmpty(url)) url = ".json";	// default to JSON
			if (HasSerializer(url))
			{
				string format = GetFormat(url);

				Type serializerType;
				if (_serializers.TryGetValue(format, out serializerType))
				{
					output = (IStringPackageSerializer)Activator.CreateInstance(serializerType);
				}
			}
			return output;
		}
		
		public static string GetFormat(string url)
		{
			string format = null;
			if (!string.IsNullOrEmpty(url))
			{
				// Takes the text after the last dot: "strings.JSON" gives json, "a.json?v=2" gives
				// "json?v=2", and no dot gives null.
				int formatIndex = url.LastIndexOf(".");
				if (formatIndex >= 0)
				{
					format = url.Substring(formatIndex + 1);
					format = format.ToLower();	// make case insentive
				}
			}
			return format;
		}
	}
}
