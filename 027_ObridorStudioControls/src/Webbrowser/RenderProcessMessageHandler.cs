/*
 * Records render-process state for the browser: whether the main frame's JavaScript context
 * exists, and the last focused DOM node, in internal fields that other code in the assembly reads.
 */
using CefSharp;

namespace Obridor.Studio.Controls.Webbrowser
{
    public class RenderProcessMessageHandler : IRenderProcessMessageHandler
    {
        internal bool HasContext;
        internal DomNode FocusedNode;

        void IRenderProcessMessageHandler.OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            // Child frames are ignored, so HasContext reflects only the main frame's context.
            if (frame.IsMain)
            {
                HasContext = true;
            }
        }

        void IRenderProcessMessageHandler.OnContextReleased(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
            if (frame.IsMain)
            {
                HasContext = false;
            }
        }

        void IRenderProcessMessageHandler.OnFocusedNodeChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IDomNode node)
        {
            // The cast requires the node to be a DomNode; any other implementation throws
            // InvalidCastException.
            FocusedNode = (DomNode)node;
        }

        void IRenderProcessMessageHandler.OnUncaughtException(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, JavascriptException exception)
        {
        }
    }
}
