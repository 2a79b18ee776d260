using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer;
using Legacy.Wellezo.Dravalin.ZLocalization.Substituter;
using Legacy.Wellezo.Dravalin.ZLocalization.Conjugator;

namespace Legacy.Wellezo.Dravalin.ZLocalization {

	public class FastLocalizer: ILocalizer {

		#region CONSTANTS

		private const string kEmptyString = "";
		private const string kOpenBrace = "{";
		private const string kCloseBrace = "}";
		private const string kUnderscore = "_";

		private const string kNewlineKey         = "nl";
		private const string kSpaceKey           = "sp";
		private const string kNewLine            = "\n";
		private const string kZWSPKey            = "zwsp";
		private const string kZWSP               = "\u200b";
		private const string kNBSPKey            = "nbsp";
		private const string kNBSP               = "\u00A0";

		private const string kVariation = "_v#";
		private const string kSpace     = " ";
		private const string kObject    = "object";
		private const string kCount     = "count";
		private const string kNominative = "nominative";
		private static string[] kArticles = {"indefinite", "definite"};
		private static string[] kGenders  = {"masc", "fem", "common", "neuter"};
		private const string kSingular = "singular";
		private const string kPlural   = "plural";
		public  const int  kNoCount    = int.MinValue;
		private static Regex _whitespace = new Regex("^\\s+|\\s+$");

		// private setting for text wrap
		// this map assigns actual word-break-able characters
		// where Asian langs do not use whitespace to break words (BEN-559)
		private static Dictionary<string, string> _wordBreakCharMap = new Dictionary<string, string>() 
			{
				{ "th", "\u200b" },
				{ "zh", "\u200b" },
				{ "th_TH", "\u200b" },
				{ "zh_TW", "\u200b" },
				{ "zh_CN", "\u200b" },
		};
		// Some languages don't need to add a special breakable
		// character (ie. "\u200b" zero width space). These langs, are assigned special setting
		// (ie. python does't allow NON CJK langs to split a word)
		// Added an overriding useWhitespaceBreaking to check these cases
		private string[] _whitespaceTruncateLocales = new string[] { "th_TH", "th", "ar_EG", "ar" };

		private Conjugator.IConjugator  _conjugator;
		private Substituter.ISubstituter _substituter;
		private Pluralizer.IPluralizer  _pluralizer;
		private StringPackage _stringPackage;
		private Dictionary<string, List<string>> _replacementOrders;

		class StringPointer
		{
			public string value;
		}

		private StringPointer _pointer = new StringPointer();

		#endregion

		#region INITIALIZATION

		public FastLocalizer(StringPackage stringPackage)
		{
			_stringPackage = stringPackage;
			_replacementOrders = new Dictionary<string, List<string>>();
		}

		#endregion

		#region ILOCALIZER

		public StringPackage Strings                         { get { return _stringPackage; } }
		public ILocale       Locale                          { get { return _stringPackage.locale; } }
		public string        LocaleCode                      { get { return Locale.Code; } }
		public string        Language                        { get { return Locale.Language; } }
		public bool          LocaleIsRtl                     { get { return Locale.IsRtl; } }

		public Conjugator.IConjugator Conjugator
		{
			set { _conjugator  = value; }
			get { return _conjugator; }
		}

		public Substituter.ISubstituter Substituter
		{
			set { _substituter = value; }
			get { return _substituter; }
		}

		public Pluralizer.IPluralizer Pluralizer
		{
			set { _pluralizer = value; }
			get { return _pluralizer; }
		}

		public ILocalizerContext Context(string bundleName)
		{
			return new LocalizerContext(this, bundleName);
		}

		public ILocalizerToken CreateName(string name, string gender = "masc")
		{
			return Name(name, gender);			
		}

		public ILocalizerToken CreateSilent(string gender = "masc")
		{
			return Silent(gender);			
		}
		
