/*
 * Sends HTTP GET or POST requests on a new thread and reports each outcome through the
 * RequestFinished event. The public entry points start a thread that runs the private
 * MakeWebRequest, which builds an HttpWebRequest from the Proxy, RequestHeaders and Timeout
 * properties, writes any POST body and retries failures that happen before the response is
 * requested. Status, description and headers are copied into AsyncWebRequestFinishedArgs, and a
 * 200 OK response also hands over its content length and open response stream. Handlers run on the
 * worker thread, not on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Obridor.Studio.Controls
{
    public class AsyncWebRequest
    {
        public AsyncWebRequest()
        {
            // The value is in seconds: MakeWebRequest multiplies it by 1000, so 30 becomes a 30000
            // ms request timeout.
            Timeout = 30;
        }

        public delegate void AsyncWebRequestFinishedHandler(object sender, AsyncWebRequestFinishedArgs e);

        /// <summary>
        /// Raised on the worker thread started by MakeAsynchWebRequest, not on the thread that
        /// called MakeWebRequest or MakePostWebRequest.
        /// </summary>
        public event AsyncWebRequestFinishedHandler RequestFinished;

        private HttpWebRequest request;
        private const int BUFFER_SIZE = 1024;

        /// <summary>
        /// Used for non-OK and error outcomes, so the content length is reported as 0 and no stream
        /// is passed.
        /// </summary>
        private void RaiseFinishedEvent(HttpStatusCode statusCode, string statusDescription, KeyValuePair<string, string>[] responseHeaders)
        {
            var e = new AsyncWebRequestFinishedArgs(statusCode, statusDescription, 0, responseHeaders, null);
            if (RequestFinished != null)
                RequestFinished(this, e);
        }

        /// <summary>
        /// Used only for a 200 OK response, and the stream is not closed here, so the handler
        /// receives it open.
        /// </summary>
        private void RaiseFinishedEvent(HttpStatusCode statusCode, string statusDescription, KeyValuePair<string, string>[] responseHeaders, long contentLength, Stream responseStream)
        {
            var e = new AsyncWebRequestFinishedArgs(statusCode, statusDescription, contentLength, responseHeaders, responseStream);
            if (RequestFinished != null)
                RequestFinished(this, e);
        }

        private void MakeWebRequest(string url, byte[] data, string method)
        {
            // Trace: if every attempt fails before GetResponse, retryCount goes 3, 2, 1, 0, and
            // only the last failure raises the event before the loop ends. If GetResponse fails on
            // the first attempt, retryCount goes to 2, but retry is already true, so the event is
            // raised and the loop stops.
            int retryCount = 3;
            bool retry = false;
            while (retry == false && retryCount > 0)
            {

                try
                {
                    // A new request is built for each attempt, because an HttpWebRequest cannot be
                    // sent again once its stream or response has been requested.
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = Timeout * 1000;
                    request.Method = method;

                    if (this.Proxy != null)
                        request.Proxy = this.Proxy;

                    if (this.RequestHeaders != null && this.RequestHeaders.Length > 0)
                    {
                        foreach (var header in this.RequestHeaders)
                        {
                            // Keys are matched without regard to case through ToLower. These
                            // headers are set through typed properties, and every other header
                            // goes into Headers.
                            switch (header.Key.ToLower())
                            {
                                case "content-type":
                                    request.ContentType = header.Value;
                                    break;
                                case "content-length":
                                    // A value that cannot be parsed is ignored and the header is
                                    // dropped. The If-Modified-Since case below works the same
                                    // way.
                                    try { request.ContentLength = Convert.ToInt64(header.Value); } catch { }
                                    break;
                                case "ifmodifiedsince":
                                case "if-modified-since":
                                    try { request.IfModifiedSince = Convert.ToDateTime(header.Value); } catch { }
                                    break;
                                case "referer":
                                    request.Referer = header.Value;
                                    break;
                                case "user-agent":
                                    request.UserAgent = header.Value;
                                    break;

                                default:
                                    request.Headers.Add(header.Key, header.Value);
                                    break;
                            }
                        }
                    }

                    // The method comparison is exact and case-sensitive. An empty POST body sends
                    // no content and keeps whatever ContentLength the headers set.
                    if (method.Equals("POST"))
                    {
                        if (data.Length > 0)
                        {
                            request.ContentLength = data.Length;
                            using (var rs = request.GetRequestStream())
                            {
                                rs.Write(data, 0, data.Length);
                                rs.Flush();
                            }
                        }
                    }
                    // This is set before GetResponse, so a failure from here on ends the loop.
                    // Only failures while building or sending are retried, for at most three
                    // attempts. A failure that ends the loop is raised with its status.
                    retry = true;
                    var response = (HttpWebResponse)request.GetResponse();
                    // A non-OK response that GetResponse returns without throwing ends here with
                    // no body stream, and the response is closed at once.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        RaiseFinishedEvent(response.StatusCode, response.StatusDescription, GetHeaderCollection(response.Headers));
                        response.Close();
                        return;
                    }
                    RaiseFinishedEvent(response.StatusCode, response.StatusDescription, GetHeaderCollection(response.Headers), response.ContentLength, response.GetResponseStream());
                }
                catch (Exception ex)
                {
                    retryCount--;
                    if (retry || retryCount == 0)
                    {
                        // An error status comes with its response; an unreachable host or a
                        // timeout has none.
                        var errorResponse = (ex as WebException)?.Response as HttpWebResponse;
                        // With no response, the reported status is ServiceUnavailable with an
                        // empty header array, and ex.Message becomes the description in both
                        // cases.
                        RaiseFinishedEvent(errorResponse?.StatusCode ?? HttpStatusCode.ServiceUnavailable, ex.Message,
                            errorResponse == null ? new KeyValuePair<string, string>[0] : GetHeaderCollection(errorResponse.Headers));
                        errorResponse?.Close();
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Each header name becomes one pair holding the value the collection's indexer returns for
        /// it, in AllKeys order.
        /// </summary>
        KeyValuePair<string, string>[] GetHeaderCollection(WebHeaderCollection headers)
        {

            var headerPairs = new List<KeyValuePair<string, string>>();
            foreach (var headerName in headers.AllKeys)
            {
                headerPairs.Add(new KeyValuePair<string, string>(headerName, headers[headerName]));
            }
            return headerPairs.ToArray();
        }

        private void MakeAsynchWebRequest(string url, byte[] data, string method)
        {

            // The lambda captures the arguments, so the worker uses the url, data and method given
            // at call time. Proxy, RequestHeaders and Timeout are read only when the worker builds
            // each attempt.
            var v = new ThreadStart(() =>
            {
                MakeWebRequest(url, data, method);
            });
            // Each call starts one new thread that nothing waits for or tracks, and the method
            // returns before any request is sent.
            new Thread(v).Start();
            return;
        }

        public void MakeWebRequest(string url)
        {
            // A GET always passes an empty body, because data is written only for POST.
            MakeAsynchWebRequest(url, new byte[0], "GET");
        }

        public void MakePostWebRequest(string url, byte[] data)
        {
            MakeAsynchWebRequest(url, data, "POST");
        }

        private void WebRequestComplete(IAsyncResult result)
        {
            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);
        }

        public IWebProxy Proxy { get; set; }

        public KeyValuePair<string, string>[] RequestHeaders { get; set; }

        public int Timeout { get; set; }

    }
}
