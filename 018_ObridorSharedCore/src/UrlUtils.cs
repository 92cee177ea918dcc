using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Security.Principal;
using System.Web;
using System.Text.RegularExpressions;
using log4net;

namespace Obridor.Shared.Core
{
    public class UrlUtils
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");
        
        public UrlUtils()
        {
        }

        /* get the URL that correctly points to the root of the web application */
        public static string GetRequestBaseUrl(HttpRequest req)
        {
            NameValueCollection svr = req.ServerVariables;

            string sScheme = @"http://";
            string sServerPortSecure = svr["SERVER_PORT_SECURE"];
            // Any value other than a missing one or "0" selects https.
            if(sServerPortSecure != null && sServerPortSecure != "0")
            {
                sScheme = @"https://";
            }
            string sPort = svr["SERVER_PORT"];
            if (string.IsNullOrEmpty(sPort) || sPort == "80" || sPort == "443")
            {
                sPort = "";
            }
            else
            {
                sPort = ":" + sPort;
            }
            string sLocalUrl = sScheme + svr["SERVER_NAME"] + sPort + req.ApplicationPath;

            if(!sLocalUrl.EndsWith("/"))
            {
                sLocalUrl += "/";
            }

            return sLocalUrl;
        }
 
        /// <summary>
        /// Function to construct a Query string from a NameValueCollection parameter
        /// </summary>
        /// <param name="parameters">names and values to put in the query string</param>
        /// <returns> returns a query string </returns>
        public static string ConstructQueryString(NameValueCollection parameters)
        {
            List<string> items = new List<string>();

            foreach (string name in parameters)
            {
                // Each value of a repeated name becomes its own pair, as in a=1&a=2. Values are
                // URL-encoded but names are not. A name with no values gives "name=".
                string[] values = parameters.GetValues(name);
                if (values != null && values.Length > 0)
                {
                    for (int i = 0; i < values.Length; i++)
                        items.Add(name + "=" + HttpUtility.UrlEncode(values[i]));
                }
                else
                {
                    items.Add(name + "=");
                }
            }

            return string.Join("&", items.ToArray());
        }

		public string GetUrlResponse(string sUrl)
		{
			// throwError is true for this overload.
			return WebUtils.GetUrlResponse(sUrl, true, 0);
		}

		public string GetUrlResponse(string url, bool throwError)
		{
			return WebUtils.GetUrlResponse(url, throwError, 0);
		}

        public static string ChangesSlashes(string url)
        {
            Regex rx = new Regex(@"\\+");
            // Each run of backslashes becomes one forward slash, so a\\b gives a/b. Existing
            // forward slashes are untouched.
            return rx.Replace(url, "/");
        }

    }
}
