using System.Text.RegularExpressions;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// The patterns are unanchored, so each check compares the first match with the whole input. An
    /// empty string counts as valid, and null throws.
    /// </summary>
    public class Security
    {
        static string _userNamePattern = @"[a-zA-Z0-9_.]+";
        static string _passwordPattern = @"[a-zA-Z0-9_.]+";
        /// <summary>
        /// Only digits and whitespace are allowed. "01234 567890" passes, while "+" or "-" fails.
        /// </summary>
        static string _telephonePattern = @"[0-9\s]+";
        /// <summary>
        /// Any listed phrase anywhere makes IsValidSql return false, including "--" inside a string
        /// literal.
        /// </summary>
        static string _sqlPattern = @"(delete\s+from|insert\s+into|update\s+\S+\s+set|truncate\s+\w|alter\s+(table|function|schema|view|database)|drop\s+table|drop\s+function|drop\s+schema|--|/\*)";

        public Security()
        {
        }

        public static bool IsValidTelehoneNumber(string telNo)
        {
            Regex rx = new Regex(_telephonePattern);
            return (rx.Match(telNo).ToString() == telNo);
        }

        public static bool IsValidUserName(string userName)
        {
            Regex rx = new Regex(_userNamePattern);
            return (rx.Match(userName).ToString() == userName);
        }

        public static bool IsValidUserName(string userName, string pattern)
        {
            Regex rx = new Regex(pattern);
            return (rx.Match(userName).ToString() == userName);
        }

        public static bool IsValidPassword(string password)
        {
            Regex rx = new Regex(_passwordPattern);
            return (rx.Match(password).ToString() == password);
        }

        public static bool IsValidSql(string sql)
        {
            Regex rx = new Regex(_sqlPattern, RegexOptions.IgnoreCase);
            return !rx.Match(sql).Success;
        }

        /// <summary>
        /// In case-sensitive mode only the lower-case phrases are caught.
        /// </summary>
        public static bool IsValidSql(string sql, bool caseSensitive)
        {
            Regex rx = null;
            if (caseSensitive)
            {
                rx = new Regex(_sqlPattern);
            }
            else
            {
                rx = new Regex(_sqlPattern, RegexOptions.IgnoreCase);
            }

            return !rx.Match(sql).Success;
        }
    }
}