		public ILocalizerToken CreateToken(string context, string key, string attributes = "", int count = kNoCount)
		{
			LocalizerToken returnToken = Token(context, key, count) as LocalizerToken;
			if (!string.IsNullOrEmpty(attributes))
			{
				string[] attribs = attributes.Split(',');
				foreach(string attrib in attribs)
				{
					// Attributes that are not recognised are ignored. singular and plural apply
					// only when no explicit count is given.
					if (Array.IndexOf(kArticles, attrib) >= 0) {
						returnToken.article = attrib;
					} else if (Array.IndexOf(kGenders, attrib) >= 0) {
						returnToken.gender = attrib;
					} else if (attrib == kSingular && count == kNoCount) {
						returnToken.plural = kSingular;
					} else if (attrib == kPlural && count == kNoCount) {
						returnToken.plural = kPlural;
					}
				}
			}
			return returnToken;
		}

		public bool Exists(string bundleName, string key)
		{
			StringBundle strings = _stringPackage.GetBundle (bundleName);
			return (strings != null && strings.strings.ContainsKey(key));
		}

		public ILocalizerToken Silent(string gender)
		{
			LocalizerToken thisToken = new LocalizerToken() {
				pluralizer = _pluralizer,
				val = string.Empty,
				gender = gender,
				isName = true
			};
			return thisToken;
		}

		public ILocalizerToken Name(object value, string gender)
		{
			LocalizerToken thisToken = null;
			// An existing token is reused and changed in place, not copied.
			if (value is LocalizerToken)
			{
				thisToken = value as LocalizerToken;
			} else {
				thisToken = new LocalizerToken();
				thisToken.val = value;
				(thisToken as LocalizerToken).pluralizer = _pluralizer;
			}
			thisToken.gender = gender;
			thisToken.isName = true;
			
			return thisToken;
		}

		public ILocalizerToken Token(string bundleName, string key, int count = kNoCount)
		{
			LocalizerToken workToken = new LocalizerToken();
			(workToken as LocalizerToken).pluralizer = _pluralizer;
			workToken.context = bundleName;
			workToken.key     = key;
			workToken.count   = count;
			
			StringBundle strBundle = _stringPackage.GetBundle(bundleName);
			object attributes = null;

			// The "object" attribute is skipped and never copied onto the token.
			if (strBundle.defaultAttributes.TryGetValue( workToken.key, out attributes ) && attributes is Dictionary<string, object>) {
				Dictionary<string, object> defaultAttributes = attributes as Dictionary<string, object>;
				foreach (string attKey in defaultAttributes.Keys) {
					if (attKey == kObject) {
						continue;
					}
					workToken.SetProperty (attKey, defaultAttributes[attKey]);
				}
			}

			return workToken;
		}

