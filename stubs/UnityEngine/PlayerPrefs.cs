// Stands in for the Unity engine: small saved settings. They live in the file "PlayerPrefs.txt" under
// Application.persistentDataPath, one "type<TAB>key<TAB>value" line each (key and value escaped);
// Save writes the file, and they are read from it when first asked for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_loadedFrom;

		static PlayerPrefs()
		{
			EngineLoop.OnReset(() =>
			{
				// Values set since the last Save are dropped here, while Unity also writes pending
				// preferences to disk when the application quits.
				s_values = null;
				s_loadedFrom = null;
			});
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (s_values == null || s_loadedFrom != file)
				{
					s_values = Read(file);
					s_loadedFrom = file;
				}
				return s_values;
			}
		}

		static Dictionary<string, object> Read(string file)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(file))
			{
				return values;
			}
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]);
				string raw = Unescape(parts[2]);
				switch (parts[0])
				{
					case "int":
						values[key] = int.Parse(raw, CultureInfo.InvariantCulture);
						break;
					case "float":
						values[key] = float.Parse(raw, CultureInfo.InvariantCulture);
						break;
					default:
						values[key] = raw;
						break;
				}
			}
			return values;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					b.Append(c);
				}
			}
			return b.ToString();
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString(), Encoding.UTF8);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}
	}
}
