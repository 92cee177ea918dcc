using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.ConfigureDBConn
{
    /// <summary>
    /// Shows the failing command and its error output in a read-only text box.
    /// </summary>
    public class ErrorOutput : Form
    {
        public ErrorOutput(string output)
        {
            Text = "Error Output";
            Size = new Size(640, 400);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = output });
        }
    }
}