		public string GetString(LocalizerToken token, int tokenIndex, string messageKey, string replacementKey, string messageBundleName)
		{
			StringBundle messageBundle = _stringPackage.GetBundle (messageBundleName);
			
			// prepopulate the token with any information we can retrieve about the replacement key from
			// this message
			if (messageBundle.defaultAttributes.ContainsKey(messageKey)) {
				object tokenAttributes = messageBundle.defaultAttributes[messageKey];
				if (tokenAttributes is IDictionary && (tokenAttributes as IDictionary).Contains(replacementKey)) {
					Dictionary<string, object> keyAttributes = (messageBundle.defaultAttributes[messageKey] as Dictionary<string, object>)[replacementKey] as Dictionary<string, object>;
					foreach (string attribute in keyAttributes.Keys) {
						token.SetProperty(attribute, keyAttributes[attribute]);
					}
				}
			}

			// if this is a replacement key, we need create and
			// replace it with a real value
			string returnValue = null;
			if (token.val == null && token.context != null && token.key != null) {
				StringBundle keyBundle = _stringPackage.GetBundle (token.context);
				Dictionary<string, string> strings = keyBundle.strings;
				
				object keyAttributes;
				Dictionary<string, object> defaultAttributes = new Dictionary<string, object>();
				if (keyBundle.defaultAttributes.TryGetValue(token.key, out keyAttributes)) {
					defaultAttributes = keyAttributes as Dictionary<string, object>;
					foreach (string attKey in defaultAttributes.Keys) {
						if (attKey == kObject) {
							continue;
						}
						token.SetProperty(attKey, defaultAttributes[attKey]);
					}
				}

				// A token with no count, no count attribute and no plural setting defaults to
				// plural.
				if (token.count == kNoCount && !defaultAttributes.ContainsKey(kCount) && token.plural == string.Empty) {
					token.plural = kPlural;
				}

				if (messageBundle.cases.ContainsKey(messageKey) && (messageBundle.cases[messageKey] as IDictionary).Contains(replacementKey)) {
					// if there is a message that passes a case on to a translator
					// check it first because it takes precedence

					// set the correct index
					token.index = tokenIndex;
					
					// generate a hash code, 1st preference of article, then token properties
					string tokenHashCode1 = token.Encode ();
					
					string oldArticle = token.article;			
					token.article = string.Empty;
					string tokenHashCode2 = token.Encode ();
					
					string oldPlural = token.plural;
					token.plural = string.Empty;
					string tokenHashCode3 = token.Encode ();

					// restore values of token
					token.article = oldArticle;
					token.plural = oldPlural;

					Dictionary<string, object> caseList = (messageBundle.cases[messageKey] as Dictionary<string, object>) [replacementKey] as Dictionary<string, object>;
					object parsedCase = null;
					if (caseList.TryGetValue(tokenHashCode1, out parsedCase) || 
					    caseList.TryGetValue(tokenHashCode2, out parsedCase) || 
					    caseList.TryGetValue(tokenHashCode3, out parsedCase)) {
						token.cases = WellezoConvert.ToStringInvariant(parsedCase);
					}
				}

				Dictionary<string, object> stringVariationList = null;
				object variationAttributes;
				if (keyBundle.variations.TryGetValue(token.key, out variationAttributes) && variationAttributes is Dictionary<string, object>) {
					stringVariationList = variationAttributes as Dictionary<string, object>;
				}
				string variationHash = token.Encode();
				
				// check for exact matches
				if (stringVariationList != null && stringVariationList.ContainsKey(variationHash)) {
					token.val = stringVariationList[variationHash];
				} else {
					if (stringVariationList != null) {
						// try the other search algorithm
						// there are 2 processes controlled inside of this conditional. The first, 
						// the key hashing, is straight-forward: take the least-specific part of the 
						// hash (the gender or the pluralization or whatever), and take it out. Strip
						// out the least specific bit and try finding the key again.
						//
						// The second process, case mapping, is a littled bit more complicated, but 
						// shares the same concept of the first: pull out the most-specific part of the
						// key, keeping track of the array index if necessarily; try to find the value -
						// if it's not found, try to see if the variation exists in the cases Dictionary.
						// If it is, pull that out, and try it all again with the full mapping.
						// At the end, set the val member of the token and exit the conditional.

						int oldTokenIndex = token.index;
						string noIndexHash = null;
						if (oldTokenIndex >= 0) {
							token.index = -1;
							noIndexHash = token.Encode();
						}
						
						string oldGender = token.gender;
						string noGenderHash = null;
						if (oldGender != null && oldGender != string.Empty) {
							token.gender = string.Empty;
							noGenderHash = token.Encode();
						}

						string noGenderOrIndexHash = null;
						// This is checked only against null, unlike the empty check above. When
						// gender was empty, this hash equals the full hash.
						if (oldGender != null && oldTokenIndex >= 0) {
							token.index = oldTokenIndex;
							noGenderOrIndexHash = token.Encode();
						}
						token.gender = oldGender;
						
						string hashWithNullCase = null, partialHashNoIndexNullCase = null;
						string nominativeCase = token.cases;
						string workingArticle = token.article;
						if (string.IsNullOrEmpty(nominativeCase)) {
							// if there's not a nominative case specified, try a nominative case first
							token.article = string.Empty;
							string emptyArticleHash = token.Encode();
							// If the message defines no cases at all, the nominative case is
							// assumed.
							if (messageBundle.cases.ContainsKey(messageKey)) {
								Dictionary<string, object> caseMap = messageBundle.cases[messageKey] as Dictionary<string, object>;
								if (caseMap.ContainsKey(replacementKey)) {
									Dictionary<string, object> caseValues = caseMap[replacementKey] as Dictionary<string, object>;
									if (caseValues.ContainsKey (variationHash)) {
										token.cases = WellezoConvert.ToStringInvariant(caseValues[variationHash]);
									} else if (caseValues.ContainsKey (emptyArticleHash)) {
										token.cases = WellezoConvert.ToStringInvariant(caseValues[emptyArticleHash]);
									}
								}
							} else {
								token.cases = kNominative;
							}
							hashWithNullCase = token.Encode();
							
							token.index = -1;
							partialHashNoIndexNullCase = token.Encode();
							token.index = oldTokenIndex;
						}
						
						token.article = workingArticle;
						string partialHash4 = null, partialHashNoIndex4 = null;
						if (!string.IsNullOrEmpty(workingArticle)) {
							// no article
							token.article = string.Empty;
							partialHash4 = token.Encode();
							
							token.index = -1;
							partialHashNoIndex4 = token.Encode();
							token.index = oldTokenIndex;
							token.article = workingArticle;
						}

						nominativeCase = token.cases;
						string partialHash2 = null, partialHashNoIndex2 = null;
						if (!string.IsNullOrEmpty(nominativeCase)) {
							// no case
							token.cases = string.Empty;
							partialHash2 = token.Encode();
							
							token.index = -1;
							partialHashNoIndex2 = token.Encode();
							token.index = oldTokenIndex;
						}
						
						string oldPlural = token.plural;
						string pluralHash = null, pluralHashNoIndex = null;
						// A token that is neither explicitly singular nor plural is also tried as
						// plural with no count. token.count is left cleared afterwards.
						if (oldPlural != kSingular && oldPlural != kPlural) {
							// no plural or singular specification
							token.count = kNoCount;
							token.plural = kPlural;
							
							pluralHash = token.Encode(); 
							
							token.index = -1;
							pluralHashNoIndex = token.Encode();
							token.index = oldTokenIndex;
						}

						if (noIndexHash != null && stringVariationList.ContainsKey(noIndexHash)) {
							// no gender (these two are tried 2nd and 3rd because no
							// gender maybe used if the plural is already specified)
							returnValue = WellezoConvert.ToStringInvariant(stringVariationList[noIndexHash]);
						}
						
						if (returnValue == null) {
							string[] keysToTry = { noGenderHash, noGenderOrIndexHash, pluralHashNoIndex, pluralHash, partialHashNoIndex2, partialHash2, partialHashNoIndex4, partialHash4, partialHashNoIndexNullCase, hashWithNullCase };
							foreach (string key in keysToTry) {
								if (key != null && stringVariationList.ContainsKey(key)) {
									returnValue = WellezoConvert.ToStringInvariant(stringVariationList[key]);
									break;
								}
							}
						}
						
						token.gender = oldGender;
						token.index = oldTokenIndex;
					}
					if (returnValue == null) {
						// This throws KeyNotFoundException when the key has no base string.
						// Substitute then keeps the literal placeholder.
						returnValue = strings[token.key];
					}
					token.val = returnValue;
				}
			}
			
			// everything's now taken care of - send the token's string representation
			returnValue = WellezoConvert.ToStringInvariant(token);
			// possessive suffix?
			if (token.possessive && _substituter != null) {
				returnValue = _substituter.MakePossessive(returnValue);
			}
			// hacky way to put newlines in...
			returnValue = returnValue.Replace("{nl}", kNewLine);
			token.val = returnValue.Replace("{sp}", kSpace);

			return WellezoConvert.ToStringInvariant(token);
		}

