using System;
using System.Windows.Forms;

namespace Obridor.iShareMaps.Studio
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Logging is configured from the app config before any form logs.
            log4net.Config.XmlConfigurator.Configure();
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
