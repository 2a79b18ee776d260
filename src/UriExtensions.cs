using System;
using System.Collections.Generic;
using UnityEngine;

public static class UriExtensions 
{
   /// <summary>
   /// Python-Style dictionary-builder for Uri Query String contents.
   /// </summary>
   /// <param name="uri">The Uri to build from</param>
   /// <returns>A Dictionary of key-value pairs with all uri-decodes applied automatically.</returns>
   public static Dictionary<string, string> DecodeQueryParameters(this Uri uri) 
   {
      Dictionary<string, string> pairs = new Dictionary<string, string>();
      // Uri.Query is empty when there is no '?', and it includes the leading '?' otherwise.
      if (uri.Query.Length == 0) 
	  {
         return pairs; // No query string, return empty dictionary.
      }

      // split string of key-value pairs using delims.
      string[] keyValPairs = uri.Query.TrimStart('?').Split(queryArgDelimiters, StringSplitOptions.RemoveEmptyEntries);
      foreach (string kvpString in keyValPairs) 
	  {
         // split key=value to string[key, value]
         string[] kvpSplit = kvpString.Split(queryKvpDelimiter, StringSplitOptions.RemoveEmptyEntries);
         // Empty parts are removed, so "a=b=c" gives key "a" and value "b=c", but "a==b" gives
         // "b". A duplicate key makes Add throw.
         if (kvpSplit.Length > 2)
         {
            pairs.Add(WWW.UnEscapeURL(kvpSplit[0]), WWW.UnEscapeURL(String.Join("=", kvpSplit, 1, kvpSplit.Length - 1)));
         }
         else if (kvpSplit.Length == 2)
         {
            // Normal flow for expected key=value kvp
            pairs.Add(WWW.UnEscapeURL(kvpSplit[0]), WWW.UnEscapeURL(kvpSplit[1]));
         }
         else if (kvpSplit.Length == 1)
         {
            // for Key-Only paramaters. 'key=' is equivalent to 'key'
            pairs.Add(WWW.UnEscapeURL(kvpSplit[0]), String.Empty);
         }
      }

      return pairs;
   }
   /// <summary>
   /// Delimiters used in query strings to decode arguments.
   /// x=1&y=2&foo=bar
   ///  ^    ^    ^
   /// </summary>
   static char[] queryArgDelimiters = new [] { '&' };
   /// <summary>
   /// The query strings translate to parameters using an '=' sign.
   /// x=1&y=2&foo=bar
   ///   ^ ^   ^ ^   ^
   /// </summary>
   static char[] queryKvpDelimiter = new[] { '=' };
}