		/// <summary>
		/// Variation and hash must have equal length. On a match, editDistance counts the wildcard
		/// positions used, and a smaller count means a closer variation.
		/// </summary>
		private bool WildcardMatchVariationHash(string variation, string hash, out int editDistance)
		{
			editDistance = 0;
			
			// compare each nibble of the hash
			if (variation.Length != hash.Length) {
				// if they're different lengths
				// something is wrong (because
				// keys that differ only by a character
				// or two are symptomatic of a set
				// of unmatched replacement keys)
				return false;
			}
			
			// we're in right hex positions: check the characters
			for (int i = 0; i < variation.Length; i++) {
				// A '0' in the stored variation is a wildcard that matches any character. Each
				// wildcard used adds one to editDistance, and any other mismatch rejects the pair.
				if (variation[i] != hash[i]) {
					if (variation[i] == '0') {
						// if it's not a match but the Variation
						// character is '0', then the character is
						// essentially a "wildcard"
						editDistance++;
					} else {
						// the locale defines a case for this character
						// but the current variable does not match, it's
						// explicitly not a match
						return false;
					}
				}
			}
			return true;
		}

		public string Translate(string bundleName, string key, Dictionary<string, object> replacements=null)
		{
			string resultString      = key;
			string workingHash     = string.Empty;
			StringBundle workingStrings = _stringPackage.GetBundle(bundleName);
			
			if (workingStrings != null && key != null && workingStrings.strings != null && workingStrings.strings.TryGetValue(key, out resultString))
			{
				object strAttributes = null;
				if (workingStrings.defaultAttributes != null) {
					workingStrings.defaultAttributes.TryGetValue(key, out strAttributes);
				}

				object variations = null;
				if (workingStrings.variations != null) {
					workingStrings.variations.TryGetValue(key, out variations);
				}

				if (resultString.IndexOf(kOpenBrace) >= 0)
				{
					// _pointer is a single instance field that holds the working string for the
					// whole call. Concurrent or reentrant Translate calls would overwrite each
					// other's text.
					_pointer.value = resultString;
					if(replacements != null)
					{
						// if there are variations for this string and replacements specified
						// then build a hash key from those variations and parse out the correct
						// variation
						if (variations != null) {
							Dictionary<string,object> variation = (Dictionary<string,object>) variations;
							Dictionary<string,object> attributes = strAttributes as Dictionary <string, object>;
							
							workingHash = HashKey(key, _pointer, attributes, replacements);
							
							// An exact variation hash wins. Otherwise the wildcard match with the
							// fewest wildcard positions is used. On a tie, the one iterated first
							// is kept.
							if (workingHash != key && variation.ContainsKey( workingHash)) {
								_pointer.value = WellezoConvert.ToStringInvariant(variation[workingHash]);
							} else {
								// If no variation matches, _pointer keeps the base string.
								int minEditDistance = int.MaxValue;
								foreach(KeyValuePair<string,object> v in variation) {
									int editDistance;
									if(WildcardMatchVariationHash(v.Key, workingHash, out editDistance)) {
										if(editDistance < minEditDistance) {
											minEditDistance = editDistance;
											_pointer.value = WellezoConvert.ToStringInvariant(v.Value);
										}
									}
								}
							}
						}
					} else {
						// no replacements specified, send an empty Dictionary
						replacements = new Dictionary<string, object>();
					}
					
					// insert newline and space tokens
					// the runtime will replace them at output time
					replacements[kNewlineKey] = kNewLine;
					replacements[kSpaceKey] = kSpace;
					// add zero-width space and non-breaking space entities
					replacements[kZWSPKey] = kZWSP;
					replacements[kNBSPKey] = kNBSP;
					
					// run the text replacement
					Substitute(_pointer, replacements, key, bundleName);
					
					resultString = _pointer.value;
					_pointer.value = null;
				}
			}
			// In debug builds, a missing or empty string shows as the key in square brackets.
			// Release builds return the key itself, or the empty string.
			if(Debug.isDebugBuild && string.IsNullOrEmpty(resultString))
			{
				resultString = "[" + key + "]";
			}
			if (resultString == null)
			{
				resultString = key;
			}
			return resultString;
		}

