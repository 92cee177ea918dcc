// Stand-in for CefSharp (the Chromium browser engine), which cannot be had here. ChromiumWebBrowser
// is a plain control that keeps the address or HTML it is given, shows the address as text and
// raises the load events in order; it runs no page and no script (scripts answer "not run").
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp
{
    public interface IWebBrowser { }
    public interface IBrowser { }
    public interface IFrame { bool IsMain { get; } }
    public interface IDomNode { }
    public class DomNode : IDomNode { }
    public class JavascriptException { public string Message { get; set; } }

    public interface IRenderProcessMessageHandler
    {
        void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node);
        void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception);
    }

    public enum CefErrorCode { None = 0, Failed = -2, Aborted = -3 }

    public class BrowserSettings
    {
        public BrowserSettings(bool autoDispose) { }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    internal class Frame : IFrame { public bool IsMain => true; }

    public class FrameLoadStartEventArgs : EventArgs { public IFrame Frame { get; } = new Frame(); }
    public class FrameLoadEndEventArgs : EventArgs { public IFrame Frame { get; } = new Frame(); }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading) { CanReload = !isLoading; }
        public bool CanReload { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public IBrowser Browser { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }

    public static class WebBrowserExtensions
    {
        public static void SetMainFrameDocumentContentAsync(this IBrowser browser, string html)
        {
            if (browser is WinForms.ChromiumWebBrowser web)
                web.LoadHtml(html, web.Address);
        }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser, IBrowser
    {
        public ChromiumWebBrowser(string address)
        {
            Address = address;
            BackColor = Color.White;
        }

        public event EventHandler IsBrowserInitializedChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadErrorEventArgs> LoadError;

        public BrowserSettings BrowserSettings { get; set; }
        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }
        public bool IsBrowserInitialized { get; private set; }
        public string Address { get; private set; }
        public string Html { get; private set; }
        /// <summary>
        /// These are fixed at false and Back and Forward do nothing. CefSharp tracks and navigates
        /// the page history.
        /// </summary>
        public bool CanGoBack => false;
        public bool CanGoForward => false;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            IsBrowserInitialized = true;
            IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Load(string url)
        {
            Address = url;
            Html = null;
            RaiseLoad();
        }

        public void LoadHtml(string html, string url)
        {
            Address = url;
            Html = html;
            RaiseLoad();
        }

        private void RaiseLoad()
        {
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs());
            RenderProcessMessageHandler?.OnContextCreated(this, this, new Frame());
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs());
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
            Invalidate();
        }

        public void ShowDevTools() { }
        public void Back() { }
        public void Forward() { }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false)
        {
            // Never runs the script and always reports failure. CefSharp evaluates it in the page.
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No browser engine: script not run" });
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawString("No browser engine (stand-in): " + Address, Font, Brushes.Gray, 4, 4);
        }
    }
}
