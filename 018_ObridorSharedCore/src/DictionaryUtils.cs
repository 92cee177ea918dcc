/*
 * Turns a delimited string of key/value pairs into a dictionary using one regular expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Obridor.Shared.Config;
using System.Text.RegularExpressions;

namespace Obridor.Shared.Core
{
    public class DictionaryUtils
    {
        public DictionaryUtils()
        {
        }

        public static Dictionary<string, string> getDictionaryFromString( string source, string itemSeparator, string kvSeparator)
        {
            string pattern = string.Format("\\s*(.*?)\\s*{0}\\s*(.*?)\\s*({1}|$)", kvSeparator, itemSeparator);

            // Each match yields one pair with its key lowercased and both sides trimmed, so
            // "A=1;b=2" with ";" and "=" gives a → "1" and b → "2"; a repeated key makes
            // ToDictionary throw.
            Dictionary<string, string> dict = Regex.Matches(source, pattern).OfType<Match>().ToDictionary(match => match.Groups[1].Value.ToLower(), match => match.Groups[2].Value);

            return dict;

        }
    }
}