		private string HashKey(string key, StringPointer pointer, Dictionary<string, object> defaultAttributes, Dictionary<string, object> replacements)
		{
			List<string> internalKeys;
			// check to see if this localized key has had it's replacement keys
			// parsed out already. If it has, then we can save processing and 
			// just work off of those, and save a lot of cycles.  
			if (!_replacementOrders.TryGetValue(key, out internalKeys)) {
				internalKeys = new List<string>(0);
				
				// empty list, need to do a replace
				string s = pointer.value;
				int idx = s.IndexOf(kOpenBrace);
				while (idx >= 0) 
				{
					// The template must close every '{' with a '}'. Otherwise idxEnd is -1 and
					// Substring throws.
					int idxEnd = s.IndexOf(kCloseBrace, idx + 1);
					string cleanString = s.Substring(idx + 1, idxEnd - (idx + 1));
					internalKeys.Add(cleanString);
					idx = s.IndexOf(kOpenBrace, idxEnd + 1);
				}
				
				_replacementOrders[key] = internalKeys;
			}
			
			int internalIndex = 0;
			List<string> tmpStringList = new List<string>(0);
			foreach(var internalKey in internalKeys) {
				// using the "defaultAttributes" as a key to see if this is a valid key
				// will fault on nonsense messages.
				object value;
				// Every placeholder moves internalIndex forward. Non-token values add nothing to
				// the hash but still take up an index.
				if (replacements.TryGetValue(internalKey, out value)) {
					LocalizerToken token = replacements[internalKey] as LocalizerToken;
					if (token != null) {
						token.index = internalIndex;
						
						object paramAttributes;
						if (defaultAttributes != null && defaultAttributes.TryGetValue(internalKey, out paramAttributes)) {
							if (paramAttributes != null && paramAttributes is Dictionary<string,object>) {
								Dictionary<string,object> paramDefaults = paramAttributes as Dictionary<string,object>;
								foreach(string attKey in paramDefaults.Keys) {
									token.SetProperty(attKey, paramDefaults[attKey]);
								}
							}
						}
						
						// check for any default count attributes inside the token that should be added to the
						// pluralization parameter
						if (token.count == kNoCount && token.plural == string.Empty && !token.isName && !token.silent) {
							if (defaultAttributes == null || !defaultAttributes.ContainsKey(internalKey) || (defaultAttributes.ContainsKey(internalKey) && !(defaultAttributes[internalKey] as IDictionary).Contains(kCount))) {
								token.plural = kPlural;
							}
						}
						tmpStringList.Add(token.Encode());
					}
				}
				internalIndex++;
			}
			// The hash is the concatenated encodings of each token, in placeholder order. An empty
			// hash means no tokens were found.
			key = Utilities.JoinList(tmpStringList, string.Empty);
			return key;
		}

