using Obridor.Studio.Helpers;
using CefSharp;
using CefSharp.WinForms;
using log4net;
using System;
using System.Drawing;
using System.Windows.Forms;
using Obridor.Studio.Controls.Webbrowser.EventHandlers;
using System.Threading.Tasks;

namespace Obridor.Studio.Controls.Webbrowser {
    public partial class Webbrowser : UserControl {
        private ChromiumWebBrowser web_view;
        private readonly RenderProcessMessageHandler renderHandler = new RenderProcessMessageHandler();
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Webbrowser");

        public bool IsLoading = false;
        public bool MainFrameLoaded = false;
        public event EventHandler BrowserReady;
        public DomNode FocusedNode {
            get {
                return renderHandler.FocusedNode;
            }
        }

        public bool HasContext {
            get {
                return this.InvokeIfRequiredReturn(() => renderHandler.HasContext);
            }
        }

        public Webbrowser() {
            InitializeComponent();
        }

        #region Component Events
        public event ConsoleMessageEventHandler OnConsoleMessage;
        public event SetTitleEventHandler OnSetTitle;
        public event SetAddressEventHandler OnSetAddress;
        public event CanGoBackEventHandler OnCanGoBack;
        public event CanGoForwardEventHandler OnCanGoForward;
        public event IsLoadingEventHandler OnIsLoading;
        #endregion

        #region Component Events
        public void DisplayOutput(string output) {
            OnConsoleMessage?.Invoke(this, new ConsoleMessageEventArgs(output));
        }

        public void SetAddress(string address) {
            OnSetAddress?.Invoke(this, new SetAddressEventArgs(address));
        }

        public void SetCanGoBack(bool can_go_back) {
            OnCanGoBack?.Invoke(this, new CanGoBackEventArgs(can_go_back));
        }

        public void SetCanGoForward(bool can_go_forward) {
            OnCanGoForward?.Invoke(this, new CanGoForwardEventArgs(can_go_forward));
        }

        public  void SetIsLoading(bool is_loading) {
            IsLoading = is_loading;
            if (is_loading) {
                ShowOverlay();
            }
            else {
                HideOverlay();
            }
            OnIsLoading?.Invoke(this, new IsLoadingEventArgs(is_loading));
        }

        public void SetTitle(string title) {
            OnSetTitle?.Invoke(this, new SetTitleEventArgs(title));
        }

        /// <summary>
        /// Must run before NavigateTo, LoadHtml, Back, Forward, ShowDevTools or the script methods,
        /// which all use web_view.
        /// </summary>
        public void AttachTo(Control ctrl) {
            web_view = new ChromiumWebBrowser("") {
                BrowserSettings = new BrowserSettings(false),
                Dock = DockStyle.Fill
            };
            web_view.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;
            web_view.LoadingStateChanged += OnLoadingStateChanged;
            web_view.FrameLoadEnd += OnFrameLoadEnd;
            web_view.FrameLoadStart += OnFrameLoadStart;
            web_view.LoadError += OnBrowserLoadError;

            web_view.RenderProcessMessageHandler = renderHandler;

            ctrl.Controls.Add(web_view);
            web_view.BringToFront();

            overlay.Dock = DockStyle.Fill;
            overlay.Hide();
            // Adding the overlay to ctrl takes it out of this control, since a control has one
            // parent. It is added after web_view and hidden, so ShowOverlay must bring it to the
            // front to cover the browser.
            ctrl.Controls.Add(overlay);
        }

        private void OnBrowserLoadError(object sender, LoadErrorEventArgs e) {
            if (e.ErrorCode == CefErrorCode.Aborted) { // don't show navigation aborts
                return;
            }

            // The URL and error text are HTML-encoded so they display as text rather than markup.
            var errorHtml = string.Format("<html><body><h2>Failed to load URL {0} with error {1} ({2}).</h2></body></html>",
                                          System.Net.WebUtility.HtmlEncode(e.FailedUrl),
                                          System.Net.WebUtility.HtmlEncode(e.ErrorText),
                                          e.ErrorCode);

            e.Browser.SetMainFrameDocumentContentAsync(errorHtml);
        }

        private void OnFrameLoadStart(object sender, FrameLoadStartEventArgs args) {
            // Only the main frame changes MainFrameLoaded; subframe loads are ignored.
            if (args.Frame.IsMain) {
                // reset the frame loaded flag on start
                this.InvokeIfRequired(() => {
                    MainFrameLoaded = false;
                });
            }
        }
        private void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs args) {
            if (args.Frame.IsMain) {
                this.InvokeIfRequired(() => {
                    MainFrameLoaded = true;
                });
            }
        }

        private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs args) {
            this.InvokeIfRequired(() => {
                // CEF raises this off the UI thread. The page counts as loading while it cannot be
                // reloaded, and the overlay and IsLoading follow that.
                SetIsLoading(!args.CanReload);
            });
        }

        private void OnIsBrowserInitializedChanged(object sender, EventArgs e) {
            logger.Debug(string.Format("IsBrowserInitializedChanged: {0}", web_view.IsBrowserInitialized));
            // Raised on every change of the flag, not only when it becomes true.
            OnBrowserReady();
        }

        public void OnBrowserReady() {
            BrowserReady?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// Creates the window handles of the form and this control without showing either.
        /// </summary>
        public void Present(Form form) {
            // Reading Handle creates the handle even while the control is not visible.
            if (!form.IsHandleCreated) {
                var formHandle = form.Handle;
            }
            if (!this.IsHandleCreated) {
                var ownHandle = this.Handle;
            }
        }

        public void NavigateTo(string url) {
            web_view.Load(url);
        }

        public void ShowDevTools() {
            web_view.ShowDevTools();
        }

        public void Back() {
            if (web_view.CanGoBack)
                web_view.Back();
        }

        public void Forward() {
            if (web_view.CanGoForward)
                web_view.Forward();
        }
        #endregion
        #region Overlay
        public void ShowOverlay() {
            // Alpha 64 of 255 gives a black tint at about 25% opacity over the page.
            overlay.BackColor = Color.FromArgb(64, 0, 0, 0);
            overlay.BringToFront();
            overlay.Show();
        }

        public void HideOverlay() {
            overlay.SendToBack();
            overlay.Hide();
        }
        #endregion

        #region Content Loading
        /// <summary>
        /// The url becomes the page's address.
        /// </summary>
        public void LoadHtml(string html, string url = "http://webbrowser/") {
            web_view.LoadHtml(html, url);
        }
        #endregion

        #region Javascript
        public Task RunScriptAsync(string javascript) {
            // Doubled braces are literal, so "a()" becomes "(function(){a()})();". Variables the
            // script declares stay local to that function.
            var js = $"(function(){{{javascript}}})();"; // immediately execute the function

            // A null timeout means the call waits as long as the script runs.
            return web_view.EvaluateScriptAsync(js, timeout: null);
        }

        // https://github.com/cefsharp/CefSharp/issues/976
        public async Task<JavascriptResponse> RunScriptWithReturnAsync(string javascript) {
            logger.Debug("RunScriptWithReturnAsync in");
            // ConfigureAwait(false) lets the logging after the await run off the UI thread.
            var response = await web_view.EvaluateScriptAsync(javascript, timeout: null, useImmediatelyInvokedFuncExpression: true).ConfigureAwait(false);
            logger.Debug("RunScriptWithReturnAsync out");
            return response;
        }
        #endregion
    }
}
