using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obridor.iShareMaps.Studio.About
{
    /// <summary>
    /// About box of the Studio and its modules: the module name and the versions of the loaded
    /// Obridor assemblies (Obridor.Shared.Version).
    /// </summary>
    public class About : Form
    {
        private readonly Label lblModule = new Label();
        private readonly TextBox txtVersions = new TextBox();
        private readonly Button btnOK = new Button();

        public About(string moduleName)
        {
            Text = "About " + moduleName;
            ClientSize = new Size(460, 320);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            lblModule.SetBounds(12, 12, 436, 20);
            lblModule.Text = moduleName + " " + Obridor.Shared.Version.Version.Product;

            txtVersions.SetBounds(12, 40, 436, 236);
            txtVersions.Multiline = true;
            txtVersions.ReadOnly = true;
            txtVersions.ScrollBars = ScrollBars.Vertical;
            // Each "\r" in the version text becomes Environment.NewLine, which is the line break
            // the multiline box shows.
            txtVersions.Text = Obridor.Shared.Version.Version.FileVersions.Replace("\r", Environment.NewLine);

            btnOK.SetBounds(373, 286, 75, 23);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            AcceptButton = btnOK;
            // OK is both accept and cancel button, so Enter and Escape both close the box with
            // DialogResult.OK.
            CancelButton = btnOK;

            Controls.AddRange(new Control[] { lblModule, txtVersions, btnOK });
            ActiveControl = btnOK;
        }
    }
}
