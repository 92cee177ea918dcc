/*
 * Shows a language definition for editing and hands add and remove requests to whoever hosts the
 * form. FillInForm keeps a reference to the LanguageDef it is given, lists its language names and
 * shows its XML file path; SaveToLang writes the text box back into that same object. The Add and
 * Remove buttons change no data: they raise AddLanguage or RemoveLanguage, and the subscriber
 * shows any dialog and reloads. Browse fills the text box from a file dialog and shortens paths
 * under the application start folder. FillInForm needs a non-null definition before SaveToLang can
 * store anything.
 */
using System;
using System.Windows.Forms;
using Obridor.Languages.Core;
using Obridor.Shared.Config;
using Obridor.Shared.Core;

namespace Obridor.Languages.Studio
{
    /// <summary>
    /// Summary description for FrmLangDef.
    /// </summary>
    public class frmLangDef : FormBase
    {
        /// <summary>
        /// Signature of AddLanguage; the button handler raises it with a null EventArgs.
        /// </summary>
        public delegate void AddLanguageHandler(object sender, EventArgs e);
        /// <summary>
        /// Signature of RemoveLanguage; the event args carry the name of the language selected in
        /// the list.
        /// </summary>
        public delegate void RemoveLanguageHandler(object sender, RemoveLanguageEventArgs e);

        private GroupBox gbLangXMLFiles;
        private Button btnAdd;
        private Button btnRemove;
        private ListBox lbLangList;
        private TextBox txtLanguageXMLFile;
        private Button btnBrowse;
        private Button btnEdit;
        private OpenFileDialog openFileDialog1;

        /// <summary>
        /// Set only by FillInForm, and shared with the caller, so SaveToLang changes the caller's
        /// object directly.
        /// </summary>
        LanguageDef _languageDef = null;

        public event AddLanguageHandler AddLanguage;
        public event RemoveLanguageHandler RemoveLanguage;

        /// <summary>
        /// Chains to the other constructor with an empty type string.
        /// </summary>
        public frmLangDef() : this("")
        {
        }

        public frmLangDef(string type)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent so that the controls exist when it runs.
            Initialise();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbLangXMLFiles = new System.Windows.Forms.GroupBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lbLangList = new System.Windows.Forms.ListBox();
            this.txtLanguageXMLFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.gbLangXMLFiles.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbLangXMLFiles
            // 
            this.gbLangXMLFiles.BackColor = System.Drawing.Color.Transparent;
            this.gbLangXMLFiles.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.gbLangXMLFiles.Controls.Add(this.btnRemove);
            this.gbLangXMLFiles.Controls.Add(this.btnAdd);
            this.gbLangXMLFiles.Controls.Add(this.lbLangList);
            this.gbLangXMLFiles.Controls.Add(this.txtLanguageXMLFile);
            this.gbLangXMLFiles.Controls.Add(this.btnBrowse);
            this.gbLangXMLFiles.Controls.Add(this.btnEdit);
            this.gbLangXMLFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbLangXMLFiles.Location = new System.Drawing.Point(0, 0);
            this.gbLangXMLFiles.Name = "gbLangXMLFiles";
            this.gbLangXMLFiles.Size = new System.Drawing.Size(616, 262);
            this.gbLangXMLFiles.TabIndex = 1;
            this.gbLangXMLFiles.TabStop = false;
            this.gbLangXMLFiles.Text = "Languages";
            // 
            // btnRemove
            // 
            this.btnRemove.BackColor = System.Drawing.SystemColors.Control;
            this.btnRemove.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnRemove.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRemove.Location = new System.Drawing.Point(8, 128);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 2;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.OnRemoveClicked);
            // 
            // btnAdd
            // 
            this.btnAdd.BackColor = System.Drawing.SystemColors.Control;
            this.btnAdd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnAdd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAdd.Location = new System.Drawing.Point(8, 96);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "Add...";
            this.btnAdd.Click += new System.EventHandler(this.OnAddClicked);
            // 
            // lbLangList
            // 
            this.lbLangList.BackColor = System.Drawing.SystemColors.Window;
            this.lbLangList.Location = new System.Drawing.Point(88, 24);
            this.lbLangList.Name = "lbLangList";
            this.lbLangList.Size = new System.Drawing.Size(104, 69);
            this.lbLangList.Sorted = true;
            this.lbLangList.TabIndex = 0;
            // 
            // txtLanguageXMLFile
            // 
            this.txtLanguageXMLFile.BackColor = System.Drawing.SystemColors.Control;
            this.txtLanguageXMLFile.Location = new System.Drawing.Point(200, 24);
            this.txtLanguageXMLFile.Name = "txtLanguageXMLFile";
            this.txtLanguageXMLFile.Size = new System.Drawing.Size(361, 20);
            this.txtLanguageXMLFile.TabIndex = 3;
            this.txtLanguageXMLFile.Text = "";
            // 
            // btnBrowse
            // 
            this.btnBrowse.BackColor = System.Drawing.SystemColors.Control;
            this.btnBrowse.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnBrowse.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBrowse.Location = new System.Drawing.Point(568, 24);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(24, 20);
            this.btnBrowse.TabIndex = 5;
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new System.EventHandler(this.OnBrowseClicked);
            // 
            // btnEdit
            // 
            this.btnEdit.BackColor = System.Drawing.SystemColors.Control;
            this.btnEdit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnEdit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnEdit.Location = new System.Drawing.Point(8, 24);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.TabIndex = 4;
            this.btnEdit.Text = "Edit";
            this.btnEdit.Click += new System.EventHandler(this.OnEditClicked);
            // 
            // frmLangDef
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(616, 262);
            this.Controls.Add(this.gbLangXMLFiles);
            this.Name = "frmLangDef";
            this.Text = "frmLangDef";
            this.gbLangXMLFiles.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Initialisation
		
