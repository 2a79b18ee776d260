/*
 * Holds one placeholder's grammatical attributes (gender, article, count form, case) plus a
 * position index, and packs them into and out of a four-character code. Encode and Decode are
 * inverses: each character is a table index offset from '0', and gender and article share the
 * first character as high and low nibble. Before encoding, a set count is turned into a plural
 * form by the attached pluralizer, so pluralizer must be set whenever count is. SetProperty
 * assigns fields by name, Attributes renders the set ones as a comma list, and ToString yields the
 * value text.
 */
using Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer;
using System;
using System.Text;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	public class LocalizerToken : ILocalizerToken
	{
		public string key;
		public object val;
		public string context;
		public bool isName;
		public bool silent;
		public bool possessive;
		public IPluralizer pluralizer;

		/// <summary>
		/// Constants
		/// </summary>
		private const int NO_COUNT = int.MinValue;
		/// <summary>
		/// Low nibble of the first code character holds the article index, high nibble the gender
		/// index.
		/// </summary>
		private const uint ARTICLE_MASK = 0x0F;
		private const uint GENDER_MASK = 0xF0;
		/// <summary>
		/// Code characters are indexes offset from '0' (48), so index 0 encodes as '0' and index 1
		/// as '1'.
		/// </summary>
		private const int CHAR_OFFSET = 48;
		private const int MIN_ATTRIBUTES_LENGTH = 4;

		/// <summary>
		/// Position in each table is the encoded index, and index 0, the empty string, means unset,
		/// so reordering a table changes every stored code.
		/// </summary>
		private static string[] ARTICLES = new string[] {string.Empty, "definite", "indefinite", "construct"};
		private static string[] CASES = new string[] {string.Empty, "accusative", "nominative", "genitive",
			"dative", "instrumental", "vocative", "locative", "prepositional"};
		private static string[] COUNTS = new string[] {string.Empty, "singular", "two", "few", "plural"};

		private static string[] GENDERS = new string[] {string.Empty, "common", "fem", "masc", "neuter"};
		/// <summary>
		/// Shared by every instance and cleared at the start of each Attributes read.
		/// </summary>
		private static StringBuilder attributeString = new StringBuilder();

		/// <summary>
		/// Modifiable Properties
		/// </summary>
		public int index = -1;
		/// <summary>
		/// NO_COUNT means no count was given: Attributes then omits plural, and Encode keeps the
		/// current plural instead of asking the pluralizer.
		/// </summary>
		public int count = NO_COUNT;
		public string article = ARTICLES[0];
		public string cases = CASES[0];
		public string plural = COUNTS[0];
		public string gender = GENDERS[0];

		/// <summary>
		/// Constructors
		/// </summary>
		public LocalizerToken()
		{
		}

		/// <summary>
		/// Getters
		/// </summary>
		public string Attributes
		{
			get
			{
				// Order is fixed as gender, article, plural, case; e.g. fem, definite, a set count
				// with plural singular, and nominative give "fem,definite,singular,nominative".
				List<string> localAttributes = new List<string>(0);
				if(!string.IsNullOrEmpty(gender))
				{
					localAttributes.Add(gender);
				}
				if(!string.IsNullOrEmpty(article))
				{
					localAttributes.Add(article);
				}
				if(count != NO_COUNT)
				{
					localAttributes.Add(plural);
				}
				if(!string.IsNullOrEmpty(cases))
				{
					localAttributes.Add(cases);
				}

				bool bAddSeperator = false;
				attributeString.Length = 0;
				attributeString.Capacity = 0;

				foreach(string attribute in localAttributes)
				{
					if (bAddSeperator)
					{
						attributeString.Append(",");
					}
	                attributeString.Append(attribute);
	                bAddSeperator = true;					
				}

				return WellezoConvert.ToStringInvariant(attributeString);
			}
		}

		/// <summary>
		/// Decodes a string into this instance's attributes
		/// </summary>
		/// <param name="encodedAttributes">String containing encoded attributes</param>
		public void Decode(string encodedAttributes)
		{
			// Strings shorter than four characters leave every field unchanged.
			if (encodedAttributes.Length < MIN_ATTRIBUTES_LENGTH)
			{
				return;
			}

			// Character order is gender/article, case, token index, plural; each must give an
			// index inside its table or the lookups below throw.
			int attributeBytes = Convert.ToInt32(encodedAttributes[0]) - CHAR_OFFSET;
			int casesIndex = Convert.ToInt32(encodedAttributes[1]) - CHAR_OFFSET;
			int tokenIndex = Convert.ToInt32(encodedAttributes[2]) - CHAR_OFFSET;
			int pluralIndex = Convert.ToInt32(encodedAttributes[3]) - CHAR_OFFSET; 

			// Unpack gender/article	
			int articleUnpack = (int)(attributeBytes & ARTICLE_MASK);
			// Example: 'Q' is 81, minus 48 is 33; 33 & 0x0F = 1 gives definite, and 33 >> 4 = 2
			// gives fem.
			int genderUnpack = (int)((attributeBytes & GENDER_MASK) >> 4);

			// Set attributes
			this.cases     = CASES[casesIndex];
			this.plural    = COUNTS[pluralIndex];
			this.article   = ARTICLES[articleUnpack];
			this.gender    = GENDERS[genderUnpack];

			this.index     = tokenIndex;
		}
	
		/// <summary>
		/// Encodes the input and returns the output (well is a reflection of internal attributes)
		/// </summary>
		/// <returns>Encoded string</returns>
		public string Encode()
		{
			char[] attributes = null;

			if (count != NO_COUNT)
			{
				// Overwrites plural; a returned form missing from COUNTS, such as other, makes its
				// index -1 and the result empty.
				plural = pluralizer.DeterminePluralType(count);
			}


			// A null gender or article encodes as index 0, the same as unset.
			int genderIndex = gender != null ? Array.IndexOf(GENDERS, gender) : 0;
			int articleIndex = article != null ? Array.IndexOf(ARTICLES, article) : 0;
			int counIndex = Array.IndexOf(COUNTS, plural);
			int caseIndex = Array.IndexOf(CASES, cases);

			if(genderIndex >= 0 && articleIndex >= 0 && counIndex >= 0 && caseIndex >= 0)
			{
				// Example: fem (2), definite (1), nominative (2), index 0 and singular (1) give
				// 81, 50, 48, 49, i.e. "Q201", which Decode reverses.
				int gender_article_byte = ((genderIndex) << 4) + (articleIndex) + CHAR_OFFSET;
				int case_byte = (caseIndex) + CHAR_OFFSET;
				int pluralType_byte = (counIndex) + CHAR_OFFSET;
				// The default index of -1 encodes as '/' (47) and decodes back to -1.
				int token_index = (index) + CHAR_OFFSET;				
				attributes = new char[] {Convert.ToChar(gender_article_byte), Convert.ToChar(case_byte), Convert.ToChar(token_index), Convert.ToChar(pluralType_byte)};
			}

			// Empty string when any attribute is not found in its table.
			return attributes != null ? new string(attributes) : string.Empty;
		}
		
		/// <summary>
		/// Accepts seven property names, each only with its matching runtime type; any other name
		/// or type, for example count given as a long, throws.
		/// </summary>
		public void SetProperty(string property, object obj)
		{
			if (property == "isName" && obj is bool)
			{
				isName = (bool)obj;
			}
			else if (property == "silent" && obj is bool)
			{
				silent = (bool)obj;
			}
			else if (property == "possessive" && obj is bool)
			{
				possessive = (bool)obj;
			}
			else if (property == "count" && obj is int)
			{
				count = (int)obj;
			}
			else if (property == "article" && obj is string)
			{
				article = (string)obj;
			}
			else if (property == "plural" && obj is string)
			{
				plural = (string)obj;
			}
			else if (property == "gender" && obj is string)
			{
				gender = (string)obj;
			}
			else
			{
				throw new Exception("Missing field assignment in SetProperty: " + property);
			}
		}

		/// <summary>
		/// ToString as object
		/// </summary>
		public override string ToString()
		{
			// Silent tokens print empty; otherwise a null val gives null, not an empty string.
			string output = null;

			if (silent)
			{
				output = string.Empty;
			}
			else if (val != null)
			{
				output = WellezoConvert.ToStringInvariant(val);
			}

			return output;
		}
	}
}