		private void Substitute(StringPointer pointer, Dictionary<string, object> replacements, string messageKey, string messageBundleName)
		{
			if (pointer != null && pointer.value != null)
			{
				string work = pointer.value;
				int start = 0;
				int idx = work.IndexOf('{');
				int idxEnd;
				string key;
				object value;
				string tmp = string.Empty;
				int ctr = -1;
				while (idx >= 0)
				{
					// ctr counts placeholders, including ones that have no replacement. It is
					// passed as the token index, so it must match the index used when hashing.
					ctr++;
					if (idx != start)
					{
						tmp += work.Substring(start, idx-start);
					}
					idxEnd = work.IndexOf('}', idx);
					key = work.Substring(idx + 1, idxEnd - (idx  + 1));
					// Whitespace is trimmed only at the ends of the key. Example: "{ name }" looks
					// up "name".
					key = _whitespace.Replace(key, "");
					try {
						if (replacements.TryGetValue(key, out value)) {
							string replacement = string.Empty;
							if (value is LocalizerToken) {
								replacement = GetString(value as LocalizerToken, ctr, messageKey, key, messageBundleName);
							} else {
								replacement = WellezoConvert.ToStringInvariant(value);
							}
							// The last word before the placeholder is taken out of tmp and handed
							// to the conjugator along with the replacement. The conjugator's
							// output then stands in for both.
							if (_conjugator != null && tmp != string.Empty)
							{
								int verbBreakIdx = tmp.LastIndexOf(kSpace);
								string conjVerb = tmp.Substring(verbBreakIdx + 1);
								
								// right after a {x}. must use past {x} to get correct verb (BEN-166)
								bool substitutedLast = false;
								// When the text before the placeholder ends in a space, the word
								// before that space is used as the verb, and substitutedLast tells
								// the conjugator so.
								if (conjVerb == string.Empty)
								{
									int tmp2 = tmp.LastIndexOf(kSpace, Math.Max (0, verbBreakIdx-1));
									conjVerb = tmp.Substring(tmp2+1, Math.Max (0, verbBreakIdx-(tmp2+1)));
									verbBreakIdx = tmp2;
									substitutedLast = true;
								}
								tmp = tmp.Substring(0, verbBreakIdx + 1);
								replacement = _conjugator.Format(conjVerb, replacement, substitutedLast);
							}
							// check to see if it's the first token, if so, uppercase the string, because we can't rely on localizers
							// to always uppercase the first character. Checking for > 1 because 1 character variables don't seem
							// like a useful thing to uppercase.
							if (idx == 0 && replacement.Length > 1) {
								replacement = WellezoConvert.ToStringInvariant(replacement[0]).ToUpper() + replacement.Substring(1);
							}
							tmp += replacement;
						} else {
							tmp += kOpenBrace + key + kCloseBrace;
						}
					} catch (Exception) {
						tmp += kOpenBrace + key + kCloseBrace;
					}
					
					start = idxEnd + 1;
					idx = work.IndexOf('{', start);
					if (idx < 0)
					{
						// need to append the final terminal character
						// after the token  - fixes indexing problem
						// from BEN-178
						if (start < work.Length)
						{
							tmp += work.Substring(start);
						}
						
						// pointer.value is written only after the final placeholder. A template
						// with no '{' is left untouched.
						pointer.value = tmp;
					}
				}

			}
		}

