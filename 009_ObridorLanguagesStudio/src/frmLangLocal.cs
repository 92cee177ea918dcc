using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obridor.Languages.Core;
using Obridor.Shared.Core;

namespace Obridor.Languages.Studio
{
    /// <summary>
    /// Key editor of one language: each key with its base text and the language's text. Its UI
    /// sits in gbKeys, Controls[0], which StudioMain moves into its panel.
    /// </summary>
    public class frmLangLocal : FormBase
    {
        private GroupBox gbKeys;
        private DataGridView dgvKeys;
        private Button btnApply;

        private LanguageInstance _lang;
        private bool _filling;

        public frmLangLocal()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            gbKeys = new GroupBox();
            dgvKeys = new DataGridView();
            btnApply = new Button();
            gbKeys.SuspendLayout();
            SuspendLayout();

            dgvKeys.Dock = DockStyle.Fill;
            dgvKeys.AllowUserToAddRows = false;
            dgvKeys.AllowUserToDeleteRows = false;
            dgvKeys.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvKeys.Columns.Add("Key", "Key");
            dgvKeys.Columns.Add("Base", "Base text");
            dgvKeys.Columns.Add("Value", "Text");
            dgvKeys.Columns[0].ReadOnly = true;
            dgvKeys.Columns[1].ReadOnly = true;
            dgvKeys.CellValueChanged += new DataGridViewCellEventHandler(dgvKeys_CellValueChanged);

            btnApply.Dock = DockStyle.Bottom;
            btnApply.Text = "Apply";
            btnApply.Click += new EventHandler(btnApply_Click);

            gbKeys.Dock = DockStyle.Fill;
            gbKeys.Text = "Language keys";
            gbKeys.Controls.Add(dgvKeys);
            gbKeys.Controls.Add(btnApply);

            ClientSize = new System.Drawing.Size(616, 262);
            Controls.Add(gbKeys);
            Name = "frmLangLocal";
            gbKeys.ResumeLayout(false);
            ResumeLayout(false);
        }

        public void Initialise()
        {
            // _lang is cleared so Apply does nothing until a language is shown.
            _lang = null;
            dgvKeys.Rows.Clear();
        }

        /// <summary>
        /// Shows the language of the selected node: ActiveNodeIndex counts the named languages.
        /// </summary>
        public void FillInForm(LanguageDef langDef)
        {
            try
            {
                int index = -1;
                foreach (LanguageInstance lang in langDef.langs)
                {
                    // Only named languages are counted. For example, with langs [unnamed, "fr",
                    // "de"], ActiveNodeIndex 1 picks "de".
                    if (!StringUtils.IsEmpty(lang.Name) && ++index == ActiveNodeIndex) _lang = lang;
                }
                if (_lang == null) return;

                // langs[0] supplies the base text. A key missing there shows an empty base cell.
                Dictionary<string, string> baseValues = langDef.langs[0].Values;
                // While rows are added, CellValueChanged must not mark the node dirty.
                _filling = true;
                foreach (KeyValuePair<string, string> kv in _lang.Values)
                {
                    string baseValue;
                    baseValues.TryGetValue(kv.Key, out baseValue);
                    dgvKeys.Rows.Add(kv.Key, baseValue, kv.Value);
                }
                _filling = false;
                gbKeys.Text = "Language keys: " + _lang.Name;
                notifyTreeFormIsDirty = false;
            }
            catch (Exception e)
            {
                // The flag is reset so that later edits still mark the node dirty.
                _filling = false;
                logger.Error($"{ErrUtils.getCurrentMethodName()}: {e.Message}");
            }
        }

        /// <summary>
        /// Puts the edited texts into the language.
        /// </summary>
        public void btnApply_Click(object sender, EventArgs e)
        {
            if (_lang == null) return;
            // Commits a cell still being edited, so its text is included.
            dgvKeys.EndEdit();
            foreach (DataGridViewRow row in dgvKeys.Rows)
            {
                // An empty cell becomes "", not null.
                _lang.Values[(string)row.Cells[0].Value] = Convert.ToString(row.Cells[2].Value);
            }
        }

        private void dgvKeys_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_filling || tnSelected == null) return;
            notifyTreeFormIsDirty = true;
            Studio.setDirtyTag(tnSelected, true);
        }
    }
}
