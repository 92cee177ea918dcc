// Stand-in for the Task Scheduler editor (TaskPropertiesControl and the task editor dialog of the
// package's editor part): a plain window that shows where a task is registered and its definition
// XML, which may be edited; OK registers the edited definition again.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Win32.TaskScheduler
{
    public class TaskPropertiesControl : UserControl
    {
        private readonly TextBox _text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };
        private readonly Label _label = new Label { Dock = DockStyle.Top, Height = 40 };

        public TaskPropertiesControl()
        {
            Controls.Add(_text);
            Controls.Add(_label);
        }

        public Task Task { get; private set; }

        public void Initialize(Task task)
        {
            Task = task;
            _label.Text = $"{task.Path}\nNext run: {task.NextRunTime}   Last run: {task.LastRunTime}";
            _text.Text = task.Definition.XmlText;
        }

        internal static bool ShowDialog(Task task)
        {
            using (var form = new Form { Text = "Task Properties - " + task.Name, Size = new Size(700, 560), StartPosition = FormStartPosition.CenterParent })
            {
                var tpc = new TaskPropertiesControl { Dock = DockStyle.Fill };
                tpc.Initialize(task);
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.Add(tpc);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK || tpc._text.Text == task.Definition.XmlText) return false;
                TaskDefinition edited = TaskDefinition.FromXml(tpc._text.Text);
                task.Folder.RegisterTaskDefinition(task.Name, edited, TaskCreation.Update, edited.Principal.UserId, null, edited.Principal.LogonType);
                task.Definition = edited;
                return true;
            }
        }
    }
}
