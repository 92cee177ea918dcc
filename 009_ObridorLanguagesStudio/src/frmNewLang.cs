using System;
using System.IO;
using System.Windows.Forms;
using Obridor.Languages.Core;
using static Obridor.Shared.Config.App;

namespace Obridor.Languages.Studio
{
    /// <summary>
    /// Asks for a new language's name and its override file (beside the root config by default).
    /// </summary>
    public class frmNewLang : Form
    {
        private readonly LanguageDef _languageDef;
        private readonly TextBox txtName = new TextBox();
        private readonly TextBox txtFile = new TextBox();

        /// <summary>
        /// Both values are trimmed, so a name of only spaces counts as empty.
        /// </summary>
        public string LangName { get { return txtName.Text.Trim(); } }
        public string LangXMLFile { get { return txtFile.Text.Trim(); } }

        public frmNewLang(LanguageDef languageDef)
        {
            _languageDef = languageDef;
            Text = "New language";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 110);
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;

            Label lblName = new Label { Text = "Name", Left = 8, Top = 12, Width = 60 };
            Label lblFile = new Label { Text = "XML file", Left = 8, Top = 42, Width = 60 };
            txtName.SetBounds(72, 8, 336, 20);
            txtFile.SetBounds(72, 38, 336, 20);
            // The file follows the name: "fr" gives fr.xml beside the root config. Retyping the
            // name overwrites a hand-edited path, and an empty name clears it.
            txtName.TextChanged += (s, e) => txtFile.Text = LangName.Length == 0 ? "" :
                Path.Combine(Path.GetDirectoryName(Config.GetRootMapSourcePath()), LangName + ".xml");

            Button btnOK = new Button { Text = "OK", Left = 252, Top = 76, DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Text = "Cancel", Left = 333, Top = 76, DialogResult = DialogResult.Cancel };
            // The button sets DialogResult.OK before Click runs, so resetting it to None keeps the
            // dialog open. An empty name is refused as well.
            btnOK.Click += (s, e) =>
            {
                // A name already in the definition is refused and the dialog stays open.
                if (LangName.Length == 0 || _languageDef.langs.HasLanguageInstance(LangName)) DialogResult = DialogResult.None;
            };
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblName, txtName, lblFile, txtFile, btnOK, btnCancel });
        }
    }
}