		public string GetOriginalString(string packageName, string stringKey) {
			string result = string.Empty;

			if (Exists(packageName, stringKey)) {
				result = _stringPackage.GetBundle(packageName).strings[stringKey];
			}

			return result;
		}

		public object GetStringAttributes(string bundleName, string stringKey) 
		{
			object result = null;
			if (Exists(bundleName, stringKey)) {
				result = _stringPackage.GetBundle(bundleName).defaultAttributes[stringKey];
			}
			return result;
		}

		public bool IsObject(string bundleName, string stringKey) 
		{
			StringBundle strings = _stringPackage.GetBundle(bundleName);
			object attributes;
			if (strings != null && strings.defaultAttributes.TryGetValue (stringKey, out attributes)) {
				if (attributes is Dictionary<string, object> && (attributes as Dictionary<string,object>).ContainsKey(kObject)) {
					return true;
				}
			}
			return false;

		}

		/// <summary>
		/// Truncate the specified string - which can be safely used with localized or speciallizized strings in the given
		/// </summary>
		/// <param name="str">The source string.</param>
		/// <param name="limit">The character limit</param>
		/// <param name="modRange">how many chars in the forward/backward from the given limit safe zone</param>
		/// <returns></returns>
		public string Truncate(string str, int limit, int modRange)
		{
			// A string no longer than limit + modRange is returned whole, with no ellipsis added.
			if (str.Length <= limit + modRange)
			{
				return str;
			}

			// need at least 0 <= size < str.Length
			int head = limit - modRange;
			int tail = limit + modRange;

			// search only safe area
			string harvestChars = str.Substring(head, tail - head);

			if (Array.IndexOf(_whitespaceTruncateLocales, LocaleCode) >= 0)
			{
				// limit-this-localizer to only whitespace -based truncation case
				limit = harvestChars.IndexOf(' ') + head;
			}
			else
			{
				// else, for dynamically breakable words (cjk), emphasise to break before/on/after limit

				// safezone searching words are assumed to break occurred around or including the limit and beyond
				// 
				// "abcdef {hi} 1 2 3 4 56789abcd" << limit 20
				//                       ^
				// safezone:             ^==========^<<29
				//                       ~~~~~~~~~~~
				// safeharvest:          harvestChars
				//
				
				string enforceRetro = _wordBreakCharMap.ContainsKey(LocaleCode) ? _wordBreakCharMap[LocaleCode] : " ";
				int lookup = harvestChars.IndexOf(enforceRetro);
				if (lookup >= 0)
				{
					// lookup is an offset into harvestChars, where index modRange is limit itself.
					// A break found before that point pulls limit back to the break. A break found
					// after it pushes limit forward. A break exactly at modRange leaves limit
					// unchanged.
					if (lookup < modRange)
					{
						// EARLY HIT, shrink limit to ensure word is not broken off
						// extreme case str.Length == limit + modRange case (be carefull for the very end)

						//
						// "abcdef {hi} 1 2 3 4 56789abcd" << limit 20
						//                           ^  (lookup)
						// harvestChars:             <- hc.lenfth == 11+11=22
						//
						// --
						// abcdef {hi} 1 
						//             ^ (new limit)
						// 
						// result: " abcdef {hi} 1 [56789abcd]"
						//
						
						List<int> seq = new List<int>();
						for (int i = 0; i <= modRange; i++)
						{
							seq.Add(modRange - i);
						}
						
						// eg. for modRange 4, it generates: 4 3 2 1 0
						
						// use seq to find answer
						// with seq, we can always index dist to limit (what we want) - since limit is index [modRange], thus search seq[lookup]
						// say there's "abcde" with limit = 2 and positions {0,1,2,3,4}
						// therefore we can symmetrically search from center 'c'(2) back n and forward n where n is some range constant, 
						int dist = seq[lookup];
						limit -= dist;
					}
					else if (lookup > modRange)
					{
						// LATE HIT, enlarge limit to ensure word is not broken off
						limit += (lookup % modRange);
					}
				}
			}

			string truncated = str.Substring(0, limit);
			
			//
			// trim extra space at the end: "abc def " --> "abc def..."
			string ellipsis = "...";
			// Takes four characters from limit-1, so aroundLimit[1] is the character at limit, the first
			// one cut off. If it is a space, " ..." is appended rather than "...". This needs at
			// least three characters after limit, or Substring throws.
			string aroundLimit = str.Substring(limit - 1, (limit + 3) - (limit - 1));
			if (aroundLimit.Length > 0 && aroundLimit[1] == ' ')
			{
				ellipsis = " ...";
			}
			return truncated + ellipsis;
		}

