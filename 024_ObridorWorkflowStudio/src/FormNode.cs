using System.Drawing;
using System.Windows.Forms;
using static Obridor.Shared.Config.App;

namespace Obridor.Workflow.Studio
{
    /// <summary>
    /// The page of the Workflow, Connections, Tasks and Jobs nodes: a hint text and, on the
    /// Workflow node, the job report e-mail and the Python settings.
    /// </summary>
    public class FormNode : WorkflowForm
    {
        private readonly PictureBox pictureBox4 = new PictureBox { Location = new Point(8, 8), Size = new Size(32, 32) };
        private readonly Label lblText = new Label { Location = new Point(48, 12), Size = new Size(580, 32) };
        private readonly GroupBox grpOptions = new GroupBox { Text = "Job report e-mail and Python", Location = new Point(8, 54), Size = new Size(620, 200) };
        private readonly TextBox txtFrom = new TextBox();
        private readonly TextBox txtTo = new TextBox();
        private readonly TextBox txtCC = new TextBox();
        private readonly TextBox txtSMTP = new TextBox();
        private readonly TextBox txtSubject = new TextBox();
        private readonly TextBox txtPythonPath = new TextBox();

        public FormNode()
        {
            Text = "Workflow";
            ClientSize = new Size(644, 300);
            Controls.Add(pictureBox4);
            Controls.Add(lblText);
            Controls.Add(grpOptions);
            // Rows are 28 px apart from y = 22 inside the group. The last row is at 162, within
            // its 200 px height.
            int y = 22;
            foreach (var (label, box) in new[] { ("From:", txtFrom), ("To:", txtTo), ("CC:", txtCC), ("SMTP server:", txtSMTP), ("Subject:", txtSubject), ("Python path:", txtPythonPath) })
            {
                grpOptions.Controls.Add(new Label { Text = label, Location = new Point(8, y + 3), Size = new Size(96, 16) });
                box.Location = new Point(110, y);
                box.Size = new Size(400, 20);
                grpOptions.Controls.Add(box);
                y += 28;
            }
            // Called here so the boxes show the configured settings from the start.
            Initialize();
        }

        /// <summary>
        /// These return the text as typed. Nothing here writes it back to the configuration.
        /// </summary>
        public string sFrom => txtFrom.Text;
        public string sTo => txtTo.Text;
        public string sCC => txtCC.Text;
        public string sSMTP => txtSMTP.Text;
        public string sSubject => txtSubject.Text;
        public string sPythonPath => txtPythonPath.Text;

        public void DisplayOptions(bool show)
        {
            // The group is hidden on nodes other than Workflow, which show only the hint text.
            grpOptions.Visible = show;
        }

        /// <summary>Shows the settings as the configuration holds them.</summary>
        public override void Initialize()
        {
            txtFrom.Text = Config.Workflow.Email.From;
            txtTo.Text = Config.Workflow.Email.To;
            txtCC.Text = Config.Workflow.Email.CC;
            // The SMTP host comes from the shared e-mail server setting, not from the workflow's
            // e-mail section.
            txtSMTP.Text = Config.EmailServer.Host;
            txtSubject.Text = Config.Workflow.Email.Subject;
            txtPythonPath.Text = Config.External.PythonPath;
        }

        public void FillInForm(string text, Image image)
        {
            lblText.Text = text;
            pictureBox4.Image = image;
        }
    }
}
