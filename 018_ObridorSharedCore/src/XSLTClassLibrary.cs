using System;
using System.Globalization;
using System.Xml;
using System.Text.RegularExpressions;
using System.Web;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// An instance is registered as an XSLT extension object in XmlUtils.PerformXslTransformation,
    /// so each public method here can be called from stylesheets under that namespace.
    /// </summary>
    public class XSLTClassLibrary
    {
        public XSLTClassLibrary()
        {
        }

        /// <summary>
        /// Trims before counting, so "  abcde " with 2 gives "ab". A count below 1 or above the
        /// trimmed length returns the whole trimmed text. Null or empty input gives an empty
        /// string.
        /// </summary>
        public string Left(string text, int characters)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            text = text.Trim();
            if (characters < 1)
            {
                return text;
            }
            if (text.Length < characters)
            {
                return text;
            }
            return text.Substring(0, characters);
        }

        /// <summary>
        /// Same rules as Left but takes the tail: "  abcde " with 2 gives "de".
        /// </summary>
        public string Right(string text, int characters)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            text = text.Trim();
            if (characters < 1)
            {
                return text;
            }
            if (text.Length < characters)
            {
                return text;
            }
            return text.Substring(text.Length - characters, characters);
        }

        public string SearchReplace(string text, string from, string to)
        {
            return text.Replace(from, to);
        }

        /// <summary>
        /// Replaces every img tag whose closing &gt; is not preceded by /, meaning it is not
        /// self-closed, with the literal text, and drops the whole tag. "&lt;img src='a'&gt;"
        /// becomes "img was here", while "&lt;img src='a'/&gt;" is left as it is.
        /// </summary>
        public string RemoveFaultyImgTags(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, @"(<img[^>]+)(?<!/)>", "img was here", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Null and empty are treated alike, so the result is never null: null with "x" gives "x",
        /// and null with null gives "".
        /// </summary>
        public string JoinStrings(string firstString, string secondString)
        {
            string strVal = string.Empty;

            if (string.IsNullOrEmpty(firstString))
            {
                if (string.IsNullOrEmpty(secondString))
                {
                    strVal = string.Empty;
                }
                else
                {
                    strVal = secondString;
                }
            }
            else if (string.IsNullOrEmpty(secondString))
            {
                strVal = firstString;
            }
            else
            {
                strVal = firstString + secondString;
            }

            return strVal;
        }

        /// <summary>
        /// Only a one-character separator is accepted. A longer separator, empty input or an index
        /// outside the segments gives "". Example: "a, b ,c" with "," and 1 gives "b" after
        /// trimming.
        /// </summary>
        public string GetSegment(string input, string separator, int zeroBasedSegmentNumber)
        {
            string returnValue = string.Empty;

            if (!string.IsNullOrEmpty(separator) && separator.Length == 1 && !string.IsNullOrEmpty(input))
            {
                char[] separators = separator.ToCharArray();
                string[] segments = input.Split(separators);
                if (zeroBasedSegmentNumber >= 0 && zeroBasedSegmentNumber < segments.Length)
                {
                    returnValue = segments[zeroBasedSegmentNumber].Trim();
                }
            }

            return returnValue;
        }

        public string ReverseString(string input)
        {
            string returnValue = string.Empty;
            if (!string.IsNullOrEmpty(input))
            {
                char[] charArray = input.ToCharArray();
                Array.Reverse(charArray);
                returnValue = new string(charArray);
            }
            return returnValue;
        }

        public string EncodeString(string url)
        {
            // EscapeDataString percent-encodes everything outside the unreserved set and turns a
            // space into %20, whereas Server.UrlEncode below gives "+".
            return Uri.EscapeDataString(url);
        }

        // URL Encode the passed in text (e.g. for use with a GET parameter).
        public string UrlEncode(string text)
        {
            // This and the three methods below need a current HTTP request, because
            // HttpContext.Current is null outside one.
            return HttpContext.Current.Server.UrlEncode(text);
        }

        // URL Decode the passed in text (e.g. for use with a GET parameter).
        public string UrlDecode(string text)
        {
            return HttpContext.Current.Server.UrlDecode(text);
        }

        // Html Encode the passed in text
        public string HtmlEncode(string text)
        {
            return HttpContext.Current.Server.HtmlEncode(text);
        }

        // Html Decode the passed in text
        public string HtmlDecode(string text)
        {
            return HttpContext.Current.Server.HtmlDecode(text);
        }

        public string EscapeJSONString(string text)
        {
            // Backslashes are doubled first, so the backslashes added by the later replacements
            // are not doubled again. Quotes and both entity-encoded quote forms become \".
            // Backspace, form feed, line feed, carriage return and tab (8, 12, 10, 13, 9) become
            // their JSON short escapes.
            return text.Replace(@"\", @"\\").Replace("\"", "\\\"").Replace("&amp;quot;", "\\\"").Replace("&quot;", "\\\"").Replace("/","\\/").Replace(((char)8).ToString(), @"\b").Replace(((char)12).ToString(), @"\f").Replace(((char)10).ToString(), @"\n").Replace(((char)13).ToString(), @"\r").Replace(((char)9).ToString(), @"\t");
        }

        #region Working with dates and times

        /// <summary>
        /// Compares against local now. "early" means the given date is still ahead and "late" means
        /// it has passed. "same" needs an exact tick match. Unparseable text gives "error".
        /// </summary>
        public string CompareDates(string thedate)
        {
            DateTime parsedThedate = DateTime.Now;
            DateTime now = DateTime.Now;
            if (DateTime.TryParse(thedate, out parsedThedate))
            {
                if (now < parsedThedate)
                {
                    return "early";
                }
                else if (now > parsedThedate)
                {
                    return "late";
                }
                else
                {
                    return "same";
                }
            }
            else
            {
                return "error";
            }
        }

        /// <summary>
        /// "early" means first precedes second. "error1" and "error2" tell which argument failed to
        /// parse, with parsing in the current culture.
        /// </summary>
        public string CompareDates(string first, string second)
        {
            DateTime parsedFirst = DateTime.Now;
            DateTime parsedSecond = DateTime.Now;
            if (DateTime.TryParse(first, out parsedFirst))
            {
                if (DateTime.TryParse(second, out parsedSecond))
                {
                    if (parsedFirst < parsedSecond)
                    {
                        return "early";
                    }
                    else if (parsedFirst > parsedSecond)
                    {
                        return "late";
                    }
                    else
                    {
                        return "same";
                    }
                }
                else
                {
                    return "error2";
                }
            }
            else
            {
                return "error1";
            }
        }

        /// <summary>
        /// Unparseable text yields DateTime.MinValue instead of an exception, so callers test for
        /// that value.
        /// </summary>
        public DateTime GetDateObject(string date)
        {
            DateTime dateObject = new DateTime();
            if (!DateTime.TryParse(date, out dateObject))
            {
                return DateTime.MinValue;
            }
            return dateObject;
        }

        public string GetDateString(DateTime date, string format)
        {
            return date.ToString(format);
        }

        public string GetDate()
        {
            // "s" is the sortable pattern yyyy-MM-ddTHH:mm:ss, with no offset.
            return (DateTime.Now).ToString("s");
        }

        public DateTime Now()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// The argument order is day, month, year, the reverse of the DateTime constructor.
        /// Impossible dates such as day 31 of month 4 throw ArgumentOutOfRangeException.
        /// </summary>
        public string GetDate(int day, int month, int year)
        {
            DateTime date = new DateTime(year, month, day);
            return date.ToString("s");
        }

        /// <summary>
        /// The default "00" pads to two digits, so day 5 gives "05". The same applies to the month,
        /// hour, minute and second getters below.
        /// </summary>
        public string GetDay(DateTime date, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "00";
            }
            return date.Day.ToString(format);
        }

        public string GetMonth(DateTime date, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "00";
            }
            return date.Month.ToString(format);
        }

        public string GetMonthName(DateTime date)
        {
            string[] months = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
            // Month runs 1 to 12, hence month - 1. Names are fixed English whatever the current
            // culture.
            return months[date.Month - 1];
        }

        public string GetShortMonthName(DateTime date)
        {
            string[] months = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            return months[date.Month - 1];
        }

        /// <summary>
        /// The default "0000" pads to four digits, so year 987 gives "0987".
        /// </summary>
        public string GetYear(DateTime date, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "0000";
            }
            return date.Year.ToString(format);
        }

        public string GetHour(DateTime date, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "00";
            }
            return date.Hour.ToString(format);
        }

        public string GetMinute(DateTime date, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "00";
            }
            return date.Minute.ToString(format);
        }

        public string GetSecond(DateTime date, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "00";
            }
            return date.Second.ToString(format);
        }

        public string GetTimeSuffix(DateTime date)
        {
            // "tt" is the current culture's AM/PM designator, which is empty in cultures that
            // define none.
            return date.ToString("tt");
        }

        #endregion

        #region Miscellaneous public functions
        /// <summary>
        /// Make a piece of text lowercase
        /// </summary>
        /// <param name="text">The text</param>
        /// <returns></returns>
        public string ToLowerCase(string text)
        {
            return text.ToLower();
        }

        public string ToUpperCase(string text)
        {
            return text.ToUpper();
        }

        public string ToTitleCase(string text)
        {
            // Lowering first lets ToTitleCase capitalise words that were all upper case, which it
            // otherwise keeps as acronyms: "HELLO WORLD" gives "Hello World".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
        }

        /// <summary>
        /// Formats a date according to the specified format string
        /// </summary>
        /// <param name="date">Date</param>
        /// <param name="format">Format string.</param>
        /// <returns></returns>
        public string FormatDateTime(DateTime date, string format)
        {
            return date.ToString(format);
        }

        /// <summary>
        /// Formats a number according to the specified format string
        /// </summary>
        /// <param name="number">Number</param>
        /// <param name="format">Format string.</param>
        /// <returns></returns>
        public string FormatNumber(double number, string format)
        {
            return number.ToString(format);
        }

        /// <summary>
        /// Formats a bytesources into a business readable file size.
        /// </summary>
        /// <param name="bytes">file size in bytes</param>
        /// <returns></returns>
        public string FormatFilesize(long bytes)
        {
            string returnValue = "";
            // The thresholds are powers of 1024: 1073741824 = 1024^3 and 1048576 = 1024^2. 1572864
            // bytes gives "1.5 MB". KB is rounded to a whole number with ties to even, so 1536
            // bytes gives "2 KB". The decimal separator follows the current culture.
            if (bytes >= 1073741824)
            {
                returnValue = Math.Round((double)(bytes / 1073741824.0), 2).ToString() + " GB";
            }
            else if (bytes >= 1048576)
            {
                returnValue = Math.Round((double)(bytes / 1048576.0), 2).ToString() + " MB";
            }
            else if (bytes >= 1024)
            {
                returnValue = Math.Round((double)(bytes / 1024.0), 0).ToString() + " KB";
            }
            else
            {
                returnValue = bytes.ToString() + " bytes";
            }
            return returnValue;
        }

        /// <summary>
        /// Round a number to a specified number of decimal places.
        /// </summary>
        /// <param name="numberIn"></param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        public string Round(string numberIn, int decimalPlaces)
        {
            string returnValue = string.Empty;
            double inputNumber = 0.0;
            double roundedNumber = 0.0;

            // Unparseable input or negative places give "". Math.Round rounds ties to even, so
            // "2.5" with 0 places gives "2".
            if (!double.TryParse(numberIn, out inputNumber))
            {
                return returnValue;
            }

            if (decimalPlaces < 0)
            {
                return returnValue;
            }

            roundedNumber = Math.Round(inputNumber, decimalPlaces);

            returnValue = roundedNumber.ToString();

            return returnValue;
        }

        /// <summary>
        /// Removes whitespace from the beginning and end of the string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string Trim(string text)
        {
            return text.Trim();
        }

        public string RestrictStringLength(string text, int maximumNumberOfCharacters)
        {
            string suffix = "...";
            // The result, including the "...", is exactly the maximum length: "abcdefgh" with 6
            // gives "abc...".
            if (text.Length <= maximumNumberOfCharacters)
            {
                return text;
            }
            else
            {
                text = text.Substring(0, maximumNumberOfCharacters - suffix.Length) + suffix;
            }
            return text;
        }

        public XmlDocument GetXmlDocumentFromUrl(string url, int timeout)
        {
            string data = Obridor.Shared.Core.XSLTSupportFunctions.Web.MakeWebRequest(url, null, timeout);
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            // Any response not starting with an XML declaration returns null, including
            // well-formed XML that simply has no "<?xml" prefix.
            if (!(data.Trim().StartsWith("<?xml")))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs and external entities in the fetched text are not loaded.
            doc.XmlResolver = null;
            doc.LoadXml(data);
            return doc;
        }

        public string GetStringFromUrl(string url, int timeout)
        {
            return Obridor.Shared.Core.XSLTSupportFunctions.Web.MakeWebRequest(url, null, timeout);
        }

        public bool IsInt(string input)
        {
            int output = 0;
            return int.TryParse(input, out output);
        }

        public XmlDocument ConvertStringToXmlDocument(string xml)
        {
            // Null or empty input gives an empty document with no root element, not null.
            if (string.IsNullOrEmpty(xml))
            {
                return new XmlDocument();
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return doc;
        }

        #endregion
    }
}
