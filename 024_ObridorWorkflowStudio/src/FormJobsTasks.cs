using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obridor.Workflow.Tasks;

namespace Obridor.Workflow.Studio
{
    /// <summary>
    /// Offers the given workflow and additional (DataShare) tasks to add to a job; several may be chosen.
    /// </summary>
    public class FormJobsTasks : Form
    {
        private readonly ListBox lboxTasks = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private string _chosen = string.Empty;

        public FormJobsTasks()
        {
            Text = "Add Tasks";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 300);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(lboxTasks);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            // The choice is kept as the dialog closes, so it can be read after Dispose.
            FormClosing += (s, e) => _chosen = string.Join("~", lboxTasks.SelectedItems.Cast<string>());
        }

        public void Update(TaskCollection tasks, AdditionalTaskCollection additionalTasks)
        {
            lboxTasks.Items.Clear();
            foreach (Task task in tasks) lboxTasks.Items.Add(task.Name);
            foreach (AdditionalTask task in additionalTasks) lboxTasks.Items.Add(task.Name);
        }

        /// <summary>The chosen task names joined by '~'.</summary>
        public string GetTaskNameChosen()
        {
            return _chosen;
        }
    }
}
