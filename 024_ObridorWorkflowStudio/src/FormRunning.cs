using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Workflow.Studio
{
    /// <summary>
    /// Shown while a task or job runs (the run shows and hides it); the result follows in a message.
    /// </summary>
    public class FormRunning : Form
    {
        public FormRunning()
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 60);
            Controls.Add(new Label { Text = "Running, please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
