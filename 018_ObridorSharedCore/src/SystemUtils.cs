using System;

using System.Linq;
using System.Security;
using System.Security.Principal;

using System.Management;
using log4net;
using System.Configuration;

namespace Obridor.Shared.Core
{
    public sealed class SystemUtils
    {
        public static void LogCurrentStackTrace(ILog logger)
        {
            string stackTrace = GetStackTrace();
            if (string.IsNullOrEmpty(stackTrace))
            {
                return;
            }
            logger.DebugFormat("Current stack trace:\r\n{0}\r\n\r\n", stackTrace);
        }

        public static void LogCurrentStackTrace(ILog logger, int numberOfLines)
        {
            string stackTrace = GetStackTrace();
            if (string.IsNullOrEmpty(stackTrace))
            {
                return;
            }
            // The trace is cut with GetFirstNLines, which drops blank lines before counting.
            logger.DebugFormat("Current stack trace:\r\n{0}\r\n\r\n", StringUtils.GetFirstNLines(stackTrace, numberOfLines));
        }

        private static string GetStackTrace()
        {
            // Stack traces are off unless appSettings sets IncludeStackTrace to yes or true, in
            // any case. A missing key, an empty value or anything else gives an empty string, and
            // the callers then log nothing.
            string key = "IncludeStackTrace";
            if (!ConfigurationManager.AppSettings.AllKeys.Contains(key))
            {
                return string.Empty;
            }
            string IncludeStackTrace_Config = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(IncludeStackTrace_Config) || (!IncludeStackTrace_Config.Equals("yes", StringComparison.OrdinalIgnoreCase) && !IncludeStackTrace_Config.Equals("true", StringComparison.OrdinalIgnoreCase)))
            {
                return string.Empty;
            }
            // Environment.StackTrace includes the frames of this helper and its caller.
            return Environment.StackTrace;
        }
    }
}
