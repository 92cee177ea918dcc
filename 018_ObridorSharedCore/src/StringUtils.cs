using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using log4net;

namespace Obridor.Shared.Core
{
    public sealed class StringUtils
    {
        private static readonly ILog log = LogManager.GetLogger("StringUtils");
        private static readonly ILog timerLog = LogManager.GetLogger("StringUtilsTimer");

        private StringUtils() { }
        
        /// <summary>
        /// Usefull for /mapsource/ hrefs for any other URIs
        /// </summary>
        /// <param name="content"></param>
        /// <param name="oldUrl"></param>
        /// <param name="newUrl"></param>
        /// <returns></returns>
        public static string ReplaceURIsInXML(String content, String oldUrl, String newUrl)
        {
            HighResolutionTimer t = new HighResolutionTimer();
            t.Start();


            if(string.IsNullOrEmpty(content) || string.IsNullOrEmpty(oldUrl) || string.IsNullOrEmpty(newUrl))
            {
                return content;
            }

            Uri newU = new Uri(newUrl);
            Uri oldU = new Uri(oldUrl);

            Regex matcher = new Regex(@"(?<=[\""|>|\s])(http[s]?://[^\""<]*?)(?=[\""|<|\s])", RegexOptions.IgnoreCase);

            MatchCollection mc = matcher.Matches(content);
            for(int i = mc.Count - 1; i >= 0; i--)
            {
                try
                {
                    Capture c = mc[i].Captures[0];

                    UriBuilder uri = new UriBuilder(c.Value);
             
                    if(uri.Host.Equals(oldU.Host, StringComparison.OrdinalIgnoreCase) && uri.Path.Equals(oldU.AbsolutePath, StringComparison.OrdinalIgnoreCase))
                    {
                        uri.Scheme = newU.Scheme;
                        uri.Host = newU.Host;
                        if(!(newU.Port == -1 || (newU.Port == 80 && newU.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase)) || (newU.Port == 443 && newU.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))))
                        {
                            uri.Port = newU.Port;
                        }
                        else
                        {
                            uri.Port = -1; //	See: http://msdn.microsoft.com/en-US/library/system.uribuilder.port.aspx - using the default port of scheme
                        }
                            
                        uri.Path = newU.AbsolutePath;
                        if(!string.IsNullOrEmpty(newU.Query))
                        {
                            uri.Query = newU.Query.TrimStart('?');
                        }
            
                        content = string.Format("{0}{1}{2}", content.Substring(0, c.Index),
                                                        uri.ToString(),
                                                        content.Substring(c.Index + c.Length));
                    }
                    
                }
                catch
                {
                    log.ErrorFormat("Unable to replace URL '{0}'", mc[i].Captures[0].Value);
                }
            }

