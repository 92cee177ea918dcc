namespace Obridor.Studio.Controls.Webbrowser.EventHandlers
{
    /// <summary>
    /// One delegate for each browser event, each with its own EventArgs type.
    /// </summary>
    public delegate void ConsoleMessageEventHandler(object sender, ConsoleMessageEventArgs e);
    public delegate void SetTitleEventHandler(object sender, SetTitleEventArgs e);
    public delegate void SetAddressEventHandler(object sender, SetAddressEventArgs e);
    public delegate void CanGoBackEventHandler(object sender, CanGoBackEventArgs e);
    public delegate void CanGoForwardEventHandler(object sender, CanGoForwardEventArgs e);
    public delegate void IsLoadingEventHandler(object sender, IsLoadingEventArgs e);
}
