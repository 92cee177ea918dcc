using System.Windows.Forms;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// MessageBox.Show for the suite's windows and libraries. Where no display can be had (a console
    /// run on a machine without a desktop) the text goes to the log and the console instead, and the
    /// first button's answer comes back, so a library call never stops on a window nobody sees.
    /// </summary>
    public static class AutoMessageBox
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Obridor.Shared.Core");

        public static DialogResult Show(string text) { return Show(null, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(string text, string caption) { return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) { return Show(null, text, caption, buttons, MessageBoxIcon.None); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return Show(null, text, caption, buttons, icon); }
        public static DialogResult Show(IWin32Window owner, string text) { return Show(owner, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(IWin32Window owner, string text, string caption) { return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) { return Show(owner, text, caption, buttons, MessageBoxIcon.None); }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (HasDisplay)
                return owner == null ? MessageBox.Show(text, caption, buttons, icon) : MessageBox.Show(owner, text, caption, buttons, icon);
            log.Info(caption + ": " + text);
            System.Console.WriteLine(caption + ": " + text);
            switch (buttons)
            {
                case MessageBoxButtons.YesNo:
                case MessageBoxButtons.YesNoCancel: return DialogResult.Yes;
                case MessageBoxButtons.AbortRetryIgnore: return DialogResult.Abort;
                case MessageBoxButtons.RetryCancel: return DialogResult.Retry;
                default: return DialogResult.OK;
            }
        }

        private static bool HasDisplay
        {
            get
            {
                if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
                    return !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("DISPLAY"));
                return System.Environment.UserInteractive;
            }
        }
    }
}
