namespace Obridor.Studio.Controls.FormWithScrollbars
{
    /// <summary>
    /// A form that shows scroll bars when its controls do not fit (editors hosted inside panels).
    /// </summary>
    public class Form : System.Windows.Forms.Form
    {
        public Form()
        {
            AutoScroll = true;
        }
    }
}
