/*
 * Validates strings against naming rules: a whole-string regex test, a layer field name pattern
 * capped at 32 characters, and a display name rule.
 */
using System;
using System.Text.RegularExpressions;

namespace Obridor.Shared.Core
{
    public class ValidationUtils
    {
        public ValidationUtils()
        {
        }

        /// <summary>
        /// Passes only when the first match equals the whole input, so an unanchored pattern must
        /// still cover every character.
        /// </summary>
        public static bool ValidValue(string sValue, string sRegex)
        {
            bool bValid = false;
            var r = new Regex(sRegex);
            var mc = r.Matches(sValue);
            if (mc.Count > 0)
            {
                var m = mc[0];
                if (m.Success && m.Value == sValue) bValid = true;
            }
            return bValid;
        }

        public static  bool ValidLayerFieldName(string sValue)
        {
            const string sRegEx = @"^[A-Za-z_-]+[\sA-Za-z0-9_\-\.]*";
            bool bValid = ValidValue(sValue, sRegEx);
            // Example: "ab!c" matches only "ab" and fails.
            if (sValue.Length > 32) bValid = false;
            return bValid;
        }

        public static bool ValidDisplayName(string sValue)
        {
            // Display name can be null or string not starting with a digit
            return (string.IsNullOrEmpty(sValue) ? true : !Char.IsDigit(sValue[0]));
        }

    }

}
