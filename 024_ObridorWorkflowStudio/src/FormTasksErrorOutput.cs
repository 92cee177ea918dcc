using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Workflow.Studio
{
    /// <summary>
    /// Shows the command run and the output it gave.
    /// </summary>
    public class FormTasksErrorOutput : Form
    {
        public FormTasksErrorOutput(string output)
        {
            Text = "Output";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 400);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(new TextBox { Text = output, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill });
            // Added after the fill text box because WinForms docks the last-added control first,
            // so OK keeps the bottom strip.
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
