using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Obridor.Studio.Controls
{
    /// <summary>
    /// Carries the outcome of one request. For a status other than OK, ContentLength is 0 and
    /// responseStream is null.
    /// </summary>
    public class AsyncWebRequestFinishedArgs : EventArgs
    {
        public AsyncWebRequestFinishedArgs(HttpStatusCode statusCode, string statusDescription, KeyValuePair<string, string>[] responseHeaders)
            : this(statusCode, statusDescription, 0, responseHeaders, null)
        {

        }

        public AsyncWebRequestFinishedArgs(HttpStatusCode statusCode, string statusDescription, long contentLength, KeyValuePair<string, string>[] responseHeaders, Stream responseStream)
        {
            this.StatusCode = statusCode;
            this.StatusDescription = statusDescription;
            this.ContentLength = contentLength;
            this.ResponseHeaders = responseHeaders;
            this.responseStream = responseStream;
        }
        public KeyValuePair<string, string>[] ResponseHeaders { get; private set; }
        public long ContentLength { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public string StatusDescription { get; private set; }
        /// <summary>
        /// When set, this is the live response body. It can be read once, and the handler is
        /// responsible for closing it.
        /// </summary>
        public Stream responseStream { get; private set; }
    }
}
