namespace Obridor.Shared.Core.XSLTSupportFunctions
{
    /// <summary>Web requests for the XSLT extension functions (XSLTClassLibrary).</summary>
    public static class Web
    {
        /// <summary>The body of the response; an empty string when the request fails or runs past timeout (ms).</summary>
        public static string MakeWebRequest(string url, string postData, int timeout)
        {
            var task = System.Threading.Tasks.Task.Run(() => WebUtils.GetUrlResponse(url, false));
            return task.Wait(timeout) ? task.Result : string.Empty;
        }
    }
}
