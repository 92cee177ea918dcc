namespace Obridor.Studio.Controls.ScintillaSldEditor
{
    using Obridor.Shared.Core;
    using ScintillaNET;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using System.Xml.XPath;
    using System.Xml.Xsl;

    public partial class SldEditor : UserControl
    {
        #region Fields

        private SldSnippet.TypeEnum _GeometryType;
        /// <summary>
        /// Only six-digit hex colours inside a CssParameter match, so other colour forms cannot be
        /// changed with the colour picker.
        /// </summary>
        private Regex hexRegex = new Regex("<CssParameter name=\"(?<name>[^\"]*)\">\\s*(?<colour>#[0-9abcdefABCDEF]{6})\\s*</CssParameter>");
        private Regex wknRegex = new Regex("<WellKnownName>\\s*(?<wellknownname>[^<]*)</WellKnownName>");
        /// <summary>
        /// Captures the name attribute of any CssParameter that directly follows a tag; this is
        /// what the name picker replaces.
        /// </summary>
        private Regex nameRegex = new Regex("<(?<type>[^>]*)>\\s*<CssParameter name=\"(?<name>[^\"]*)\">");
        private Dictionary<SldSnippet.TypeEnum, string> _DefaultSnippets = new Dictionary<SldSnippet.TypeEnum, string>();
        private Color _PreviousColour = Color.Black;
        private string _CurrentText = "";
        private List<string> _WellKnownNames = new List<string>();
        private string _SnippetDefinitionPath = "";
        private string _ScintillaDefinitionsPath = "";
        private List<Error> _Errors = new List<Error>();

        #endregion Fields

        #region Constructors

        public SldEditor()
        {
            InitializeComponent();

            // ListView.Clear removes columns as well as items, so this rebuilds the four columns
            // in code, replacing those the designer added.
            ClearErrors();

            // This 10 pt font is set on every XML lexer style below, overriding the 9 pt sizes
            // from the designer.
            System.Drawing.Font font = new System.Drawing.Font("Courier New", 10f, FontStyle.Regular);

            scintilla1.Lexing.Lexer = Lexer.Xml;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.DOCUMENT_DEFAULT"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.DOCUMENT_DEFAULT"]].ForeColor = Color.Black;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.TAG"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.TAG"]].ForeColor = Color.DarkBlue;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.ATTRIBUTE"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.ATTRIBUTE"]].ForeColor = Color.Fuchsia;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.SINGLESTRING"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.SINGLESTRING"]].ForeColor = Color.Blue;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.DOUBLESTRING"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.DOUBLESTRING"]].ForeColor = Color.Blue;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.COMMENT"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.COMMENT"]].ForeColor = Color.Green;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.CDATA"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.CDATA"]].ForeColor = Color.Gray;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.VALUE"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.VALUE"]].ForeColor = Color.Black;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.XMLSTART"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.XMLSTART"]].ForeColor = Color.Blue;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.XMLEND"]].Font = font;
            scintilla1.Styles[this.scintilla1.Lexing.StyleNameMap["HTML.XMLEND"]].ForeColor = Color.Blue;
            scintilla1.TextInserted += new System.EventHandler<ScintillaNET.TextModifiedEventArgs>(this.scintilla1_TextInserted);
            scintilla1.TextDeleted += new System.EventHandler<ScintillaNET.TextModifiedEventArgs>(this.scintilla1_TextDeleted);

            tmrValidTimer.Tick += new System.EventHandler(this.scintilla1_TextChanged_Tick);
            tmrValidTimer.Interval = 1000; /* wait a second after the text has changed before
                                             * revalidating. This stops excessive revalidation when
                                             * you've just inserted some very minor changes. */
        }

        #endregion Constructors

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            string executingDirectory = ScintillaDefinitionsPath;
            // The narrow margin stays when no definitions path is set, and the early return below
            // also skips enabling the editor.
            scintilla1.Margins[0].Width = 20;

            if (string.IsNullOrEmpty(executingDirectory))
            {
                return;
            }

            if (!Path.IsPathRooted(executingDirectory))
            {
                executingDirectory = Path.Combine(System.Windows.Forms.Application.StartupPath, executingDirectory);
            }

            if (!executingDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                executingDirectory = $"{executingDirectory}{Path.DirectorySeparatorChar}";
            }

            try
            {
                // A configuration failure is only written to the console; the editor is still
                // enabled afterwards.
                scintilla1.Margins[0].Width = 40;
                scintilla1.Caret.HighlightCurrentLine = true;
                scintilla1.ConfigurationManager.Language = "xml";
                scintilla1.ConfigurationManager.Configure();
                scintilla1.Indentation.SmartIndentType = SmartIndent.Simple;
            }
            catch
            {
                Console.Write("Scintilla configuration exception");
            }

            Enabled = true;
        }

        #region SLD Snippets

        /// <summary>
        /// Reads one snippet per XML file under the snippet folder and builds the snippet menu from
        /// the folder structure. Files that fail to read, or lack a name or code, are skipped.
        /// </summary>
        private List<SldSnippet> PopulateSldSnippets()
        {
            List<SldSnippet> snippets = new List<SldSnippet>();

            if (string.IsNullOrEmpty(_SnippetDefinitionPath))
            {
                return snippets;
            }

            // Path.Combine returns the second path unchanged when it is rooted, so an absolute
            // folder also works.
            string fullPath = Path.Combine(Application.StartupPath, _SnippetDefinitionPath);

            if (!Directory.Exists(fullPath))
            {
                return snippets;
            }

            // Get all xml files in the directory and get snippets from
            // them. The classification is made up from the directory names.
            string[] files = Directory.GetFiles(fullPath, "*.xml", SearchOption.AllDirectories);

            if (files.Length == 0)
            {
                return snippets;
            }

            foreach (string file in files)
            {
                try
                {
                    // The last element is the file name; only the directory parts before it become
                    // classifications.
                    var classification = file.Replace(fullPath, "").Split('\\');
                    XPathDocument doc = null;
                    using (var reader = new StreamReader(file))
                    {
                        doc = new XPathDocument(reader);
                    }

                    XPathNavigator nav = doc.CreateNavigator();

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(nav.NameTable);
                    // The prefix is bound to the root element's own namespace, so the query
                    // follows whatever namespace the file uses.
                    nsmgr.AddNamespace("obridor", nav.SelectSingleNode("*").NamespaceURI);
                    XPathNodeIterator iterator = nav.Select("/obridor:sldSnippet/obridor:snippet", nsmgr);
                    // Only the first snippet element in a file is read.
                    if (iterator.MoveNext())
                    {
                        string name = string.IsNullOrEmpty(iterator.Current.GetAttribute("name", ""))
                                                                     ? ""
                                                                     : iterator.Current.GetAttribute("name", "");
                        // A missing description or code element leaves SelectSingleNode returning
                        // null, and reading Value then throws; the empty catch turns that into
                        // skipping the file.
                        string description = iterator.Current.SelectSingleNode("obridor:description", nsmgr).Value;
                        string code = iterator.Current.SelectSingleNode("obridor:code", nsmgr).Value;
                        // Only a default attribute equal to "true", in any letter case, marks a
                        // default snippet.
                        bool defaultSnippet = string.IsNullOrEmpty(iterator.Current.GetAttribute("default", ""))
                                                                             ? false :
                                                                                     iterator.Current.GetAttribute("default", "").Equals("true", System.StringComparison.OrdinalIgnoreCase)
                                                                                     ? true : false;

                        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(code))
                        {
                            continue;
                        }

                        SldSnippet snippet = new SldSnippet(name, description, code, defaultSnippet);

                        if (classification.Length > 1)
                        {
                            for (int i = 0; i < classification.Length - 1; i++)
                            {
                                snippet.AddClassification(classification[i]);
                            }
                        }

                        snippets.Add(snippet);

                        // The first default snippet read for a type wins, and later ones of the
                        // same type are ignored.
                        if (snippet.DefaultSnippet && !_DefaultSnippets.ContainsKey(snippet.Type))
                        {
                            _DefaultSnippets.Add(snippet.Type, snippet.Code);
                        }
                    }
                }
                catch
                {
                }
            }
            foreach (SldSnippet snippet in snippets)
            {
                string snippetPath = "";
                ToolStripItemCollection collection = lstSnippets.DropDownItems;
                ToolStripMenuItem thisItem = new ToolStripMenuItem();
                thisItem.Text = snippet.Name;
                thisItem.Tag = snippet;
                thisItem.Click += new System.EventHandler(this.Snippet_Click);
                thisItem.ToolTipText = snippet.Description;

                // See if we need to add the classification
                if (snippet.Classifications.Length > 0)
                {
                    for (int i = 0; i < snippet.Classifications.Length; i++)
                    {
                        // Submenu names are the full path so far, such as "/Point/Basic".
                        // ContainsKey on the current level therefore finds a folder an earlier
                        // snippet already created, and its submenu is reused.
                        snippetPath = string.Format("{0}/{1}", snippetPath, snippet.Classifications[i]);
                        if (collection.ContainsKey(snippetPath))
                        {
                            collection = ((ToolStripMenuItem)collection[snippetPath]).DropDownItems;
                            continue;
                        }

                        ToolStripMenuItem item = new ToolStripMenuItem();
                        item.Name = snippetPath;
                        item.Text = snippet.Classifications[i];
                        collection.Add(item);
                        collection = item.DropDownItems;
                    }
                }

                if (string.IsNullOrEmpty(snippetPath))
                {
                    // Snippets without classification go straight into the top-level menu.
                    thisItem.Name = snippet.Name;
                }
                else
                {
                    thisItem.Name = string.Format("{0}/{1}", snippetPath, snippet.Name);
                }

                collection.Add(thisItem);
            }

            return snippets;
        }

        private bool IsSLDADefaultSnippet()
        {
            foreach (var type in _DefaultSnippets.Keys)
            {
                if (PrettyPrintXML(_DefaultSnippets[type]).Equals(this.scintilla1.Text, System.StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Formats an XML fragment that may have several top-level elements. It is wrapped in an
        /// SLD element so it parses as one document, indented, and then stripped of the wrapper and
        /// of the indentation the wrapper added. Text that does not parse comes back trimmed, with
        /// only those strips applied.
        /// </summary>
        public string PrettyPrintXML(string xml)
        {
            MemoryStream ms = new MemoryStream();
            XmlTextWriter wr = new XmlTextWriter(ms, Encoding.Unicode);
            XmlDocument doc = new XmlDocument();
            string result = "";

            xml = xml.Trim();

            try
            {
                if (!xml.StartsWith("<sld>", System.StringComparison.OrdinalIgnoreCase))
                {
                    xml = string.Format("<SLD>{0}</SLD>", xml);
                }

                doc.LoadXml(xml);
                wr.Formatting = Formatting.Indented;

                doc.WriteContentTo(wr);
                wr.Flush();
                ms.Flush();

                StreamReader sr = new StreamReader(ms);

                sr.BaseStream.Seek(0, SeekOrigin.Begin);

                result = sr.ReadToEnd();
                sr.Dispose();
            }
            catch
            {
                result = xml;
            }

            ms.Dispose();

            // An empty fragment is written as a self-closed wrapper, which means there is no
            // content.
            if (result.Equals("<sld />", System.StringComparison.OrdinalIgnoreCase))
            {
                result = "";
            }

            // Strip off the SLD element from the result
            result = Regex.Replace(result, "^\\<SLD\\>", "", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, "\\</SLD\\>$", "", RegexOptions.IgnoreCase);
            result = result.Trim("\r\n".ToCharArray());

            // The indent of the first line is taken as common to every line. Example: "
            // <Rule>\r\n    <Name/>\r\n  </Rule>" gives stripCount 2 and "<Rule>\r\n
            // <Name/>\r\n</Rule>\r\n". Lines no longer than stripCount are kept whole.
            if (result.StartsWith("\t") || result.StartsWith(" "))
            {
                string trimmed = result.TrimStart("\t ".ToCharArray());
                int stripCount = result.Length - trimmed.Length;

                if (stripCount > 0)
                {
                    StringBuilder sb = new StringBuilder();

                    using (System.IO.StringReader reader = new System.IO.StringReader(result))
                    {
                        var s = reader.ReadLine();
                        while (s != null)
                        {
                            if (s.Length > stripCount)
                            {
                                sb.AppendLine(s.Substring(stripCount));
                            }
                            else
                            {
                                sb.AppendLine(s);
                            }
                            s = reader.ReadLine();
                        }
                    }

                    result = sb.ToString();
                }
            }

            // Namespace declarations are removed last, after formatting.
            return XmlUtils.RemoveAllNamespaceDeclarations(result);
        }

        private void Snippet_Click(object sender, System.EventArgs e)
        {
            // Make sure sender and tag are of the right type
            if (!(sender is ToolStripMenuItem))
            {
                return;
            }
            if (!(((ToolStripMenuItem)sender).Tag is SldSnippet))
            {
                return;
            }

            // Insert the snippet
            string snippet = ((SldSnippet)((ToolStripMenuItem)sender).Tag).Code;
            // Selection.Length is held in selEnd. The selected range is removed first and the
            // snippet is inserted where it began. Example: "abcdef" with start 2 and length 2
            // becomes "abef", and the snippet goes in at 2.
            int selStart = scintilla1.Selection.Start;
            int selEnd = scintilla1.Selection.Length;
            string updatedText = this.scintilla1.Text;

            if (selEnd > 0)
            {
                updatedText = string.Format("{0}{1}",
                                            updatedText.Substring(0, selStart),
                                            updatedText.Substring(selStart + selEnd, updatedText.Length - (selStart + selEnd)));
            }

            // Replacing Text rewrites the whole document, after which the caret returns to the
            // insertion point.
            this.scintilla1.Text = updatedText.Insert(selStart, snippet);
            scintilla1.Selection.Start = selStart;
        }

        #endregion SLD Snippets


        #region Toolbar

        private void btnFormatSLD_Click(object sender, EventArgs e)
        {
            if (!IsSLDValid())
            {
                AutoMessageBox.Show(this, "Unable to format the SLD as it's not valid. Please fix the issue and try again.",
                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // Reading Text and writing it back re-wraps, reparses and re-indents each Rule,
                // which is what does the formatting. It also empties the undo history.
                this.Text = this.Text;
            }
        }

        #region Undo

        private void btnUndo_Click(object sender, System.EventArgs e)
        {
            if (!scintilla1.UndoRedo.CanUndo)
            {
                return;
            }

            scintilla1.UndoRedo.Undo();
        }

        #endregion Undo

        #region Redo

        private void btnRedo_Click(object sender, System.EventArgs e)
        {
            if (!scintilla1.UndoRedo.CanRedo)
            {
                return;
            }

            scintilla1.UndoRedo.Redo();
        }

        #endregion Redo

        #region Cut

        private void cutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Cut();
        }

        private void btnCut_Click(object sender, System.EventArgs e)
        {
            Cut();
        }

        private void Cut()
        {
            if (!scintilla1.Clipboard.CanCut)
            {
                return;
            }

            scintilla1.Clipboard.Cut();
        }

        #endregion Cut

        #region Copy

        private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Copy();
        }

        private void btnCopy_Click(object sender, System.EventArgs e)
        {
            Copy();
        }

        private void Copy()
        {
            if (!scintilla1.Clipboard.CanCopy)
            {
                return;
            }

            scintilla1.Clipboard.Copy();
        }

        #endregion Copy

        #region Paste

        private void pasteToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Paste();
        }

        private void btnPaste_Click(object sender, System.EventArgs e)
        {
            Paste();
        }

        private void Paste()
        {
            if (!scintilla1.Clipboard.CanPaste)
            {
                return;
            }

            scintilla1.Clipboard.Paste();
        }

        #endregion Paste

        #region Select All

        private void selectAllToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            scintilla1.Selection.SelectAll();
        }


        #endregion Select All

        #endregion Toolbar

        private void txtSLD_KeyDown(Object sender, KeyEventArgs e)
        {
            // Check for select all
            if (e.Control && e.KeyCode == Keys.A)
            {
                scintilla1.Selection.SelectAll();
            }
        }

        private void scintilla1_Validating(object sender, CancelEventArgs e)
        {
            // An empty editor is not validated, so the error list keeps what the last validation
            // left.
            if (string.IsNullOrEmpty(this.scintilla1.Text))
            {
                return;
            }

            this.IsSLDValid();
        }

        private void scintilla1_KeyDown(object sender, KeyEventArgs e)
        {
            // Swallow ctrl + space
            if (e.Control && e.KeyCode == Keys.Space)
            {
                e.SuppressKeyPress = true;
                return;
            }

            // Edit any colours or WellKnownNames
            if (e.Control && e.KeyCode == Keys.Return)
            {
                // Ctrl+Enter, Ctrl+left click and the Ctrl+E menu shortcut all lead to Edit.
                Edit();
            }
        }

        private void scintilla1_TextDeleted(object sender, ScintillaNET.TextModifiedEventArgs e)
        {
            // We don't want to do anything as the user types - that's really inefficient
            // so use a timer to just wait a second for them to stop typing before
            // checking the text
            this.scintilla_TextChanged();
        }


        private void scintilla1_TextInserted(object sender, ScintillaNET.TextModifiedEventArgs e)
        {
            // We don't want to do anything as the user types - that's really inefficient
            // so use a timer to just wait a second for them to stop typing before
            // checking the text
            this.scintilla_TextChanged();
        }


        /// <summary>
        /// This routine just resets the timer so that the text isn't updated too frequently
        /// as the use types. When the timer is allowed to complete the text_Changed_Tick event
        /// is fired. For more details see scintilla1_TextChanged_Tick.
        /// </summary>
        private void scintilla_TextChanged()
        {
            // We don't want to do anything as the user types - that's really inefficient
            // so use a timer to just wait a second for them to stop typing before
            // checking the text
            if (this.tmrValidTimer.Enabled)
            {
                this.tmrValidTimer.Enabled = false;
            }
            // Switching the timer off and on restarts its interval, so the tick comes one second
            // after the last edit. Example: edits at 0, 400 and 900 ms give a single tick at about
            // 1900 ms.
            this.tmrValidTimer.Enabled = true;
        }


        /// <summary>
        /// We need a bit of delay between the user typing stopping and text
        /// 'compiling' to save excessive recompilations and the associated UI
        /// grief.
        ///
        /// This event handler gets fired after the timer runs out.
        /// </summary>
        /// <param name="myObject"></param>
        /// <param name="myEventArgs"></param>
        private void scintilla1_TextChanged_Tick(object myObject, EventArgs myEventArgs)
        {
            // Repeated logic because if you shunt around the tick timer you could waste time
            // and get stuck seeing a UI that's not really happening
            if (this.tmrValidTimer.Enabled)
            {
                // A Windows Forms timer repeats, so stopping it here makes each burst of edits
                // produce one validation.
                this.tmrValidTimer.Enabled = false;
            }

            // Setting scintilla1.Text from code also fires TextInserted or TextDeleted and so ends
            // up here. IgnoreChanges is the way to load text without validation or SldTextChanged.
            if (IgnoreChanges)
            {
                return;
            }

            // Check SLD is valid - this provides visual feedback to the user.
            this.IsSLDValid();

            // And update anyone who cares with the bumph about being prodded
            if (this.SldTextChanged != null)
            {
                this.SldTextChanged(this, new System.EventArgs());
            }
        }


        private void scintilla1_MouseClick(object sender, MouseEventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control && e.Button == MouseButtons.Left)
            {
                Edit();
            }
        }
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            editToolStripMenuItem.Enabled = EditAvailable();
            cutToolStripMenuItem.Enabled = scintilla1.Clipboard.CanCut;
            copyToolStripMenuItem.Enabled = scintilla1.Clipboard.CanCopy;
            pasteToolStripMenuItem.Enabled = scintilla1.Clipboard.CanPaste;
        }

        private void editToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Edit();
        }

        /// <summary>
        /// Tests the same patterns in the same order as Edit, so the Edit menu item is enabled
        /// exactly when Edit would act.
        /// </summary>
        private bool EditAvailable()
        {
            int pos = scintilla1.Caret.Position;
            var hexMatches = hexRegex.Matches(this.scintilla1.Text);
            if (hexMatches.Count > 0)
            {
                foreach (Match match in hexMatches)
                {
                    // Bounds are inclusive at both ends, so a caret just after the last character
                    // still counts. Example: a colour at index 40 with length 7 matches caret
                    // positions 40 to 47.
                    if (pos >= match.Groups["colour"].Index &&
                        pos <= match.Groups["colour"].Index + match.Groups["colour"].Length)
                    {
                        return true;
                    }
                }
            }

            hexMatches = wknRegex.Matches(this.scintilla1.Text);
            if (hexMatches.Count > 0)
            {
                foreach (Match match in hexMatches)
                {
                    if (pos >= match.Groups["wellknownname"].Index &&
                        pos <= match.Groups["wellknownname"].Index + match.Groups["wellknownname"].Length)
                    {
                        return true;
                    }
                }
            }

            hexMatches = nameRegex.Matches(this.scintilla1.Text);
            if (hexMatches.Count > 0)
            {
                foreach (Match match in hexMatches)
                {
                    if (pos >= match.Groups["name"].Index &&
                        pos <= match.Groups["name"].Index + match.Groups["name"].Length)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads extra WellKnownName values from sldwellknownnames.xml in the definitions folder.
        /// The list is never cleared, so setting the path again adds only names not already
        /// present. Read errors are swallowed, and names read before the error are kept.
        /// </summary>
        private void PopulateWellKnownNames()
        {
            if (string.IsNullOrEmpty(ScintillaDefinitionsPath))
            {
                return;
            }

            string fullPath = Path.Combine(Application.StartupPath, ScintillaDefinitionsPath);

            if (!Directory.Exists(fullPath))
            {
                return;
            }

            string file = Path.Combine(fullPath, "sldwellknownnames.xml");

            if (!File.Exists(file))
            {
                return;
            }

            try
            {
                XPathDocument doc = null;
                using (var reader = new StreamReader(file))
                {
                    doc = new XPathDocument(reader);
                }

                XPathNavigator nav = doc.CreateNavigator();

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(nav.NameTable);
                nsmgr.AddNamespace("obridor", nav.SelectSingleNode("*").NamespaceURI);
                XPathNodeIterator iterator = nav.Select("/obridor:WellKnownNames/obridor:WellKnownName", nsmgr);
                while (iterator.MoveNext())
                {
                    if (!_WellKnownNames.Contains(iterator.Current.Value))
                    {
                        _WellKnownNames.Add(iterator.Current.Value);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The first pattern whose value contains the caret wins: colours, then WellKnownName text,
        /// then CssParameter names.
        /// </summary>
        private void Edit()
        {
            int pos = scintilla1.Caret.Position;
            var hexMatches = hexRegex.Matches(this.scintilla1.Text);
            if (hexMatches.Count > 0)
            {
                foreach (Match match in hexMatches)
                {
                    if (match.Success &&
                        pos >= match.Groups["colour"].Index &&
                        pos <= match.Groups["colour"].Index + match.Groups["colour"].Length)
                    {
                        // Alpha is fixed at 255, and the three hex pairs give red, green and blue.
                        EditColour(match.Groups["colour"].Index,
                                    match.Groups["colour"].Length,
                                    System.Drawing.Color.FromArgb(
                                                                    255,
                                                                    int.Parse(
                                                                            match.Groups["colour"].Value.Substring(1, 2),
                                                                            System.Globalization.NumberStyles.HexNumber),
                                                                    int.Parse(
                                                                            match.Groups["colour"].Value.Substring(3, 2),
                                                                            System.Globalization.NumberStyles.HexNumber),
                                                                    int.Parse(
                                                                            match.Groups["colour"].Value.Substring(5, 2),
                                                                            System.Globalization.NumberStyles.HexNumber)));
                        return;
                    }
                }
            }

            hexMatches = wknRegex.Matches(this.scintilla1.Text);
            if (hexMatches.Count > 0)
            {
                foreach (Match match in hexMatches)
                {
                    if (match.Success &&
                        pos >= match.Groups["wellknownname"].Index &&
                        pos <= match.Groups["wellknownname"].Index + match.Groups["wellknownname"].Length)
                    {
                        EditWellKnownName(match.Groups["wellknownname"].Index,
                                            match.Groups["wellknownname"].Length,
                                            this.scintilla1.Text.Substring(
                                                match.Groups["wellknownname"].Index,
                                                match.Groups["wellknownname"].Length));
                        return;
                    }
                }
            }

            hexMatches = nameRegex.Matches(this.scintilla1.Text);
            if (hexMatches.Count > 0)
            {
                foreach (Match match in hexMatches)
                {
                    if (pos >= match.Groups["name"].Index &&
                        pos <= match.Groups["name"].Index + match.Groups["name"].Length)
                    {
                        EditCssParameterName(match.Groups["name"].Index,
                                             match.Groups["name"].Length,
                                             this.scintilla1.Text.Substring(match.Groups["name"].Index, match.Groups["name"].Length));
                    }
                }
            }
        }

        private void EditCssParameterName(int start, int length, string currentName)
        {
            string[] parameterNames = new string[]
                                    {
                                        "dasharray",
                                        "dashoffset",
                                        "fill",
                                        "linecap",
                                        "linejoin",
                                        "opacity",
                                        "stroke",
                                        "width"
                                    };
            scintilla1.AutoComplete.List = new List<string>(parameterNames);

            // Selecting the current value makes the accepted entry replace it; see
            // scintilla1_AutoCompleteAccepted.
            scintilla1.Selection.Start = start;
            scintilla1.Selection.Length = length;
            scintilla1.AutoComplete.DropRestOfWord = true;
            scintilla1.AutoComplete.Show();
        }

        private void EditWellKnownName(int start, int length, string currentWellKnownName)
        {
            string[] wellKnownNames = new string[]
                                    {
                                        "square",
                                        "circle",
                                        "triangle",
                                        "cross",
                                        "X"
                                    };
            scintilla1.AutoComplete.List = new List<string>(wellKnownNames);
            // Names from sldwellknownnames.xml join the built-in five and the list is sorted. A
            // name present in both lists appears twice.
            scintilla1.AutoComplete.List.AddRange(_WellKnownNames);
            scintilla1.AutoComplete.List.Sort();

            scintilla1.Selection.Start = start;
            scintilla1.Selection.Length = length;
            scintilla1.AutoComplete.DropRestOfWord = true;
            scintilla1.AutoComplete.Show();
        }

        private void scintilla1_AutoCompleteAccepted(object sender, AutoCompleteAcceptedEventArgs e)
        {
            // The accepted text replaces the selection here, and cancelling stops the control from
            // inserting it a second time.
            scintilla1.Selection.Text = e.Text;
            e.Cancel = true;
        }

        private void EditColour(int start, int length, System.Drawing.Color currentColour)
        {
            using (ColorDialog colourDialog = new ColorDialog())
            {
                colourDialog.Color = currentColour;
                colourDialog.AllowFullOpen = true;
                colourDialog.AnyColor = true;
                colourDialog.FullOpen = true;
                if (colourDialog.ShowDialog() == DialogResult.OK)
                {
                    Color newColour = colourDialog.Color;
                    // Written back as lowercase #rrggbb. Example: R 255, G 128, B 0 gives
                    // "#ff8000".
                    string newColourText = $"#{ newColour.R.ToString("X2") }{ newColour.G.ToString("X2") }{ newColour.B.ToString("X2") }".ToLower();
                    // This sets the Scintilla text, not this.Text, so no wrapping or reformatting
                    // happens and the timer revalidates a second later.
                    string newText = $"{ this.scintilla1.Text.Substring(0, start) }{ newColourText }{ this.scintilla1.Text.Substring(start + length) }";
                    this.scintilla1.Text = newText;
                }
            }
        }

        /// <summary>
        /// Validates the current editor text. SldValid, the Validating event and the timer tick all
        /// come through here, and each call clears earlier errors first.
        /// </summary>
        private bool IsSLDValid()
        {
            // Just check the text is valid xml when added to the relevant framework
            ClearErrors();

            bool result = true;
            string wrappedUpValue = scintilla1.Text;

            // Check for Rules and wrap if they exist
            if (scintilla1.Text.Trim().StartsWith("<Rule>"))
            {
                wrappedUpValue = string.Format("<FeatureTypeStyle>{0}</FeatureTypeStyle>", wrappedUpValue);
            }

            var xml = string.Format(@"<?xml version=""1.0"" encoding=""ISO-8859-1""?>
				<StyledLayerDescriptor version=""1.0.0"" 
					xsi:schemaLocation=""http://www.opengis.net/sld StyledLayerDescriptor.xsd"" 
					xmlns=""http://www.opengis.net/sld"" 
					xmlns:ogc=""http://www.opengis.net/ogc"" 
					xmlns:xlink=""http://www.w3.org/1999/xlink"" 
					xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
				  <NamedLayer>
					<Name>Text example</Name>
					<UserStyle>
					<Title>Test example</Title>
					  {0}
					</UserStyle>
				  </NamedLayer>
				</StyledLayerDescriptor>",
                                    scintilla1.Text);

            try
            {
                // Check the thing is at least valid XML
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
            }
            catch (XmlException ex)
            {
                AddError(new Error(ex));
                result = false;
            }
            catch (Exception ex)
            {
                AddError(new Error(ex));
                result = false;
            }

            return result;
        }

        private bool IsSLDValid(string sld)
        {
            bool result = true;
            string sldAllSchema = EmbeddedResources.GetEmbeddedString(Assembly.GetExecutingAssembly(),
                                                                "Obridor.Studio.Controls.ScintillaSldEditor.Xsd.sldAll.xsd");

            XmlSchemaSet schemaSet = new XmlSchemaSet()
            {
                XmlResolver = new ResourceXmlResolver(Assembly.GetExecutingAssembly(), "Obridor.Studio.Controls.ScintillaSldEditor.Xsd")
            };

            // Disable UPA Check to allow XLINK to be globally defined
            schemaSet.CompilationSettings.EnableUpaCheck = false;

            XmlReaderSettings settings = new XmlReaderSettings
            {
                ValidationType = ValidationType.Schema,
                Schemas = schemaSet
            };
            schemaSet.ValidationEventHandler += settings_ValidationEventHandler;

            using (StringReader reader = new StringReader(sldAllSchema))
            {
                using (XmlReader xmlReader = XmlReader.Create(reader))
                {
                    try
                    {
                        settings.Schemas.Add(null, xmlReader);
                    }
                    catch (Exception ex)
                    {
                        AddError(new Error(ex));
                        result = false;
                    }
                }
            }

            // A schema that fails to load stops here, before compiling or reading the document.
            if (!result)
            {
                return false;
            }

            try
            {
                settings.Schemas.Compile();
            }
            catch (Exception ex)
            {
                AddError(new Error(ex));
                result = false;
            }

            if (!result)
            {
                return false;
            }

            settings.ValidationType = ValidationType.Schema;
            // With this handler attached, schema problems in the document are reported through it
            // rather than thrown. They reach the error list without changing the value this method
            // returns; only exceptions set it to false.
            settings.ValidationEventHandler += this.settings_ValidationEventHandler;

            // Get all namespace and prefix pairs as these need to be explicitly
            // added as XmlReaderSettings chokes on the namespace prefixes for
            // obvious reasons.
            var namespaceMatches = Regex.Matches(sld, @"\s?xmlns:(?<prefix>[^=]+)=""(?<namespace>[^""]+)""", RegexOptions.IgnoreCase);
            var namespaceList = new Dictionary<string, string>();

            // As we can't be sure which one of these is correct all possible
            // 1.1 namespaces should be added anyway. Add it regardless below
            // so that this is done.
            namespaceList.Add("ogc", "http://www.opengis.net/ogc");

            foreach (Match match in namespaceMatches)
            {
                string prefix = match.Groups["prefix"].Value;
                string ns = match.Groups["namespace"].Value;

                if (!namespaceList.Keys.Contains(prefix))
                {
                    namespaceList.Add(prefix, ns);
                }
            }

            // Strip out all the namespace definition lines from the source, as
            // they choke the parser too. This relies on the fact that we have
            // just created a namespace list.
            for (int i = namespaceMatches.Count - 1; i >= 0; i--)
            {
                // Declarations are cut out from the last match back to the first, so each earlier
                // match's Index still points at the same text after a later one is removed.
                // Example: with matches at 10 and 50, removing the one at 50 first leaves 10
                // valid.
                sld = $"{sld.Substring(0, namespaceMatches[i].Index)}{sld.Substring(namespaceMatches[i].Index + namespaceMatches[i].Length)}";
            }

            using (StringReader sr = new StringReader(sld))
            {
                try
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
                    int nsscount = 0;

                    foreach (string prefix in namespaceList.Keys)
                    {
                        // The first prefix goes into the current scope and each later one into a
                        // newly pushed scope. Lookups also see outer scopes, so every prefix stays
                        // resolvable.
                        if (nsscount++ > 0)
                        {
                            nsmgr.PushScope();
                        }

                        nsmgr.AddNamespace(prefix, namespaceList[prefix]);
                    }

                    // The stripped prefixes come back through the parser context. Prefixed element
                    // names therefore still resolve, although their declarations are no longer in
                    // the text.
                    XmlParserContext xpc = new XmlParserContext(null, nsmgr, null, XmlSpace.None);

                    using (XmlReader xr = XmlReader.Create(sr, settings, xpc))
                    {
                        try
                        {
                            while (xr.Read())
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            AddError(new Error(ex));
                            result = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddError(new Error(ex));
                    result = false;
                }
            }

            return result;
        }



        void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            AddError(new Error(e));
        }

        private string GetDefaultSLD(SldSnippet.TypeEnum type)
        {
            if (!_DefaultSnippets.ContainsKey(type))
            {
                // A type with no default snippet gives an empty string.
                return "";
            }

            return _DefaultSnippets[type];
        }

        #endregion Methods

        #region Properties

        public string SnippetDefinitionPath
        {
            get
            {
                return _SnippetDefinitionPath;
            }
            set
            {
                _SnippetDefinitionPath = value;
                // Setting the path reads the folder and adds menu items immediately.
                this.PopulateSldSnippets();
            }
        }

        public SldSnippet.TypeEnum GeometryType
        {
            get
            {
                return _GeometryType;
            }
            set
            {
                _GeometryType = value;
            }
        }

        public bool SldValid
        {
            get
            {
                // Every read revalidates and refills the error list.
                return this.IsSLDValid();
            }
        }

        /// <summary>
        /// Hides Control.Enabled. Only the editor and toolbar change state, so the error list stays
        /// usable, and the grey background marks the disabled state.
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return this.scintilla1.Enabled;
            }
            set
            {
                this.scintilla1.Enabled = value;
                this.toolStrip1.Enabled = value;

                if (value)
                {
                    this.scintilla1.BackColor = Color.White;
                }
                else
                {
                    this.scintilla1.BackColor = Color.Gray;
                }
            }
        }

        /// <summary>
        /// Hides Control.Text. Code holding the editor as a Control or UserControl reaches the base
        /// property, not this wrapping and reformatting.
        /// </summary>
        public new string Text
        {
            get
            {
                // Reading Text has a side effect: a parse failure adds an entry to the error list
                // and raises SldErrorOccurred.
                if (string.IsNullOrEmpty(this.scintilla1.Text))
                {
                    return string.Empty;
                }

                string docString = this.scintilla1.Text;

                // Editor text is a list of Rule elements, so it is wrapped back into a single
                // FeatureTypeStyle root.
                if (!docString.StartsWith("<FeatureTypeStyle"))
                {
                    docString = $"<FeatureTypeStyle>{ docString }</FeatureTypeStyle>";
                }

                // Have to add the OGC Namespace. This is not ideal but the SLD specification 1.0 XSD
                // doesn't allow the user to specify the namespace in the Filter element.
                docString = XmlUtils.AddNamespaceToElement(docString, "TextSymbolizer", "ogc", "http://www.opengis.net/ogc");

                // Output from SldEditor is formatted so we just need to parse it.
                try
                {
                    XDocument xdoc = XDocument.Parse(docString);
                    // XDocument.ToString re-indents the document and writes no XML declaration.
                    return xdoc.ToString();
                }
                catch (Exception ex)
                {
                    AddError(new Error(ex));
                    // On failure the wrapped but unparsed string is returned, so callers still get
                    // the FeatureTypeStyle root.
                    return docString;
                }
            }
            set
            {
                string cleanValue = value;
                // A bare symbolizer fragment is wrapped in FeatureTypeStyle and Rule, and a
                // fragment starting with Rule only in FeatureTypeStyle; leading whitespace is
                // ignored for this test. Example: "<PointSymbolizer/>" becomes
                // "<FeatureTypeStyle><Rule><PointSymbolizer/></Rule></FeatureTypeStyle>".
                if (!cleanValue.Trim().StartsWith("<FeatureTypeStyle"))
                {
                    if (!cleanValue.Trim().StartsWith("<Rule"))
                    {
                        cleanValue = $"<FeatureTypeStyle><Rule>{ cleanValue }</Rule></FeatureTypeStyle>";
                    }
                    else
                    {
                        cleanValue = $"<FeatureTypeStyle>{ cleanValue }</FeatureTypeStyle>";
                    }
                }

                XDocument xdoc;
                try
                {
                    // Text that cannot be parsed goes into the editor wrapped but otherwise as
                    // given, without reformatting or validation, and the undo history is still
                    // cleared.
                    xdoc = XDocument.Parse(cleanValue);
                }
                catch (Exception)
                {
                    ////  can't parse the value, just chuck it in there! Probably a snippet.
                    this.scintilla1.Text = cleanValue;
                    scintilla1.UndoRedo.EmptyUndoBuffer();
                    return;
                }

                _CurrentText = "";
                // Destroy any line shifting that XDocument might save us
                IEnumerable<XElement> rules = from l in xdoc.Descendants("Rule") select l;
                StringBuilder sb = new StringBuilder();
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                foreach (XElement el in rules)
                {
                    using (StringWriter sw = new StringWriter(sb))
                    {
                        using (XmlWriter xmlWriter = XmlWriter.Create(sw, settings))
                        {
                            el.Save(xmlWriter);
                        }
                    }
                    _CurrentText = $"{_CurrentText }{ sb.ToString() }{ Environment.NewLine }";
                    sb.Length = 0;
                }

                _CurrentText = XmlUtils.RemoveAllNamespaceDeclarations(_CurrentText);

                // Update the text component
                this.scintilla1.Text = _CurrentText;
                scintilla1.UndoRedo.EmptyUndoBuffer();

                // Validate
                this.IsSLDValid();
            }
        }

        public string ScintillaDefinitionsPath
        {
            get
            {
                return _ScintillaDefinitionsPath;
            }
            set
            {
                _ScintillaDefinitionsPath = value;
                // Setting the path loads the extra WellKnownName values immediately.
                this.PopulateWellKnownNames();
            }
        }

        public bool IgnoreChanges
        {
            get; set;
        }

        #endregion Properties


        #region Error handling

        /// <summary>
        /// Returns a copy, so changes to the array do not reach the control's list.
        /// </summary>
        public Error[] Errors
        {
            get
            {
                return _Errors.ToArray();
            }
        }

        private void ClearErrors()
        {

            lstErrors.Clear();
            _Errors.Clear();
            SetColumn();
            lstErrors.Refresh();
        }

        /// <summary>
        /// Column order matters, because SetColumnWidths sizes Columns[1] as the Message column.
        /// </summary>
        private void SetColumn()
        {
            ColumnHeader severityHeader = new ColumnHeader();
            severityHeader.Text = "Severity";
            severityHeader.Width = 50;
            severityHeader.TextAlign = HorizontalAlignment.Center;
            lstErrors.Columns.Add(severityHeader);

            ColumnHeader messageHeader = new ColumnHeader();
            messageHeader.Text = "Message";
            messageHeader.TextAlign = HorizontalAlignment.Center;
            lstErrors.Columns.Add(messageHeader);

            ColumnHeader lineHeader = new ColumnHeader();
            lineHeader.Text = "Line";
            lineHeader.Width = 50;
            lineHeader.TextAlign = HorizontalAlignment.Center;
            lstErrors.Columns.Add(lineHeader);

            ColumnHeader colHeader = new ColumnHeader();
            colHeader.Text = "Column";
            colHeader.Width = 50;
            colHeader.TextAlign = HorizontalAlignment.Center;
            lstErrors.Columns.Add(colHeader);

            lstErrors.Refresh();
        }

        /// <summary>
        /// Sets the column widths, setting the message column to fit the rest of the control
        /// </summary>
        public void SetColumnWidths()
        {
            int total = lstErrors.Width;
            int used = 0;
            foreach (ColumnHeader column in lstErrors.Columns)
            {
                if (column.Text.Equals("Message", System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                column.Width = 50;
                used += column.Width;
            }

            // Message gets what the fixed columns leave, minus 10. Example: a width of 665 with
            // three 50-pixel columns gives 665 - 10 - 150 = 505.
            lstErrors.Columns[1].Width = total - 10 - used;
        }

        /// <summary>
        /// Each error raises SldErrorOccurred on its own, so one validation can fire it several
        /// times.
        /// </summary>
        public void AddError(Error error)
        {
            _Errors.Add(error);
            this.UpdateErrorMessages();

            if (this.SldErrorOccurred != null)
            {
                this.SldErrorOccurred(this, new SldEditorErrorEventArgs(error));
            }
        }

        private void UpdateErrorMessages()
        {
            // Items are listed in order of error Type.
            lstErrors.Items.Clear();
            foreach (Error error in _Errors.OrderBy(e => e.Type).ToList())
            {
                lstErrors.Items.Add(error.Item);
            }

            SetColumnWidths();
        }

        private void btnImportSLD_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.DefaultExt = ".sld";
                dialog.Filter = "SLD files (*.sld)|*.sld|XML files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.CheckFileExists = true;
                // Display OpenFileDialog by calling ShowDialog method
                DialogResult result = dialog.ShowDialog(this);

                // Test result.
                if (result == DialogResult.Cancel)
                {
                    return;
                }

                var sld = SldEditor.ImportSLD(Streams.StreamToString(File.OpenRead(dialog.FileName)));

                if (string.IsNullOrEmpty(sld))
                {
                    AutoMessageBox.Show(this,
                                "Unable to import the SLD, either it is invalid or there are no rules",
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                    return;
                }

                this.Text = sld;
            }
        }

        /// <summary>
        /// Prefixes and namespace declarations are stripped before the stylesheet runs, so it works
        /// on unqualified element names. An empty result means the import failed or found no rules.
        /// </summary>
        public static string ImportSLD(string sld)
        {
            sld = XmlUtils.RemoveAllNamespacePrefixes(sld);
            sld = XmlUtils.RemoveAllNamespaceDeclarations(sld);

            string xslt = EmbeddedResources.GetEmbeddedString(Assembly.GetExecutingAssembly(), "Obridor.Studio.Controls.ScintillaSldEditor.XSL.Import.xsl");
            return XmlUtils.PerformXslTransformation(xslt, sld, "", false, null);
        }


        #endregion Error handling

        #region Events

        public delegate void SldTextChangedHandler(object sender, System.EventArgs e);

        public event SldTextChangedHandler SldTextChanged;

        public delegate void SldEditorErrorHandler(object sender, SldEditorErrorEventArgs e);

        public event SldEditorErrorHandler SldErrorOccurred;

        #endregion Events
    }
}
