using System.Drawing;
using System.Windows.Forms;

namespace Obridor.Workflow.Studio
{
    /// <summary>
    /// The dialog for associating a layer with a job (its caller takes no result from it).
    /// </summary>
    public class FormJobLayersAdd : Form
    {
        public FormJobLayersAdd()
        {
            Text = "Add Layer";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 100);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(new Label { Text = "Layers are associated with a job in the workflow file.", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