        /// <summary>
        /// Initialisation
        /// </summary>
        public void Initialise()
        {
            try
            {
                
            }
            catch (System.Exception e)
            {
                logger.Error($"{ErrUtils.getCurrentMethodName()}: {e.Message}");
            }
        }
        #endregion

		
		
        /// <summary>
        /// Save from form
        /// </summary>
        public void SaveToLang()
        {
            try
            {
                // With no earlier FillInForm, _languageDef is null and this throws
                // NullReferenceException; the catch below only logs it.
                _languageDef.FALanguageXMLFile = txtLanguageXMLFile.Text; 
            }
            catch (System.Exception e)
            {
                logger.Error($"{ErrUtils.getCurrentMethodName()}: {e.Message}");
            }       
        }
		
		
		
        /// <summary>
        /// Fill in a Language object, if Nothing has been passed, just initialise the 
        /// form and bail out as we don't need to go any further.
        /// </summary>
        /// <param name="langDef">Eg. LanguageDef Object</param>
        public void FillInForm(LanguageDef langDef)
        {
            try
            {
                // A null definition leaves the controls and the stored reference as they were.
                if (langDef != null)
                {
                    _languageDef = langDef;

                    // Clearing first stops repeated fills from adding duplicate names. The list is
                    // Sorted, so names appear alphabetically rather than in langs order.
                    lbLangList.Items.Clear();
                    foreach (LanguageInstance lang in _languageDef.langs)
                    {
                        lbLangList.Items.Add(lang.Name);
                    }

                    if (!StringUtils.IsEmpty(langDef.FALanguageXMLFile))
                    {
                        txtLanguageXMLFile.Text = langDef.FALanguageXMLFile;
                        // Only a non-empty path unlocks the box; the empty branch leaves ReadOnly
                        // unchanged.
                        txtLanguageXMLFile.ReadOnly = false;
                    }
                    else
                    {
                        txtLanguageXMLFile.Text = "";
                    }

                    // Clears the inherited notifyTreeFormIsDirty flag once the controls have been
                    // loaded from the definition.
                    notifyTreeFormIsDirty = false;
                }
            }
            catch (System.Exception e)
            {
                logger.Error($"{ErrUtils.getCurrentMethodName()}: {e.Message}");
            }
        }

        #region Events
        /// <summary>
        /// Edit button clicked - enable the txtLanguageXMLFile control
        /// </summary>
        private void OnEditClicked(object sender, EventArgs e)
        {
            try
            {
                // Only unlocks the box; nothing is saved until SaveToLang runs.
                txtLanguageXMLFile.ReadOnly = false;
            }
            catch (System.Exception ex)
            {
                logger.Error($"{ErrUtils.getCurrentMethodName()}: {ex.Message}");
            }
        }

        /// <summary>
        /// Add clicked  
        /// </summary>
        private void OnAddClicked(object sender, EventArgs e)
        {
            try
            {
                //This lets the parent object handle it which will launch the dialog
                //and subsequently call Reload
                if (AddLanguage != null)
                    AddLanguage(this, null);
            }
            catch (System.Exception ex)
            {
                logger.Error($"{ErrUtils.getCurrentMethodName()}: {ex.Message}");
            }
        }

        /// <summary>
        /// Remove clicked
        /// </summary>
        private void OnRemoveClicked(object sender, EventArgs e)
        {
            try
            {
                // With no selection nothing is raised, so a click on an empty list does nothing.
                if (lbLangList.SelectedItem != null)
                {
                    // The cast holds because FillInForm adds only the string lang.Name values.
                    string deleteItem = (string)lbLangList.SelectedItem;

                    //This lets the parent object handle it which will launch the dialog
                    //and subsequently call Reload
                    if (RemoveLanguage != null)
                        RemoveLanguage(this, new RemoveLanguageEventArgs(deleteItem));
                }
            }
            catch (System.Exception ex)
            {
                logger.Error($"{ErrUtils.getCurrentMethodName()}: {ex.Message}");
            }
        }

        /// <summary>
        /// Browse clicked
        /// </summary>
        private void OnBrowseClicked(object sender, EventArgs e)
        {
            try
            {
                // The application start folder with a separator appended; it serves as the
                // dialog's start folder and as the prefix that is stripped below.
                string filePath = FileUtils.NormalizePath(Application.StartupPath + System.IO.Path.DirectorySeparatorChar);

                openFileDialog1.InitialDirectory = filePath;
                openFileDialog1.Filter = "Mapping files (*.csv)|*.csv|All files (*.*)|*.*";
                openFileDialog1.FilterIndex = 3;
                openFileDialog1.RestoreDirectory = false;

                DialogResult res = openFileDialog1.ShowDialog();
                if (res.Equals(DialogResult.OK))
                {
                    string file = openFileDialog1.FileName;
                    // Case-insensitive prefix test. If filePath is C:\App\ and the chosen file is
                    // C:\App\lang\en.xml, Substring(filePath.Length - 1) keeps the separator and
                    // gives \lang\en.xml, which becomes /lang/en.xml.
                    if ((file.ToLower().StartsWith(filePath.ToLower()))
                        && (file.Substring(0, filePath.Length).ToLower() == filePath.ToLower()))
                    {
                        //Remove the iShareMapsApp bit it's the relative path we want
                        file = file.Substring(filePath.Length - 1).Replace(@"\", "/");
                    }

                    // A file outside the start folder is stored as its full path, unchanged.
                    txtLanguageXMLFile.Text = file;
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
