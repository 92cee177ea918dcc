/*
 * Groups helpers for ASP.NET request handling and outgoing HTTP calls: a request validator
 * exemption, cookie header parsing, parameter merging, base URL and query string building, and
 * fetching a URL's body or status code. The outgoing calls create an HttpWebRequest and route it
 * through the configured proxy when the security config enables one. A 3xx that surfaces as a
 * WebException makes them call themselves again with the Location header and an incremented
 * redirect count, stopping at MaximumRedirects or when the target equals the current URL. Failures
 * are logged rather than propagated, except where a caller asks for exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;

using System.Web;
using System.Text.RegularExpressions;
using log4net;

using System.Xml.XPath;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Web.Util;

namespace Obridor.Shared.Core
{
    public static class WebUtils
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");
        
        // Maximum number of times the client is redirected
        private static int MaximumRedirects = 20;
        
        /// <summary>
        /// Lets a parameter named filter, matched case-insensitively in the form or query string,
        /// bypass ASP.NET request validation; every other value goes through the default validator.
        /// Setting the failure index to -1 reports no offending position.
        /// </summary>
        public class CommonRequestValidation : RequestValidator
        {
            protected override bool IsValidRequestString(HttpContext context, string value, RequestValidationSource requestValidationSource, string collectionKey, out int validationFailureIndex)
            {
                if ((requestValidationSource == RequestValidationSource.Form || requestValidationSource == RequestValidationSource.QueryString) &&
                   (collectionKey != null) &&
                   ((collectionKey.ToLower() == "filter"))) //filter sometimes contains base64 values whose characters would otherwise trigger a validation exception
                {
                    validationFailureIndex = -1;
                    return true;
                }
                return base.IsValidRequestString(context, value, requestValidationSource, collectionKey, out validationFailureIndex);
            }
        }

        /// <summary>
        /// Expects a Set-Cookie style header whose first segment is name=value with a non-empty
        /// value; otherwise indexing rootparts[1] throws. Splitting with a limit of 2 keeps '='
        /// characters inside the value. Example: "sid=ab==; Path=/; HttpOnly" yields name sid,
        /// value "ab==", path "/" and HttpOnly set.
        /// </summary>
        public static HttpCookie ParseCookieHeader(string cookieHeader)
        {
            string[] parts = cookieHeader.Split(';');
            char[] delimiter = new char[] { '=' };
            string[] rootparts = parts[0].Split(delimiter, 2, StringSplitOptions.RemoveEmptyEntries);
            HttpCookie cookie = new HttpCookie(rootparts[0].Trim());
            cookie.Value = rootparts[1].Trim();

            // now get the remaining ones
            for (int i = 1; i < parts.Length; i++)
            {
                string[] extrasplit = parts[i].Split(delimiter, 2, StringSplitOptions.RemoveEmptyEntries);
                // Attribute names are compared case-insensitively, and unknown attributes such as
                // Max-Age are ignored. Secure and HttpOnly need no value, but path, domain and
                // expires throw if their value part is missing.
                switch (extrasplit[0].ToLower().Trim())
                {
                    case "path":
                        cookie.Path = extrasplit[1].Trim();
                        break;

                    case "domain":
                        cookie.Domain = extrasplit[1].Trim();
                        break;

                    case "expires":
                        // DateTime.Parse uses the current culture, so the expiry text must be in a
                        // format that culture accepts or this throws.
                        cookie.Expires = DateTime.Parse(extrasplit[1].Trim());
                        break;

                    case "secure":
                        cookie.Secure = true;
                        break;

                    case "httponly":
                        cookie.HttpOnly = true;
                        break;
                }
            }
            return cookie;
        }

        /// <summary>
        /// The initializer calls Add for the query string and then for the form, so a key present
        /// in both keeps both values, query string first: ["k"] returns "q,f".
        /// </summary>
        public static NameValueCollection CombineParameters(HttpRequest req)
        {
            NameValueCollection paramCollection = new NameValueCollection
            {
                req.QueryString,
                req.Form
            };
            return paramCollection;
        }

        public static string GetRequestBaseUrl(HttpRequest req)
        {
            NameValueCollection serverVars = req.ServerVariables;
            string server_port_secure = serverVars["SERVER_PORT_SECURE"];
            string sUrl = "http://";
            if ((server_port_secure != null) && (server_port_secure != "0"))
            {
                sUrl = "https://";
            }
            string server_port = serverVars["SERVER_PORT"];

            if (string.IsNullOrEmpty(server_port) || (server_port == "80" || server_port == "443"))
            {
                server_port = "";
            }
            else
            {
                server_port = ":" + server_port;
            }
            sUrl = sUrl + serverVars["SERVER_NAME"] + server_port + req.ApplicationPath;
            if (!sUrl.EndsWith("/"))
            {
                sUrl = sUrl + '/';
            }
            return sUrl;
        }

        /// <summary>
        /// Emits name=value pairs in the order of keys, or of all keys when none are given.
        /// Requested names missing from parameters are skipped, and the lookup is case-sensitive.
        /// Only values are URL-encoded. Example: a = ["x y", "z"] plus b added with null gives
        /// "a=x+y&amp;a=z&amp;b=".
        /// </summary>
        public static string ConstructQueryString(NameValueCollection parameters, string[] keys = null)
        {
            List<string> items = new List<string>();
            if (keys == null)
            {
                keys = parameters.AllKeys;
            }
            foreach (string name in keys)
            {
                //verify if the key exits 
                if (Array.IndexOf(parameters.AllKeys, name) != -1)
                {
                    string[] values = parameters.GetValues(name);
                    // GetValues can return null for a key added with a null value.
                    if (values != null && values.Length > 0)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            items.Add(string.Format("{0}={1}",name,WebUtility.UrlEncode(values[i])));
                        }
                    }
                    else
                    {
                        items.Add(string.Format("{0}=", name));
                    }
                }
            }

            return string.Join("&", (string[])items.ToArray());
        }

        /// <summary>
        /// Exceptions other than WebException are rethrown by this overload.
        /// </summary>
        public static string GetUrlResponse(string sUrl)
        {
            return GetUrlResponse(sUrl, true);
        }

        /// <summary>
        /// Returns the response body, or an empty string when the request fails. WebExceptions are
        /// logged and not rethrown whatever bThrowError says; only other exceptions honour that
        /// flag. Each call makes a new cookie container, so cookies set before a redirect are not
        /// sent to the next hop.
        /// </summary>
        public static string GetUrlResponse(string sUrl, bool bThrowError, int redirectCount = 0)
        {
            string sResponse = string.Empty;
            CookieContainer cookieJar = new CookieContainer();
            
            bool IsNewProxy = Obridor.Shared.Config.App.Config.Security.IsNewProxy;

            try
            {

                logger.Info("Attempting: " + sUrl);
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(sUrl);


                if (IsNewProxy)
        {
                    string user = Config.App.Config.Security.ProxyUser;
                    string password = Config.App.Config.Security.ProxyPassword;
                    string domain = Config.App.Config.Security.ProxyDomain;
                    string url = Config.App.Config.Security.ProxyURL;
                    // Proxy setup is delegated to the config's SetRequestProxy, which receives the
                    // request by reference.
                    Config.App.SetRequestProxy(ref myRequest);
                } //https requests done if needed. if we are behind a web proxy we need to add this in.


        myRequest.CookieContainer = cookieJar;
                // GetResponse throws a WebException for error statuses, which sends redirects and
                // errors to the handler below.
                using (StreamReader streamReader = new StreamReader(myRequest.GetResponse().GetResponseStream()))
                {
                    sResponse = streamReader.ReadToEnd();
                    streamReader.Close();
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;

                if (response == null)
                {
                    logger.Error("Problem with web request resulted in no response:", ex);
                }
                else if ((int)response.StatusCode >= 300 && (int)response.StatusCode <= 399 && response.Headers["location"] != null)
                {
                    if (redirectCount < MaximumRedirects)
                    {
                        if (response.Headers["location"].Equals(sUrl, StringComparison.Ordinal))
                        {
                            logger.ErrorFormat("Redirect failed from '{0}' to '{1}' as they are the same URL", sUrl, response.Headers["location"]);
                        }
                        else
                        {
                            logger.InfoFormat("Redirecting from '{0}' to '{1}'", sUrl, response.Headers["location"]);
                            return GetUrlResponse(response.Headers["location"], bThrowError, redirectCount + 1);
                        }
                    }
                    else
                    {
                        logger.ErrorFormat("Redirection failed due to too many redirections ({0})", MaximumRedirects);
                    }
                }
                else
                {
                    logger.Error(string.Format("{0} status encountered when making web request. Response body: {1}", response.StatusCode, response.ToString()));
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception encountered.", ex);
                if (bThrowError)
                {
                    throw ex;
                }
            }
            return sResponse;
        }

        /// <summary>
        /// Unlike the other request methods, this attaches no cookie container and sends nothing;
        /// the caller configures and executes the request.
        /// </summary>
        public static WebRequest CreateWebRequest(string url)
        {
            bool IsNewProxy = Obridor.Shared.Config.App.Config.Security.IsNewProxy;

            var req = WebRequest.Create(url);

            if (IsNewProxy)
            {
                Config.App.SetRequestProxy(ref req);
            } //https requests done if needed. if we are behind a web proxy we need to add this in.

            return req;
        }

        /// <summary>
        /// Probes a URL and returns its HTTP status, using HEAD by default. A failure with no
        /// response maps to InternalServerError. Example: a HEAD answered with 405 is retried once
        /// with GET and a redirect count of 0, so a server that only allows GET still reports 200.
        /// </summary>
        public static HttpStatusCode GetResponseCode(string url, bool useGet, int redirectCount = 0)
        {
            HttpStatusCode result = HttpStatusCode.OK;
            HttpWebRequest request = null;
            CookieContainer cookieJar = new CookieContainer();

            bool IsNewProxy = Obridor.Shared.Config.App.Config.Security.IsNewProxy;

            try
            {
                logger.Info("Attempting: " + url);
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = useGet ? "GET" : "HEAD";

                if (IsNewProxy)
                {
                    string user = Config.App.Config.Security.ProxyUser;
                    string password = Config.App.Config.Security.ProxyPassword;
                    string domain = Config.App.Config.Security.ProxyDomain;
                    string proxyUrl = Config.App.Config.Security.ProxyURL;
                    Config.App.SetRequestProxy(ref request);
                } //https requests done if needed. if we are behind a web proxy we need to add this in.


                request.CookieContainer = cookieJar;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    result = response.StatusCode;
                }
            }
            catch (TimeoutException toEx)
            {
                ErrUtils.LogError(logger, "Webservice request timed out", ErrUtils.LoggerTypeEnum.Fatal, toEx);
                result = HttpStatusCode.InternalServerError;
            }
            catch (System.Net.WebException wEx)
            {
                var response = wEx.Response as HttpWebResponse;

                // Redirects are followed as in GetUrlResponse. When following stops, execution
                // falls through and the 3xx status itself is returned.
                if ((response != null) && ((int)response.StatusCode >= 300 && (int)response.StatusCode <= 399) && response.Headers["location"] != null)
                {
                    if (redirectCount < MaximumRedirects)
                    {
                        if (response.Headers["location"].Equals(url, StringComparison.Ordinal))
                        {
                            logger.ErrorFormat("Redirect failed from '{0}' to '{1}' as they are the same URL", url, response.Headers["location"]);
                        }
                        else
                        {
                            logger.InfoFormat("Redirecting from '{0}' to '{1}'", url, response.Headers["location"]);
                            return GetResponseCode(response.Headers["location"], useGet, redirectCount + 1);
                        }
                    }
                    else
                    {
                        logger.ErrorFormat("Redirection failed due to too many redirections ({0})", MaximumRedirects);
                    }
                }

                // Reaching this handler means request was already assigned; exceptions from
                // WebRequest.Create fall to the general handler instead.
                string sMessage = string.Format("Failure checking webservice using {0}", request.Method);
                ErrUtils.LogError(logger, sMessage, ErrUtils.LoggerTypeEnum.Fatal, wEx);
                if (wEx.Response != null)
                {
                    result = ((HttpWebResponse)(wEx.Response)).StatusCode;
                }
                else
                {
                    result = HttpStatusCode.InternalServerError;
                }
                // The GET retry only happens when the probe itself used HEAD, so a GET probe never
                // loops.
                if ((result == HttpStatusCode.MethodNotAllowed) && (!useGet))
                {
                    result = GetResponseCode(url, true, 0);
                }
            }
            catch (Exception ex)
            {
                ErrUtils.LogError(logger, "Exception encountered checking webservice", ErrUtils.LoggerTypeEnum.Fatal, ex);
                result = HttpStatusCode.InternalServerError;
            }
            return result;
        }

        public static HttpStatusCode GetResponseCode(string url)
        {
            return GetResponseCode(url, false, 0);
        }

        public static HttpStatusCode GetResponseCodeUsingGET(string url)
        {
            return GetResponseCode(url, true, 0);
        }

        /// <summary>
        /// Collapses each run of backslashes into a single forward slash, e.g. a\\b\c becomes
        /// a/b/c; existing forward slashes are untouched.
        /// </summary>
        public static string ChangesSlashes(string url)
        {
            return new Regex(@"\\+").Replace(url, "/");
        }

        /// <summary>
        /// Returns null for a null, unreadable or empty stream. The stream must support Length.
        /// Bytes are read from its current position, so a partly consumed stream yields a shorter
        /// array. Disposing the BinaryReader also closes the passed stream.
        /// </summary>
        public static Byte[] CaptureInputStream(Stream requestStream)
        {
            Byte[] body = null;
            if (requestStream != null && requestStream.CanRead && requestStream.Length > 0)
            {
                var length = (int)requestStream.Length;
                body = new Byte[length];
                using (BinaryReader reader = new BinaryReader(requestStream))
                {
                    body = reader.ReadBytes(length);
                }
            }
            return body;
        }
    }
}