		#endregion

		#region COMPATIBILITY METHODS

		public string T(string pkg, string key, Dictionary<string, object> replacements = null)
		{
			return Translate(pkg, key, replacements);
		}

		/// <summary>
		/// The default count of -1 is a real count, unlike kNoCount. This means a default-call
		/// token is given a count, not left unplural.
		/// </summary>
		public ILocalizerToken TK(string pkg, string key, string attributes = null, int count = -1)
		{
			return CreateToken (pkg, key, attributes, count);
		}

		public ILocalizerToken TN(string name, string gender = null) 
		{
			return CreateName(name, gender);
		}

		public ILocalizerToken TS(string gender)
		{
			return CreateSilent(gender);
		}
		
		#endregion
	}

	class LocalizerContext : ILocalizerContext
	{
		private ILocalizer localizer;
		private string context;
		private string _suffix;
		private string _prefix;
		private string _separator = "_";

		public LocalizerContext(ILocalizer localizer, string context)
		{
			this.localizer = localizer;
			this.context = context;
		}
		
		public string get(string key, Dictionary<string, object> replacements = null)
		{
			// The separator goes between the prefix, the key and the suffix. Example: prefix "a",
			// key "b" and suffix "c" give "a_b_c".
			key = _prefix != null ? prefix + _separator + key : key;
			key = _suffix != null ? key + _separator + _suffix : key;
			return localizer.Translate(context, key, replacements);
		}
		
		public string separator
		{
			get
			{
				return _separator;
			}
			set
			{
				_separator = value;
			}
		}
		
		public string suffix
		{
			get
			{
				return _suffix;
			}
			set
			{
				_suffix = value;
			}
		}
		public string prefix
		{
			get
			{
				return _prefix;
			}
			set
			{
				_prefix = value;
			}
		}
		
		public object pluralize(string key, int count)
		{
			return localizer.CreateToken(context, key, string.Empty, count);
		}
		
		public object token(string key, string attributes = "", int count = -1)
		{
			return localizer.CreateToken(context, key, attributes, count);
		}

		public object name(string value, string gender = "masc")
		{
			return localizer.CreateName(value, gender);
		}
		
		public void reset()
		{
			_suffix = _prefix = null;
			_separator = "_";
		}
	}
}