            timerLog.DebugFormat("ReplaceURIsInXML took: {0}", t.ToString());
            return content;
        }

        /// <summary>
        /// Find a pattern in a mixed upcase/downcase string and replace it with a given value
        /// </summary>
        /// <param name="original"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public static string ReplaceAnyCase(string original, string oldValue, string newValue)
        {
            if (original == null)
                throw new NullReferenceException("Object reference not set to an instance of an\tobject.");
            if (oldValue == null)
                throw new ArgumentNullException("oldValue");
            if (String.Empty == oldValue)
                throw new ArgumentException("oldValue");

            int Len = oldValue.Length;
            int IndexOfChange = -1;
            int LastLen = 0;
            string sTempOriginal = original.ToLower();
            oldValue = oldValue.ToLower();
            StringBuilder sb = new StringBuilder(original.Length);
            while (true)
            {
                IndexOfChange = sTempOriginal.IndexOf(oldValue, IndexOfChange + 1);
                if (IndexOfChange < 0)
                {
                    sb.Append(original, LastLen, original.Length - LastLen);
                    break;
                }
                sb.Append(original, LastLen, IndexOfChange - LastLen);
                sb.Append(newValue);
                LastLen = IndexOfChange + Len;
                IndexOfChange = LastLen - 1;
            }
            return sb.ToString();
        }

        public static string WrapString(string original, string oldValue, string startValue, string endValue)
        {
            if (original == null || oldValue == null || String.Empty == oldValue)
                return original;

            int Len = oldValue.Length;
            int IndexOfChange = -1;
            int LastLen = 0;
            string sTempOriginal = original.ToLower();
            oldValue = oldValue.ToLower();
            StringBuilder sb = new StringBuilder(original.Length);
            while (true)
            {
                IndexOfChange = sTempOriginal.IndexOf(oldValue, IndexOfChange + 1);
                if (IndexOfChange < 0)
                {
                    sb.Append(original, LastLen, original.Length - LastLen);
                    break;
                }
                if (IndexOfChange - LastLen >= 0)
                {
                    sb.Append(original, LastLen, IndexOfChange - LastLen);
                    sb.Append(startValue);
                    sb.Append(original, IndexOfChange, oldValue.Length);
                    sb.Append(endValue);
                }
                LastLen = IndexOfChange + Len;
                IndexOfChange = LastLen - 1;
            }
            return sb.ToString();
        }

        /// <summary>
        ///	Check to make sure the string is a valid alphanumberic
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static bool IsValidAlphaNumeric(String inputStr)
        {
            if (IsEmpty(inputStr) == true)
                return false;

            for (int i = 0; i < inputStr.Length; i++)
            {
                if ((char.IsLetter(inputStr[i]) == false)
                    && (char.IsNumber(inputStr[i]) == false))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Function to determine if string is empty
        /// </summary>
        /// <param name="s"></param>
        /// <returns>True if string is considered empty</returns>
        public static bool IsEmpty(String s)
        {
            if (s == null || s.Length == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Function to determine if two strings are equal
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static bool IsEqual(String s1, String s2)
        {
            return (String.Compare(s1, s2, true) == 0);
        }

        /// <summary>
        /// Generate unique name based on base name. Uniquness ensured by appending suffix.
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="existNames"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string GenerateUniqueName(string baseName, ArrayList existNames, string suffix)
        {
            return GenerateUniqueName(baseName, IEnumerableToListOfStrings(existNames), suffix);
        }

        /// <summary>
        /// Generate unique name based on base name. Uniquness ensured by appending suffix.
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="existNames"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string GenerateUniqueName(string baseName, List<string> existNames, string suffix)
        {
            string newName = baseName;
            bool bUnique = existNames.Find(delegate(string x) { return x.Equals(newName, StringComparison.OrdinalIgnoreCase); }) == null;
            while (bUnique == false)
            {
                newName = newName + suffix;
                bUnique = existNames.Find(delegate(string x) { return x.Equals(newName, StringComparison.OrdinalIgnoreCase); }) == null;
            }

            return newName;
        }

        /// <summary>
        /// Function to generate unique name for given basename 
        /// IMPORTANT: basename MUST NOT contain underscore
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="existNames"></param>
        /// <returns></returns>
        public static string GenerateUniqueName(string baseName, string[] existNames)
        {
            return GenerateUniqueName(baseName, IEnumerableToListOfStrings(existNames));
        }

        /// <summary>
        /// Function to generate unique name for given basename 
        /// IMPORTANT: basename MUST NOT contain underscore
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="existNames"></param>
        /// <returns></returns>
        public static string GenerateUniqueName(string baseName, ArrayList existNames)
        {
            return GenerateUniqueName(baseName, IEnumerableToListOfStrings(existNames));
        }

        /// <summary>
        /// Function to generate unique name for given basename 
        /// IMPORTANT: basename MUST NOT contain underscore
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="existNames"></param>
        /// <returns></returns>
        public static string GenerateUniqueName(string baseName, List<string> existNames)
        {
            return GenerateUniqueName(baseName, existNames, "", null);
        }

        public static string GenerateUniqueName(string baseName, List<string> existsNames, string format, Regex formatRegex)
        {
            if (String.IsNullOrEmpty(format))
            {
                format = "_{0}";
                formatRegex = new Regex("_\\d{1,}^", RegexOptions.None);
            }
            //------------------------------------
            //check the base name for the number
            //------------------------------------
            Match md = formatRegex.Match(baseName);
            if (md.Success)
            {
                //ok basename is already has <nameXX>, so
                //cut it out
                baseName = baseName.Substring(0, md.Index);
            }
            int iNum = 0;
            string newName = baseName;
            bool bUnique = existsNames.Find(delegate(string x) { return x.Equals(newName, StringComparison.OrdinalIgnoreCase); }) == null;
            while (bUnique == false)
            {
                newName = baseName + string.Format(format, (++iNum));
                bUnique = existsNames.Find(delegate(string x) { return x.Equals(newName, StringComparison.OrdinalIgnoreCase); }) == null;
            }

            return newName;
        }

        /// <summary>
        /// Copy the strings of a collection into a list
        /// </summary>
        /// <param name="al"></param>
        /// <returns></returns>
        public static List<string> IEnumerableToListOfStrings(IEnumerable al)
        {
            List<string> list = new List<string>();
            foreach (string item in al)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Function to check if string consist of // characters
        /// </summary>
        /// <param name="baseStr"></param>
        /// <param name="element"></param>
        /// <returns>True if string is consists of // characters</returns>
        public static bool StringConsistOf(String baseStr, String element)
        {
            bool bRval = true;

            for (int i = 0; i < baseStr.Length; i++)
            {
                if ((baseStr[i]).ToString() != element)
                {
                    bRval = false;
                    break;
                }
            }

            return bRval;
        }

        public static string TrimAndFormat(string original)
        {
            return original.Trim().Trim("\n".ToCharArray()).Trim("\r".ToCharArray()).Trim("\t".ToCharArray()).Replace("\n", "\r");
        }

        /// <summary>
        /// Function to remove all non US-ascii chars from string
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string RemoveNonAscii(String s)
        {
            string allowedChars = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-_";

            StringBuilder returnString = new StringBuilder();

            foreach (char inputChar in s)
            {
                if (allowedChars.IndexOf(inputChar) >= 0)
                {
                    returnString.Append(inputChar);
                }
            }

            return returnString.ToString();
        }

        /// <summary>
        /// Function to determine if string is exist the names
        /// </summary>
        /// <param name="baseStr"></param>
        /// <param name="names"></param>
        /// <returns>True if string is exist the names</returns>
        public static bool IsStringExists(String baseStr, String[] names)
        {
            if ((baseStr.Length == 0) || (names.Length == 0))
                return false;

            bool bRval = false;
            foreach (String cur in names)
            {
                if ((cur == baseStr))
                {
                    bRval = true;
                    break;
                }
            }

            return bRval;
        }

        /// <summary>
        /// Concatinate items in 'saElements' array using given separator
        /// </summary>
        /// <param name="saElements"></param>
        /// <param name="sSeparator"></param>
        /// <returns></returns>
        public static String Concat(String[] saElements, String sSeparator)
        {
            String sRval = String.Empty;

            if (saElements != null && saElements.Length > 0)
            {
                if (saElements.Length > 1)
                {
                    for (int i = 0; i < saElements.Length - 1; i++)
                    {
                        sRval = sRval + saElements[i] + sSeparator;
                    }

                    sRval += saElements[saElements.Length - 1];
                }
                else
                {
                    sRval = saElements[0];
                }
            }

            return sRval;
        }

        /// <summary>
        /// Function to double the apostrophes within a given string
        /// </summary>
        /// <param name="sInput"></param>
        /// <returns>Returns the input string with double the apostrophes</returns>
        public static String DoubleUpApostrophes(String sInput)
        {
            return sInput.Replace("'", "''");
        }

        private const String BASE64_CHARACTERS = "ABCDEFGHJKLMNOPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz0123456789+/";
        private const String PASSWORD_HASH = "PASSWORD_HASH_PLACEHOLDER";
        private const String VI_KEY = "IV_PLACEHOLDER16";

        /// <summary>
        /// Gets a random string of set length
        /// </summary>
        /// <param name="length">Number of characters required in string</param>
        /// <returns></returns>
        public static String RandomString(Int32 length)
        {
            Char[] randomChars = new Char[length];

            for (int i = 0; i < length; i++)
            {
                randomChars[i] = BASE64_CHARACTERS[MathUtils.GetRandomNumber(BASE64_CHARACTERS.Length - 1)];
            }

            return new String(randomChars);
        }

        /// <summary>
        /// Encrypt given plain text
        /// </summary>
        /// <param name="plainText">text to encrypt</param>
        /// <param name="salt">Cipher salt (maximum 8 characters)</param>
        /// <returns></returns>
        public static String Encrypt(String plainText, String salt)
        { 
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            byte[] saltBytes = Encoding.ASCII.GetBytes(salt.PadRight(8));

            Byte[] key = new Rfc2898DeriveBytes(PASSWORD_HASH, saltBytes).GetBytes(32);

            ICryptoTransform encryptor = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.Zeros
            }.CreateEncryptor(key, Encoding.ASCII.GetBytes(VI_KEY));

            Byte[] cipherTextBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(plainTextBytes, 0, plainTextBytes.Length);
                    cs.FlushFinalBlock();
                    cipherTextBytes = ms.ToArray();
                    cs.Close();
                }
                ms.Close();
            }

            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Decrypt given encrypted text
        /// </summary>
        /// <param name="encryptedText">Text to decrypt</param>
        /// <param name="salt">Cipher salt (maximum 8 characters)</param>
        /// <returns></returns>
        public static String Decrypt(String encryptedText, String salt)
        {
            byte[] encryptedTextBytes = Convert.FromBase64String(encryptedText);
            byte[] saltBytes = Encoding.ASCII.GetBytes(salt.PadRight(8));

            Byte[] key = new Rfc2898DeriveBytes(PASSWORD_HASH, saltBytes).GetBytes(32);

            ICryptoTransform cryptoTransform = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.None
            }.CreateDecryptor(key, Encoding.ASCII.GetBytes(VI_KEY));

            MemoryStream memoryStream = new MemoryStream(encryptedTextBytes);
            CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read);

            byte[] plainTextBytes = new byte[encryptedTextBytes.Length];

            int count = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
            memoryStream.Close();
            cryptoStream.Close();

            return Encoding.UTF8.GetString(plainTextBytes, 0, count).TrimEnd("\0".ToCharArray());
        }
        
        public static String GenerateHash(String text)
        {
            return GetMD5Hash(text);
        }

        /// <summary>
        /// Get a md5 hash representation for given string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
		public static string GetMD5Hash(string value)
		{
			string hashHex = "";
			
            using(MD5 md5 = MD5.Create())
            {
                byte[] hashMd5 = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashMd5.Length; i++)
                {
                    sb.Append(hashMd5[i].ToString("X"));
                }
                hashHex = sb.ToString();
            }
            return hashHex;
		}
        
        /// <summary>
        /// Parses the MapSourceName from the old full-path version, and strips out backslashes and removes the '.xml'
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetMapSourceNameFromPath(string path)
        {
            Regex rg = new Regex(@"[\\\/](?<dirName>[^\\\/]+)[\\\/](?<msName>[^\\\/]+)\.xml$", RegexOptions.IgnoreCase);
            Match match = rg.Match(path);
            if (!match.Success)
            {
                return "";
            }
            string category = match.Groups["dirName"].Value;
            string msName = match.Groups["msName"].Value;
            return string.Format("{0}/{1}", category, msName);
        }

        /// <summary>
        /// Formats an xpath query by inserting variables into the query, while escaping the variables so we answer xpath query correctly
        /// </summary>
        /// <param name="query">query string for example: /load/query='{0}'</param>
        /// <param name="arg0"></param>
        /// <returns></returns>
        public static string XPathQueryFormat(string query, string arg0)
        {
            return XPathQueryFormat(query, new string[] { arg0 });
        }
        public static string XPathQueryFormat(string query, string arg0, string arg1)
        {
            return XPathQueryFormat(query, new string[] { arg0, arg1 });
        }

        public static string XPathQueryFormat(string query, string[] args)
        {
            if (args.Length == 0)
            {
                return query;
            }

            string formattedQuery = query;
            for (int i = 0; i < args.Length; i++)
            {
                Regex rg = new Regex(@"\{" + i.ToString() + @"\}", RegexOptions.IgnoreCase);
                
                //escape the xpath query
                string sEscaped = EscapeXPathQuery(args[i]);

                //if the string is prefixed by the attribute re-format to get rid of the '
                if (!sEscaped.Equals(args[i]))
                {
                    rg = new Regex("'" + @"\{" + i.ToString() + @"\}" + @"'", RegexOptions.IgnoreCase);
                }

                formattedQuery = rg.Replace(formattedQuery, sEscaped);
            }
            
            return formattedQuery;
        }

        /// <summary>
        /// Escapes the xpath query, for includng quotes in the value inside the query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string EscapeXPathQuery(string query)
        {
            if(string.IsNullOrEmpty(query))
            {
                return query;
            }

            //where we have ' we have to replace it with a concat
            if(query.IndexOf("'") != -1)
            {
                //split the string on ' and process each bit
                List<string> pieces = new List<string>(query.Split(new char[]{'\''}));
                StringBuilder concatExpression = new StringBuilder();
                do
                {
                    if(!string.IsNullOrEmpty(pieces[0]))
                    {
                        concatExpression.AppendFormat(" '{0}', ", pieces[0]);
                    }
                    if(pieces.Count > 1)
                    {
                        concatExpression.Append(" \"'\", ");
                    }
                    pieces.RemoveAt(0);
                } while(pieces.Count > 0);
                return string.Format("concat( {0} )", concatExpression.ToString().Trim(new char[] { ',' }).Trim().Trim(new char[] { ',' }));
            }
            //return as the original query
            return query;
        }
        
        /// <summary>
        /// Gets the first n lines of a string (to n\r\n)
        /// </summary>
        /// <param name="text"></param>
        /// <param name="numberOfLines"></param>
        public static string GetFirstNLines(string text, int numberOfLines)
        {
            List<string> lines = new List<string>(text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            lines = lines.Take(numberOfLines).ToList<string>();
            return string.Join(Environment.NewLine, lines.ToArray());
        }

        /// <summary>
        /// Gets the last n lines of a string (to n\r\n)
        /// </summary>
        /// <param name="text"></param>
        /// <param name="numberOfLines"></param>
        public static string GetLastNLines(string text, int numberOfLines)
        {
            List<string> lines = new List<string>(text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            lines = lines.Skip(lines.Count - numberOfLines).ToList<string>();
            return string.Join(Environment.NewLine, lines.ToArray());
        }

        public static string base64EncodeString(string text)
        {
            byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(text);
            string returnValue = System.Convert.ToBase64String(textBytes);
            return returnValue;
        }
    }
}
