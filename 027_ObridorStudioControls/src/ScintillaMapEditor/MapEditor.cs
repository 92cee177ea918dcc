/*
 * A Windows Forms control that edits MapServer map files in a Scintilla editor, checks them as the
 * user types and shows help for the tag under the caret. Setting MapFilename loads the text, from
 * the per-file state store or from disk, and sends it through UpdateScintilla.
 * UpdateScintillaPrivate gives the text to the MapFileDefinition, records it in the state store
 * and marks warning and error ranges with indicators. Typing starts a 750 ms one-shot timer that
 * reparses the whole text, and a 250 ms timer follows the caret to show the description. The
 * loading, updating and editing flags stop text the code writes itself from starting another
 * reparse.
 */
using log4net;
using ScintillaNET;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web;
using System.Xml.XPath;
using System.Xml;
using System.Drawing.Design;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
    public partial class MapEditor : UserControl
    {
        /// <summary>
        /// One shared logger for all instances, used when the definition file or a map file cannot
        /// be found or read.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("MapSourceEditor");

        /// <summary>
        /// One-shot debounce timer: ProcessChangedText starts it, and its tick turns it off and
        /// reparses the whole editor text.
        /// </summary>
        private Timer scintillaUpdateTimer = new Timer();
        /// <summary>
        /// Polls the caret every 250 ms so the description pane and the editable-range highlight
        /// follow the cursor.
        /// </summary>
        private Timer scintillaSummaryTimer = new Timer();

        /// <summary>
        /// Holds map text that arrived while definition was null; OnLoad and definition_OnLoad show
        /// it and then clear it.
        /// </summary>
        private string temporaryMapStore = "";
        private MapFileDefinition definition;
        /// <summary>
        /// Keyed by map filename; holds each map's original and current contents and its dirty
        /// state, used by reload, save and file switching.
        /// </summary>
        private MapEditorStateControl mapEditorStateControl = new MapEditorStateControl();

        /// <summary>
        /// Read-once error text from the last failed ValidateCurrentMapFile; the MapError getter
        /// resets it to empty.
        /// </summary>
        private string _MapError = "";
        /// <summary>
        /// Zero-based line of the last validation error, or -1 when none is known; reset to -1 when
        /// read.
        /// </summary>
        private int _MapErrorLine = -1;

        private string _MapServerUrl = "";

        private string _MapServerDefinitionFile = "";

        private string _MapFilename = "";

        /// <summary>
        /// Line number of the caret, recorded by GetSelectedElement before its range checks.
        /// </summary>
        private int scintillaToolTipLine;

        /// <summary>
        /// Range currently drawn with indicator 6, kept so it can be cleared when the caret moves
        /// to another line.
        /// </summary>
        private Range currentEditableRange;
        /// <summary>
        /// True while UpdateScintilla rewrites the editor; both overloads return at once when it is
        /// set, and ProcessChangedText ignores changes.
        /// </summary>
        private bool updating;
        /// <summary>
        /// True while whole map text is being loaded; UpdateScintillaPrivate then assigns the text
        /// straight into the editor.
        /// </summary>
        private bool loading;
        /// <summary>
        /// True while an edit dialog's result is written back, so UpdateScintillaPrivate writes
        /// line by line and typing events are ignored.
        /// </summary>
        private bool editing;
        /// <summary>
        /// Set at the end of OnLoad; from then on, switching MapFilename saves the editor text
        /// under the previous filename.
        /// </summary>
        private bool loaded = false;

        /// <summary>
        /// Last element whose description was shown, so the help pane is not rebuilt while the
        /// caret stays within it.
        /// </summary>
        private DomElement _CurrentElement;

        /// <summary>
        /// Caret position seen on the previous summary tick; an unchanged position skips all work.
        /// </summary>
        private int currentCaretPosition;

        public MapEditor()
        {
            // The definition is created in the constructor so the MapServerUrl and
            // MapServerDefinitionFile setters can pass values to it before OnLoad runs.
            InitializeComponent();

            definition = new MapFileDefinition();


            // All three lists store a DomElement in each item's Tag, so one handler can jump to
            // the element's line for any of them.
            this.lvwWarnings.DoubleClick += ErrorOrWarning_MouseDoubleClick;
            this.lvwErrors.DoubleClick += ErrorOrWarning_MouseDoubleClick;
            this.lvwLayers.DoubleClick += ErrorOrWarning_MouseDoubleClick;
        }

        protected override void OnLoad(EventArgs e)
        {
            // With either path unset, OnLoad returns before any editor event or timer is wired, so
            // the control does not react to typing or the caret.
            if (String.IsNullOrEmpty(ScintillaDefinitionsPath)
                || String.IsNullOrEmpty(MapServerDefinitionFile))
                return;

            string scintillaDefinitionPath = ScintillaDefinitionsPath;
            

            if (String.IsNullOrEmpty(scintillaDefinitionPath))
                return;

            // A relative path is resolved against the application startup folder, and a separator
            // is then added, so "defs" becomes "<startup>/defs/" with the platform separator.
            if (!(Path.IsPathRooted(scintillaDefinitionPath)))
                scintillaDefinitionPath = Path.Combine(Application.StartupPath, scintillaDefinitionPath);

            if (!scintillaDefinitionPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                scintillaDefinitionPath = string.Format("{0}{1}", scintillaDefinitionPath, Path.DirectorySeparatorChar);

            if (Directory.Exists(scintillaDefinitionPath))
            {
                // Snippets become both a nested menu and Scintilla shortcuts; the menu tree is
                // rebuilt from scratch each time.
                List<Snippet> snippets = PopulateSnippets();

                scintilla1.Snippets.List.Clear();
                lstSnippets.DropDownItems.Clear();
                foreach (Snippet snippet in snippets)
                {
                    // Menu keys build up from the classifications: ["Layer","Raster"] gives
                    // "/Layer" and then "/Layer/Raster", and the snippet item is named
                    // "/Layer/Raster/<name>".
                    string cumulativeKey = "";
                    ToolStripItemCollection toolStripMenuItemCollection = lstSnippets.DropDownItems;
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Text = snippet.Name;
                    menuItem.Tag = snippet;
                    menuItem.Click += Snippet_Click;
                    menuItem.ToolTipText = snippet.Description;
                    if (snippet.Classifications.Length != 0)
                    { 
                        for (int i = 0; i < snippet.Classifications.Length; i++)
                        {
                            cumulativeKey = string.Format("{0}/{1}", cumulativeKey, snippet.Classifications[i]);
                            // An existing submenu with the same key is reused, so snippets that
                            // share classifications end up under one submenu.
                            if (toolStripMenuItemCollection.ContainsKey(cumulativeKey))
                                toolStripMenuItemCollection = ((ToolStripMenuItem)toolStripMenuItemCollection[cumulativeKey]).DropDownItems;
                            else
                            {
                                ToolStripMenuItem classificationMenuItem = new ToolStripMenuItem();
                                classificationMenuItem.Name = cumulativeKey;
                                classificationMenuItem.Text = snippet.Classifications[i];
                                toolStripMenuItemCollection.Add(classificationMenuItem);
                                toolStripMenuItemCollection = classificationMenuItem.DropDownItems;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(cumulativeKey))
                        menuItem.Name = snippet.Name;
                    else
                        menuItem.Name = string.Format("{0}/{1}", cumulativeKey, snippet.Name);

                    // A second snippet with the same name at the same menu position is dropped
                    // from both the menu and Scintilla's shortcut list.
                    if (!toolStripMenuItemCollection.ContainsKey(menuItem.Name))
                    {
                        toolStripMenuItemCollection.Add(menuItem);
                        scintilla1.Snippets.List.Add(new ScintillaNET.Snippet(snippet.Shortcut, snippet.Code, snippet.Delimiter, snippet.IsSurroundsWith));
                    }
                    
                }
                
                // The snippet menu is hidden when no snippet loaded.
                if (lstSnippets.DropDownItems.Count == 0)
                    lstSnippets.Visible = false;

                scintilla1.Margins[0].Width = 40;

                scintilla1.Caret.HighlightCurrentLine = true;


                scintilla1.ConfigurationManager.CustomLocation = scintillaDefinitionPath;
                // The Python lexer is used, mapped to the language name "mapserver" so Configure
                // loads the mapserver settings from the custom folder.
                scintilla1.Lexing.Lexer = Lexer.Python;
                scintilla1.Lexing.LexerLanguageMap["mapserver"] = "python";
                scintilla1.ConfigurationManager.Language = "mapserver";
                
                scintilla1.ConfigurationManager.Configure();
                scintilla1.Indentation.SmartIndentType = SmartIndent.Simple;


                

            }

            // Handlers are wired only after the editor is configured, and only once here, so
            // OnLoad must run once.
            scintilla1.MouseClick += this.scintilla1_MouseClick;

            scintillaUpdateTimer.Tick += this.scintillaUpdateTimer_Tick;
            scintilla1.TextInserted += scintilla1_TextInserted;
            scintilla1.TextDeleted += scintilla1_TextDeleted;

            scintillaSummaryTimer.Interval = 250;
            scintillaSummaryTimer.Enabled = true;
            scintillaSummaryTimer.Tick += new EventHandler(scintillaSummaryTimer_Tick);

            // Text queued before load is shown with loading set, which makes
            // UpdateScintillaPrivate assign it into the editor.
            if (!(String.IsNullOrEmpty(temporaryMapStore)))
            {
                string mapString = temporaryMapStore;
                temporaryMapStore = "";
                loading = true;

                UpdateScintilla(mapString);
                loading = false;
            }

            definition.ParseCompleted += new MapFileDefinition.ParseCompletedHandler(definition_ParseCompleted);

            // Keyword set 0 holds tags without parameters, such as block openers; set 1 holds tags
            // that take values; both are lowercased.
            List<string> parentTags = new List<string>();
            MapFileDefinition.Tags.ForEach(t => {
                if (t.Parameters.Count == 0)
                    parentTags.Add(t.Name);
            });
            scintilla1.Lexing.Keywords[0] = string.Join(" ",parentTags.ToArray()).ToLower();

            List<string> valueTags = new List<string>();
            MapFileDefinition.Tags.ForEach(t => {
                if (t.Parameters.Count > 0)
                    valueTags.Add(t.Name);
            });
            scintilla1.Lexing.Keywords[1] = string.Join(" ", valueTags.ToArray()).ToLower();

            List<string> listTags = new List<string>();
            // Keyword set 8 holds the allowed values of every list-type parameter plus the four
            // boolean words, so they get their own style.
            listTags.AddRange(new string[] { "true", "false", "on", "off" });
            MapFileDefinition.Tags.ForEach(t =>
            {
                foreach (TagParameter param in t.Parameters)
                {
                    if (param.Type == TagParameter.TagParameterTypeEnum.List)
                        listTags.AddRange(param.ListTypeValues);
                }
            });
            scintilla1.Lexing.Keywords[8] = string.Join(" ", listTags.ToArray()).ToLower();

            // The lists are filled once here; after that definition_ParseCompleted refreshes them
            // after each parse.
            ShowLayers();
            ShowErrors();
            ShowWarnings();

            loaded = true;
            

            
        }

        /// <summary>
        /// Jumps to the line of the element stored in the first selected item's Tag; it does
        /// nothing with no selection.
        /// </summary>
        private void ErrorOrWarning_MouseDoubleClick(object sender, EventArgs e)
        {
            ListView lvThis = (ListView)sender;

            DomElement element = null;

            if (lvThis.SelectedItems.Count == 0)
                return;

            element = (DomElement)lvThis.SelectedItems[0].Tag;

            GoToElement(element);

        }

        /// <summary>
        /// Raised by the definition after each parse, so the layer, error and warning tabs always
        /// match the latest parse.
        /// </summary>
        private void definition_ParseCompleted(object sender, EventArgs e)
        {
            ShowLayers();
            ShowErrors();
            ShowWarnings();
        }

        /// <summary>
        /// Draws a three-dot grip centred on the splitter bar, with the dots 10 px apart along the
        /// bar and a dark and a light 3×3 ellipse at each point.
        /// </summary>
        private void splitContainer_Paint(object sender, PaintEventArgs e)
        {

            SplitContainer thisContainer = sender as SplitContainer;
            Point[] splitMarkers = new Point[3];

            int width = thisContainer.Width;
            int height = thisContainer.Height;
            int splitDistance = thisContainer.SplitterDistance;
            int splitWidth = thisContainer.SplitterWidth;

            if ((thisContainer.Orientation == Orientation.Horizontal))
            {
                // Horizontal example: width 200, distance 100, splitter width 4 gives a centre of
                // (100,102) and dots at (90,102) and (110,102).
                splitMarkers[0] = new Point(width / 2, splitDistance + (splitWidth / 2));
                splitMarkers[1] = new Point(splitMarkers[0].X - 10, splitMarkers[0].Y);
                splitMarkers[2] = new Point(splitMarkers[0].X + 10, splitMarkers[0].Y);
            }
            else
            {
                splitMarkers[0] = new Point(splitDistance + (splitWidth / 2), height / 2);
                splitMarkers[1] = new Point(splitMarkers[0].X, splitMarkers[0].Y - 10);
                splitMarkers[2] = new Point(splitMarkers[0].X, splitMarkers[0].Y + 10);
            }

            foreach (Point p in splitMarkers)
            {
                p.Offset(-2, -2);
                e.Graphics.FillEllipse(SystemBrushes.ControlDark, new Rectangle(p, new Size(3, 3)));
                p.Offset(1, 1);
                e.Graphics.FillEllipse(SystemBrushes.ControlLight, new Rectangle(p, new Size(3, 3)));
            }

        }

        /// <summary>
        /// Maps the caret's line to the DOMList entry of the same index, since DOMList is indexed
        /// by line number.
        /// </summary>
        private DomElement GetSelectedElement()
        {
            int caretPos = scintilla1.Caret.Position;
            Line line = scintilla1.Lines.FromPosition(caretPos);

            scintillaToolTipLine = line.Number;

            if (definition == null || scintilla1.Lines.Count == 0 || caretPos == -1 || line.Number < 1 || line.Number >= definition.DOMList.Count)
                return null;

            return definition.DOMList[scintillaToolTipLine];
        }

        private void OpenEditDialog()
        {
            //Get the tag details for the current line
            int currentLine = scintilla1.Lines.FromPosition(scintilla1.CurrentPos).Number;
            string lineText = scintilla1.Lines.FromPosition(scintilla1.CurrentPos).Text;

            //Show the tag edit dialog
            DomElement element = currentLine < definition.DOMList.Count ? definition.DOMList[currentLine] : null;

            // Lines without a recognised tag, such as blank, comment or unknown lines, and lines
            // typed after the last parse have no dialog.
            if (element == null || element.Tag == null)
                return;

            bool update = false;
            // The element opens its own dialog owned by this control; only OK writes anything
            // back.
            DialogResult dr = element.Edit(this);
            if (dr == DialogResult.OK)
                update=true;

            if (update)
            {
                // editing makes the rewrite go line by line and stops the TextInserted and
                // TextDeleted events from starting the debounce timer.
                editing = true;
                // The edited element is turned back into text, split into lines and written over
                // the editor starting at its own line.
                List<string> lines = MapFileDefinition.BreakStringIntoLines(definition.ConvertDomToText(element));
                UpdateScintilla(currentLine, lines);
                editing = false;
            }

        }

        private void scintilla1_TextInserted(object sender, TextModifiedEventArgs e)
        {
            // Insertions and deletions share one path into the debounce timer.
            ProcessChangedText(e);


        }

        /// <summary>
        /// Ctrl+Enter and Ctrl+S run their commands and still pass through to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Enter | Keys.Control:
                    OpenEditDialog();
                    break;
                case Keys.Space | Keys.Control:
                    // Returning false marks Ctrl+Space as not a command key, so it goes on to the
                    // editor as a normal key press.
                    return false;
                case Keys.S | Keys.Control:
                    btnSaveMap_Click(this, new EventArgs());
                    break;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void scintilla1_MouseClick(object sender, MouseEventArgs e)
        {
            // Only Ctrl plus a left click opens the dialog, for the line the caret is on.
            if (ModifierKeys == Keys.Control && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                OpenEditDialog();
            }
        }

        private void scintilla1_TextDeleted(object sender, TextModifiedEventArgs e)
        {
            ProcessChangedText(e);
        }

        private void scintillaUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Turning the timer off first makes it fire once per burst of changes; the next change
            // starts it again.
            scintillaUpdateTimer.Enabled = false;
            UpdateScintilla(scintilla1.Text);
        }

        void scintillaSummaryTimer_Tick(object sender, EventArgs e)
        {
            
            // The caret is polled rather than tracked by events; nothing is done unless it moved
            // since the last tick.
            int caretPos = this.scintilla1.Caret.Position;

            if (caretPos == currentCaretPosition)
                return;

            currentCaretPosition = caretPos;

            DomElement element = GetSelectedElement();

            if ((!ReferenceEquals((System.Object)currentEditableRange, null)))
            {
                // The old editable highlight is cleared before any early return, so it never stays
                // on a line the caret has left.
                currentEditableRange.ClearIndicator(6);
            }

            if ((ReferenceEquals((System.Object)element, null)))
            {
                // With no element under the caret, the help pane is emptied.
                wbrDescription.DocumentText = "";
                return;
            }

            if ((ReferenceEquals((System.Object)_CurrentElement, (System.Object)element)))
                return;

            _CurrentElement = element;


            if (!element.Empty || !element.Comment || element.Tag != null)
            {
                if (element.Editable)
                {
                    // Editable elements get a plain blue underline (indicator 6) from the start of
                    // the tag name to the end of its parameters.
                    currentEditableRange = getRangeForElementWithParams(element);
                    currentEditableRange.SetIndicator(6);
                }
            }



            // The help pane is rebuilt only when the caret reaches a different element.
            DisplayDescriptionText(element);


        }

        /// <summary>
        /// Shows text queued while definition was null and clears the queue so it is shown only
        /// once.
        /// </summary>
        private void definition_OnLoad(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(temporaryMapStore))
                return;

            string mapString = temporaryMapStore;
            temporaryMapStore = "";
            UpdateScintilla(mapString);
        }



        private void btnReloadMap_Click(object sender, EventArgs e)
        {
            // Reload needs a state entry for the current file and unsaved changes, and asks before
            // throwing edits away.
            MapEditorState currentState = mapEditorStateControl[_MapFilename];
            
            if (currentState == null)
                return;

            if (!currentState.Dirty)
                return;

            if (MessageBox.Show(this, "The current map has changed. Are you sure you want to reload and lose those changes?", "Lose changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The state's current contents are reset to the original, then shown with loading
                // set so the editor text is replaced.
                currentState.UpdateCurrentMap(currentState.OriginalContents);
                this.loading = true;
                UpdateScintilla(currentState.CurrentContents);
                this.loading = false;
            }
        }

        private void btnSaveMap_Click(object sender, EventArgs e)
        {
            // Ctrl+S comes through here too, so saving does nothing when the map has no unsaved
            // changes.
            MapEditorState currentState = mapEditorStateControl[_MapFilename];

            if (currentState == null)
                return;

            if (!currentState.Dirty)
                return;

            if (MessageBox.Show(this, "Are you sure you want to save this map over the original?", "Save Map", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SaveMap();
            }
        }

        private void btnCut_Click(object sender, EventArgs e)
        {
            if (scintilla1.Clipboard.CanCut)
                scintilla1.Clipboard.Cut();
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (scintilla1.Clipboard.CanCopy)
                scintilla1.Clipboard.Copy();
        }

        private void btnPaste_Click(object sender, EventArgs e)
        {
            if (scintilla1.Clipboard.CanPaste)
                scintilla1.Clipboard.Paste();
        }

        private void btnUndo_Click(object sender, EventArgs e)
        {
            if (scintilla1.UndoRedo.CanUndo)
                scintilla1.UndoRedo.Undo();
        }

        private void btnRedo_Click(object sender, EventArgs e)
        {
            if (scintilla1.UndoRedo.CanRedo)
                scintilla1.UndoRedo.Redo();
        }

        /// <summary>
        /// The Tag checks stop the handler from acting on a non-snippet item; insertion goes by
        /// shortcut, which OnLoad registered with Scintilla.
        /// </summary>
        private void Snippet_Click(object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem))
                return;

            if (!(((ToolStripMenuItem)sender).Tag is Snippet))
                return;

            Snippet snippet = (Snippet)((ToolStripMenuItem)sender).Tag;

            scintilla1.Snippets.InsertSnippet(snippet.Shortcut);
        }

        private void btnComment_Click(object sender, EventArgs e)
        {
            CommentSelection();
        }

        private void btnUncomment_Click(object sender, EventArgs e)
        {
            UncommentSelection();
        }

        private void ctxtmnuEditor_Opening(object sender, CancelEventArgs e)
        {
            // Every item starts disabled and is turned on only when its action is possible now.
            mnuEdit.Enabled = false;
            mnuCut.Enabled = false;
            mnuCopy.Enabled = false;
            mnuPaste.Enabled = false;

            // Edit is enabled only when the element on the current line is editable. DOMList is
            // indexed by line, and lines typed after the last parse are past its end.
            if (scintilla1.Lines.Current.Number < definition.DOMList.Count && definition.DOMList[scintilla1.Lines.Current.Number].Editable)
                mnuEdit.Enabled = true;

            if (scintilla1.Clipboard.CanCut)
                mnuCut.Enabled = true;

            if (scintilla1.Clipboard.CanCopy)
                mnuCopy.Enabled = true;

            if (scintilla1.Clipboard.CanPaste)
                mnuPaste.Enabled = true;


        }

        private void mnuEdit_Click(object sender, EventArgs e)
        {
            // Runs the same editability check as the Opening handler before opening the dialog.
            if (definition.DOMList[scintilla1.Lines.Current.Number].Editable)
                OpenEditDialog();
        }

        private void mnuCut_Click(object sender, EventArgs e)
        {
            if (!scintilla1.Clipboard.CanCut)
                return;
            scintilla1.Clipboard.Cut();
        }

        private void mnuCopy_Click(object sender, EventArgs e)
        {
            if (!scintilla1.Clipboard.CanCopy)
                return;
            scintilla1.Clipboard.Copy();
        }

        private void mnuPaste_Click(object sender, EventArgs e)
        {
            if (!scintilla1.Clipboard.CanPaste)
                return;
            scintilla1.Clipboard.Paste();
        }

        private void mnuSelectAll_Click(object sender, EventArgs e)
        {
            scintilla1.Selection.SelectAll();
        }

        private void btnFormatCode_Click(object sender, EventArgs e)
        {
            // Formatting needs every block to be closed; if not, the user is told and the text is
            // left as it is.
            if (!definition.MapFileIsBalanced)
            {
                Obridor.Shared.Core.AutoMessageBox.Show(this, "The map file is not balanced so we can't format the code (not enough END statements?).", "Map file not balanced", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string formattedMap = definition.FormatMapFile();
            // Assigning the formatted text raises the text-change events, so a reparse follows
            // through the debounce timer.
            scintilla1.Text = formattedMap;
        }

        private void btnShowAllCharacters_Click(object sender, EventArgs e)
        {
            // Toggles between never and always showing whitespace characters.
            if (scintilla1.Whitespace.Mode == WhitespaceMode.Invisible)
                scintilla1.Whitespace.Mode = WhitespaceMode.VisibleAlways;
            else
                scintilla1.Whitespace.Mode = WhitespaceMode.Invisible;
        }

        private void btnFind_Click(object sender, EventArgs e)
        {
            scintilla1.FindReplace.ShowFind();
        }

        private void btnReplace_Click(object sender, EventArgs e)
        {
            scintilla1.FindReplace.ShowReplace();
        }

        /// <summary>
        /// Overwrites the map file with the editor text (append is false), then marks the state
        /// entry as saved; a write failure throws before the state is changed.
        /// </summary>
        private void SaveMap()
        {
            
            using (StreamWriter sw = new StreamWriter(_MapFilename, false))
            {
                sw.Write(this.scintilla1.Text);
                sw.Flush();
            }

            MapEditorState currentState = mapEditorStateControl[_MapFilename];

            if (currentState == null)
                return;
            
            currentState.MapSaved();
        }

        /// <summary>
        /// Range covering only the tag name after its leading whitespace: "  NAME" gives start+2 to
        /// start+6.
        /// </summary>
        private Range getRangeForElement(DomElement element)
        {
            
            int ln = element.LineNumber;
            int start = scintilla1.Lines[ln].StartPosition;
            int openingWs = element.StartWhitespace.Length;
            int nameEnd = element.StartWhitespace.Length + element.Name.Length;

            Range r = scintilla1.GetRange(start + openingWs, start + nameEnd);
            return r;
        }

 

        /// <summary>
        /// Range from the tag name to the end of its parameters, counting one separator character
        /// before each property.
        /// </summary>
        private Range getRangeForElementWithParams(DomElement element)
        {
            
            int ln = element.LineNumber;
            int start = scintilla1.Lines[ln].StartPosition;
            int openingWs = element.StartWhitespace.Length;
            int nameEnd = element.StartWhitespace.Length + element.Name.Length;

            // "  NAME \"roads\"": whitespace 2, name 4, property length 7 plus 1, so the range
            // runs from start+2 to start+14.
            for (int i = 0; i < element.Properties.Count; i++)
            {
                nameEnd += element.Properties[i].Length + 1;
            }

            Range r = scintilla1.GetRange(start + openingWs, start + nameEnd);
            return r;
        }

        private void ParseDomElements(List<DomElement> elements)
        {

            // Indicator 7 is red squiggle, 5 red squiggle for errors, 4 blue squiggle for
            // warnings, 6 plain blue for the editable-range highlight.
            scintilla1.Indicators[7].Color = System.Drawing.Color.Red;
            scintilla1.Indicators[7].Style = IndicatorStyle.Squiggle;
            scintilla1.Indicators[7].IsDrawnUnder = true;

            scintilla1.Indicators[5].Color = System.Drawing.Color.Red;
            scintilla1.Indicators[5].Style = IndicatorStyle.Squiggle;
            scintilla1.Indicators[5].IsDrawnUnder = true;

            scintilla1.Indicators[4].Color = System.Drawing.Color.Blue;
            scintilla1.Indicators[4].Style = IndicatorStyle.Squiggle;
            scintilla1.Indicators[4].IsDrawnUnder = true;

            scintilla1.Indicators[6].Color = System.Drawing.Color.Blue;
            scintilla1.Indicators[6].Style = IndicatorStyle.Plain;
            scintilla1.Indicators[6].IsDrawnUnder = true;


            foreach (DomElement element in elements)
            {
                Range r = getRangeForElementWithParams(element);

                // Elements with no problem lose indicators 4, 5 and 7; warning wins over error
                // when both flags are set; indicator 6 is left to the summary timer.
                if (!element.Warning && !element.Error)
                {
                    r.ClearIndicator(4);
                    r.ClearIndicator(5);
                    r.ClearIndicator(7);
                }
                else if (element.Warning)
                {
                    r.SetIndicator(4);
                }
                else if (element.Error)
                {
                    r.SetIndicator(5);
                }


            }
        }

        private void ShowLayers()
        {  
            lvwLayers.Items.Clear();
            // Only the first tag matching the MAP/LAYER path is used to find layer elements.
            List<Tag> layerTags = Obridor.Studio.Controls.ScintillaMapEditor.Tag.GetTagByPath("MAP/LAYER");
            if (layerTags.Count == 0)
                return;

            Tag layerTag = layerTags[0];

            List<DomElement> layerElements = definition.GetDomElementsByTag(layerTag);

            List<Tag> nameTags = Obridor.Studio.Controls.ScintillaMapEditor.Tag.GetTagByPath("MAP/LAYER/NAME");

            foreach (DomElement element in layerElements)
            {
                if (nameTags.Count ==0)
                    continue;

                // A layer's NAME children are found by tag equality with the first MAP/LAYER/NAME
                // tag.
                List<DomElement> nameElements = element.Children.FindAll(e => e.Tag != null && e.Tag.Equals(nameTags[0]));

                if (nameElements.Count == 0)
                    continue;

                DomElement nameElement = nameElements[0];

                // If the first NAME has no value, the first NAME with exactly one property is used
                // instead; layers with no valued NAME are left out.
                if (nameElement.Properties.Count == 0 && nameElements.Count > 0)
                {
                    foreach(DomElement ne in nameElements)
                    {
                        if (ne.Properties.Count == 1)
                        {
                            nameElement = ne;
                            break;
                        }
                    }
                }

                if (nameElement.Properties.Count == 0)
                    continue;

                // The line is the zero-based LineNumber, unlike the one-based lines in the error
                // and warning lists; quotes around the name are trimmed.
                ListViewItem layerItem = new ListViewItem(new string[] { element.LineNumber.ToString(), nameElement.Properties[0].Trim(new char[] { '"' }) });
                layerItem.Tag = element;
                lvwLayers.Items.Add(layerItem);
            }

            lvwLayers.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            // The tab count is every layer element, including those left out of the list for
            // lacking a name.
            this.tabLayers.Text = string.Format("Layers ({0})", layerElements.Count);
        }

        private void ShowErrors()
        {
            lvwErrors.Items.Clear();
            foreach (DomElement element in definition.Errors)
            {
                // Lines are shown one-based, so LineNumber 0 is shown as 1.
                ListViewItem item = new ListViewItem(new string[] { (element.LineNumber+1).ToString(), element.ErrorMessage });
                item.Tag = element;
                lvwErrors.Items.Add(item);
            }

            lvwErrors.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            this.tabErrors.Text = string.Format("Errors ({0})", definition.Errors.Count);
        }

        private void ShowWarnings()
        {
            lvwWarnings.Items.Clear();
            foreach (DomElement element in definition.Warnings)
            {
                ListViewItem item = new ListViewItem(new string[] { (element.LineNumber+1).ToString(), element.WarningMessage });
                item.Tag = element;
                lvwWarnings.Items.Add(item);
            }

            lvwWarnings.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            // The tab title carries the warning count, for example "Warnings (3)".
            this.tabWarnings.Text = string.Format("Warnings ({0})", definition.Warnings.Count);
        } 

        private void GoToElement(DomElement element)
        {
            // Elements keep zero-based line numbers, which GoToLine takes directly.
            GoToLine(element.LineNumber);
        }

        public void GoToLine(int line)
        {
            // Scrolls the line to the top of the view and then moves the caret to its start.
            scintilla1.Lines.FirstVisibleIndex = line;
            GoToPosition(scintilla1.Lines[line].StartPosition);
        }

        public void GoToPosition(int position)
        {
            // Focus comes first so the caret and empty selection are visible in the editor.
            scintilla1.Focus();
            scintilla1.Caret.Position = position;
            scintilla1.Selection.Start = scintilla1.Caret.Position;
            scintilla1.Selection.Length = 0;
            
        }

        public void UpdateScintilla(int firstLine, List<string> lines)
        {

            // A disabled control, such as one without a valid definition file, ignores all
            // updates.
            if (!this.Enabled)
                return;

            
            if (updating)
                return;

            // updating stays set while lines are written, so the text-change events do not start
            // the debounce timer.
            updating = true;

            int newLine = firstLine;
            foreach (string s in lines)
            {
                scintilla1.Lines[newLine++].Text = s;
            }

            UpdateScintillaPrivate(scintilla1.Text);

            updating = false;

        }

        /// <summary>
        /// Reparses and shows the given text; UpdateScintillaPrivate sets updating and this method
        /// clears it afterwards.
        /// </summary>
        public void UpdateScintilla(string text)
        {

            if (!this.Enabled)
                return;

            
            if (updating)
                return;

            UpdateScintillaPrivate(text);

            updating = false;

        }

        private void UpdateScintillaPrivate(string text)
        {
            // Without a definition the text is only queued in temporaryMapStore for a later load.
            if (definition == null)
            {
                temporaryMapStore = text;
                return;
            }

            updating = true;

            definition.Filename = MapFilename;
            // The definition receives the filename and the full text; its DOMList is used below.
            definition.MapFile = text;

            // During a load the editor is replaced with the text; on the timer path the editor
            // already holds this text, so nothing is written.
            if (loading)
            {
                scintilla1.Text = text;
            }
            else if(editing)
            {
                List<string> scintillaText = MapFileDefinition.BreakStringIntoLines(text);
                for (int i = 0; i < scintillaText.Count; i++)
                {
                    if(scintilla1.Lines.Count <i)
                    {
                        scintilla1.AppendText(scintillaText[i] + Environment.NewLine);
                    }
                    else
                    {
                        scintilla1.Lines[i].Text = scintillaText[i];
                    }
                }
            }

            //Ensure that we add the map to the state mananger
            mapEditorStateControl.UpdateMap(MapFilename, text);

            // Indicators are redrawn from the definition's DOMList.
            ParseDomElements(definition.DOMList);
        }

        private void ProcessChangedText(TextModifiedEventArgs e)
        {

            // Changes made by the code are ignored, and so is any change while the timer is
            // running, so a reparse runs 750 ms after the first change of a burst.
            if (loading || updating || editing || scintillaUpdateTimer.Enabled)
                return;

            int updateTimerInterval = 750;
            scintillaUpdateTimer.Interval = updateTimerInterval;
            scintillaUpdateTimer.Enabled = true;

        }

        /// <summary>
        /// Builds a small HTML page for the help pane: the tag name and version notes, then the
        /// description, or for unknown tags the error or warning message.
        /// </summary>
        private void DisplayDescriptionText(DomElement element)
        {
            wbrDescription.DocumentText="";
            if (element.Empty || element.Comment)
                return;

            StringBuilder sb = new StringBuilder();

            if (element.Tag != null)
            {
                // The tag name is HTML-encoded; the version notes are checked in the order
                // removed, deprecated, not yet available, and at most one is shown.
                sb.AppendFormat("<h1>{0}</h1>", HttpUtility.HtmlEncode(element.Tag.Name));
                //Add in version specific information
                
                if (element.Tag.IsTagRemoved(definition.MapServerLargeVersion, definition.MapServerSmallVersion))
                {
                    sb.AppendFormat("<p style='color:#f00'>Removed in version {0}</p>", element.Tag.RemovedInVersion);
                }
                else if (element.Tag.IsTagDeprecated(definition.MapServerLargeVersion, definition.MapServerSmallVersion))
                {
                    sb.AppendFormat("<p style='color:#00f'>Deprecated in version {0}</p>", element.Tag.DeprecatedInVersion);
                }
                else if (!element.Tag.IsTagAvailable(definition.MapServerLargeVersion, definition.MapServerSmallVersion))
                {
                    sb.AppendFormat("<p style='color:#f00'>Not available until MapServer {0}</p>", element.Tag.AddedInVersion);
                }
               
                if (element.Tag.DescriptionFormat == Obridor.Studio.Controls.ScintillaMapEditor.Tag.DescriptionFormatEnum.Text)
                {
                    // Plain-text descriptions are split on carriage returns, and each piece has
                    // its newlines trimmed and is encoded into its own paragraph.
                    foreach (string paragraph in element.Tag.Description.Split("\r".ToCharArray()))
                    {
                        sb.AppendFormat("<p>{0}</p>", HttpUtility.HtmlEncode(paragraph.Trim("\n".ToCharArray())));
                    }
                }
                else if (element.Tag.DescriptionFormat == Obridor.Studio.Controls.ScintillaMapEditor.Tag.DescriptionFormatEnum.HTML)
                {
                    // HTML descriptions are used as they are, except that target="_blank" is added
                    // after each anchor's href: <a href="x.html"> becomes <a href="x.html"
                    // target="_blank">.
                    Regex targetrx = new Regex("(<a\\s+href=['\"][^'\"]*?['|\"])",RegexOptions.IgnoreCase);
                    StringBuilder description = new StringBuilder();
                    MatchCollection ms = targetrx.Matches(element.Tag.Description);
                    int indexOfLastMatch = 0;
                    foreach (Match m in ms)
                    {
                        description.Append(element.Tag.Description.Substring(indexOfLastMatch, (m.Index+m.Length)-indexOfLastMatch));
                        description.Append(" target=\"_blank\"");

                        indexOfLastMatch = m.Index + m.Length;
                    }
                    // The text after the last match, or the whole description when nothing
                    // matched, is appended unchanged.
                    description.Append(element.Tag.Description.Substring(indexOfLastMatch));
                    sb.Append(description.ToString()); 
                }
            }

            
            else if (element.Error)
            {
                sb.AppendFormat("<p style='color:#f00'>{0}</p>", HttpUtility.HtmlEncode(element.ErrorMessage));
            }
            else if (element.Warning)
            {
                sb.AppendFormat("<p style='color:#00f'>{0}</p>", HttpUtility.HtmlEncode(element.WarningMessage));
            }

            // Doubled braces are format escapes that produce the literal braces of the CSS rule.
            string documentText = string.Format("<html><head><title>Help documentation</title><style type='text/css'>html{{font-family:sans-serif;font-size:0.8em;}}</style></head><body>{0}</body></html>", sb.ToString());

            wbrDescription.DocumentText = documentText;

        }

        /// <summary>
        /// Reads snippet definitions from every .xml file below the snippet folder, including
        /// subfolders, and returns them in file order.
        /// </summary>
        private List<Snippet> PopulateSnippets()
        {
            List<Snippet> snippets = new List<Snippet>();

            //Early exit if no snippet info provided
            if (String.IsNullOrEmpty(SnippetDefinitionPath))
                return snippets;

            //Make sure the snippets directory exists
            string snippetsDir = Path.Combine(Application.StartupPath, SnippetDefinitionPath);
            if (!Directory.Exists(snippetsDir))
                return snippets;

            string[] files = Directory.GetFiles(snippetsDir, "*.xml", SearchOption.AllDirectories);
            if (files.Length == 0)
                return snippets;

            foreach (string fileName in files)
            {
                try
                {
                    // The path below the snippet folder is split on separators; each segment
                    // except the last, the file name, becomes a classification, so subfolders turn
                    // into nested submenus.
                    string[] splitPath = fileName.Replace(snippetsDir, "").Split(new char[] { Path.DirectorySeparatorChar });

                    //Open the xml document
                    XPathDocument myXPathDoc = null;

                    // The reader skips DTDs and has no resolver, so it fetches no external
                    // resources.
                    using (StreamReader myStreamReader = new StreamReader(fileName, true))
                    using (XmlReader myXmlReader = XmlReader.Create(myStreamReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                    {
                        myXPathDoc = new XPathDocument(myXmlReader);
                    }

                    XPathNavigator myNavigator = myXPathDoc.CreateNavigator();


                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(myNavigator.NameTable);

                    // The root element's own namespace is bound to the "obridor" prefix, so the
                    // queries match whatever namespace URI a file declares.
                    nsmgr.AddNamespace("obridor", myNavigator.SelectSingleNode("*").NamespaceURI);

                    //Create the XPath iterator for the definitions.
                    XPathNodeIterator myXPathIterator = myNavigator.Select("/obridor:mapEditorSnippet/obridor:snippet", nsmgr);

                   

                    // Only the first snippet element in each file is read.
                    if (myXPathIterator.MoveNext())
                    {
                        string name = string.IsNullOrEmpty(myXPathIterator.Current.GetAttribute("name", "")) ? "" : myXPathIterator.Current.GetAttribute("name", "");
                        string shortcut = string.IsNullOrEmpty(myXPathIterator.Current.GetAttribute("shortcut", "")) ? "" : myXPathIterator.Current.GetAttribute("shortcut", "");
                        string description = myXPathIterator.Current.SelectSingleNode("obridor:description", nsmgr).Value;
                        string code = myXPathIterator.Current.SelectSingleNode("obridor:code", nsmgr).Value;
                        // The delimiter defaults to '$', and a delimiter longer than one character
                        // also falls back to '$'.
                        string delimiter = string.IsNullOrEmpty(myXPathIterator.Current.GetAttribute("delimiter", "")) ? "$" : myXPathIterator.Current.GetAttribute("delimiter", "");
                        char delimiterChar = '$';
                        if (delimiter.Length == 1)
                            delimiterChar = Convert.ToChar(delimiter);

                        bool isSurroundsWith = string.IsNullOrEmpty(myXPathIterator.Current.GetAttribute("isSurroundsWith", "")) ? false : myXPathIterator.Current.GetAttribute("isSurroundsWith", "").Equals("true", StringComparison.OrdinalIgnoreCase);
                        

                        // Snippets missing a name, shortcut or code are skipped; any exception
                        // while reading a file skips that file.
                        if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(shortcut) || String.IsNullOrEmpty(code))
                            continue;

                        Snippet snippet = new Snippet(name, shortcut, description, code, delimiterChar, isSurroundsWith);
                        if (splitPath.Length > 1)
                        {
                            for (int i = 0; i < splitPath.Length - 1; i++)
                            {
                                snippet.AddClassification(splitPath[i]);
                            }
                        }

                        // Shortcuts are unique without regard to case; the first file found with a
                        // given shortcut wins.
                        if (snippets.Find(s => s.Shortcut.Equals(snippet.Shortcut, StringComparison.OrdinalIgnoreCase)) == null)
                            snippets.Add(snippet);
                    }


                }
                catch
                {
                    
                }


            }

            return snippets;
        }

        /// <summary>
        /// Widens the selection to whole lines, puts '#' in front of each line, and reselects the
        /// changed lines: "LAYER" and "END" become "#LAYER" and "#END".
        /// </summary>
        private void CommentSelection()
        {
            int start = scintilla1.Selection.Start;
            int length = scintilla1.Selection.Length;
            int lineStart = scintilla1.Lines.FromPosition(start).Number;
            int lineEnd = scintilla1.Lines.FromPosition(start + length).Number;

            scintilla1.Selection.Start = scintilla1.Lines[lineStart].StartPosition;
            scintilla1.Selection.Length = scintilla1.Lines[lineEnd].EndPosition - scintilla1.Lines[lineStart].StartPosition;
            StringBuilder newText = new StringBuilder();
            for (int i = lineStart; i <= lineEnd; i++)
            {
                newText.Append(string.Format("#{0}", scintilla1.Lines[i].Text));
            }

            // The trailing line break is trimmed, because the selection ends at the last line's
            // end position and does not include it.
            scintilla1.Selection.Text = newText.ToString().TrimEnd("\r\n".ToCharArray());
            scintilla1.Selection.Start = scintilla1.Lines[lineStart].StartPosition;
            scintilla1.Selection.Length = scintilla1.Lines[lineEnd].EndPosition - scintilla1.Lines[lineStart].StartPosition;
        }

        private void UncommentSelection()
        {
            int start = scintilla1.Selection.Start;
            int length = scintilla1.Selection.Length;
            int lineStart = scintilla1.Lines.FromPosition(start).Number;
            int lineEnd = scintilla1.Lines.FromPosition(start + length).Number;
            scintilla1.Selection.Start = scintilla1.Lines[lineStart].StartPosition;
            scintilla1.Selection.Length = scintilla1.Lines[lineEnd].EndPosition - scintilla1.Lines[lineStart].StartPosition;
            StringBuilder newText = new StringBuilder();
            for (int i = lineStart; i <= lineEnd; i++)
            {
                // Removes one '#' that has only whitespace before it on the line: "  ##x" becomes
                // "  #x", while "a # b" is left as it is.
                newText.Append(Regex.Replace(scintilla1.Lines[i].Text, @"(?<=^\s*)#", ""));
            }

            scintilla1.Selection.Text = newText.ToString().TrimEnd("\r\n".ToCharArray());
            scintilla1.Selection.Start = scintilla1.Lines[lineStart].StartPosition;
            scintilla1.Selection.Length = scintilla1.Lines[lineEnd].EndPosition - scintilla1.Lines[lineStart].StartPosition;
        }

        /// <summary>
        /// Looks for NAME elements whose parent is a LAYER, matching tag names and the layer name
        /// case-insensitively after trimming quotes; gives the zero-based line or -1.
        /// </summary>
        private int FindLayerLineNumber(string layerName)
        {
            int ret = -1;
            List<DomElement> layerNames = definition.DOMList.FindAll(e => e.Name.Equals("name", StringComparison.OrdinalIgnoreCase) && e.ParentElement.Name.Equals("layer", StringComparison.OrdinalIgnoreCase));
            if (layerNames.Count == 0)
                return ret;

            foreach (DomElement e in layerNames)
            {
                if (e.Properties.Count == 0)
                    return ret;
                
                if(e.Properties[0].Trim("\"'".ToCharArray()).Equals(layerName,StringComparison.OrdinalIgnoreCase))
                {
                    ret = e.LineNumber;
                    break;
                }
            }
            return ret;
        }

        public bool ValidateCurrentMapFile(string filename)
        {
            // The definition sends the map to the server and returns its response text; a
            // "MapServer Message" in it counts as failure.
            string result = definition.MakeMapRequest(filename);
            bool success = true;
            int lineOffset = -1;
            


            if (result.Contains("MapServer Message"))
            {
                success = false;
                scintilla1.Show();

                string error = "There was an error in the parsing of the map, but I can't find it!";

                Regex r = new Regex(@"<BODY BGCOLOR=""#FFFFFF"">(?:\r\n|\r|\n)(?<function>[^:]+):(?<description>[^:]+):\(line (?<line>\d{1,})\)(?:\r\n|\r|\n)</BODY>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                Match m = r.Match(result); 
                if(!m.Success)
                {
                    // When there is no line number, the second pattern takes the whole body text
                    // as the message.
                    Regex r2 = new Regex(@"<BODY BGCOLOR=""#FFFFFF"">(?:\r\n|\r|\n)(?<error>.*?)(?:\r\n|\r|\n)</BODY>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    m = r2.Match(result);
                    if (m.Success)
                    {
                        error = string.Format("An error occurred while parsing the map\r\n{0}", m.Groups["error"].Value);
                    }
                }
                else
                {
                    lineOffset = int.Parse(m.Groups["line"].Value) - 1;

                    error = string.Format("An error occurred while parsing the map\r\nFunction: {0}\r\nDescription: {1}\r\nLine: {2}", m.Groups["function"].Value.Trim(), m.Groups["description"].Value.Trim(), m.Groups["line"].Value.Trim());
                }
                
                // The message is HTML-decoded and kept for the read-once MapError and MapErrorLine
                // properties.
                error = HttpUtility.HtmlDecode(error);

                _MapError = error;

                if (lineOffset > -1)
                    _MapErrorLine = lineOffset;
                

            }

            return success;
        }

        /// <summary>
        /// Moves to the named layer's NAME line; an unknown name leaves the caret where it is.
        /// </summary>
        public void ShowLayer(string layerName)
        {
            int lineNumber = FindLayerLineNumber(layerName);

            if (lineNumber == -1)
                return;

            GoToLine(lineNumber);
        }

        #region Public Properties
        public string MapServerUrl
        {
            get
            {
                return this._MapServerUrl;
            }
            set
            {
                this._MapServerUrl = value;
                // The URL is also passed to the definition, which uses it for validation requests.
                definition.MapServerUrl = value;
            }
        }

        public string ScintillaDefinitionsPath
        {
            get;
            set;
        }

        public string MapServerDefinitionFile
        {
            get
            {
                return this._MapServerDefinitionFile;
            }
            set
            {
                // An empty or missing file disables the control, which makes UpdateScintilla
                // ignore all text, and keeps the previous value.
                if (string.IsNullOrEmpty(value))
                {
                    this.Enabled = false;
                    return;
                }

                if (!File.Exists(value))
                {
                    this.Enabled = false;
                    // The full path is logged so a wrong relative path can be seen in the log.
                    logger.FatalFormat("mapfile.definition file doesn't exist at the specified location: {0}", Path.GetFullPath(value));
                    return;
                }

                this.Enabled = true;
                this._MapServerDefinitionFile = value;
                definition.MapServerDefintionFile = value;
            }
        }

        public string SnippetDefinitionPath
        {
            get;
            set;
        }

        public string MapFilename
        {
            get
            {
                return this._MapFilename;
            }
            // Switching files saves the editor text under the old name, then shows the new map's
            // stored text or reads it from disk.
            set
            {
                

                string oldFilename = _MapFilename;
                this._MapFilename = value;
                loading = true;

                string mapContents = "";

                if (String.IsNullOrEmpty(_MapFilename))
                {
                    logger.Info("Map filename blanked");
                    mapEditorStateControl.AddMap(_MapFilename, mapContents);
                    
                }
                else
                {
                    // Before OnLoad has run the editor holds nothing worth keeping, so the old
                    // file's text is saved only once loaded is set.
                    if (this.loaded)
                    {
                        logger.DebugFormat("Updating previous map file '{0}'", oldFilename);
                        mapEditorStateControl.UpdateMap(oldFilename, scintilla1.Text);
                    }

                    logger.DebugFormat("Loading map file '{0}'", value);
                    MapEditorState currentState = mapEditorStateControl[_MapFilename];

                    // A file seen for the first time is read from disk and registered; a read
                    // failure is logged and registers empty contents.
                    if (currentState == null && System.IO.File.Exists(_MapFilename))
                    {
                        StreamReader sr = null;

                        try {
                            sr = new StreamReader(_MapFilename);
                            mapContents = sr.ReadToEnd();
                            logger.DebugFormat("Successfully loaded map file '{0}'", _MapFilename);
                        }
                        catch (Exception ex) {
                            logger.ErrorFormat("Unable to load map file '{0}'\r\n{1}", _MapFilename, ex.Message);
                        }
                        finally {
                            if (sr != null)
                                sr.Dispose();
                        }

                        mapEditorStateControl.AddMap(_MapFilename, mapContents);
                    }
                    else if(currentState == null && !System.IO.File.Exists(_MapFilename))
                    {
                        logger.ErrorFormat("Map file doesn't exist: '{0}'", _MapFilename);
                        mapEditorStateControl.AddMap(_MapFilename, mapContents);
                    }
                    else
                    {
                        // A file already in the store comes back with its edited, possibly
                        // unsaved, contents rather than being read again.
                        logger.Info("Map file loaded from state");
                        mapContents = currentState.CurrentContents;
                    }
                }

                // loading is set, so the editor text is replaced; the undo buffer is then emptied
                // so undo cannot go back into the previous file.
                UpdateScintilla(mapContents);
                scintilla1.UndoRedo.EmptyUndoBuffer();
                loading = false;
            }
        }

        /// <summary>
        /// Read-only override that returns the editor's current text.
        /// </summary>
        public override string Text
        {
            get
            {
                return scintilla1.Text;
            }
        }

        /// <summary>
        /// Builds a Layer for each LAYER element that has a NAME child, using the last NAME and the
        /// last STATUS child.
        /// </summary>
        public List<Layer> Layers
        {
            get
            {
                List<Layer> ret = new List<Layer>();

                List<Tag> layerTags = Obridor.Studio.Controls.ScintillaMapEditor.Tag.GetTagByPath("MAP/LAYER");
                if (layerTags.Count == 0)
                    return ret;

                List<DomElement> layerElements = definition.GetDomElementsByTag(layerTags[0]);

                List<Tag> nameTags = Obridor.Studio.Controls.ScintillaMapEditor.Tag.GetTagByPath("MAP/LAYER/NAME");
                if (layerTags.Count == 0)
                    return ret;

                List<Tag> statusTags = Obridor.Studio.Controls.ScintillaMapEditor.Tag.GetTagByPath("MAP/LAYER/STATUS");
                if (statusTags.Count == 0)
                    return ret;


                foreach (DomElement layerElement in layerElements)
                {
                    if (nameTags.Count == 0)
                        continue;

                    List<DomElement> nameElements = layerElement.Children.FindAll(e => e.Tag != null && nameTags.Contains(e.Tag));

                    if (nameElements.Count == 0)
                        continue;

                    DomElement nameElement = nameElements[nameElements.Count - 1];

                    Layer layer = new Layer();

                    // Quotes are removed from the name, and a NAME with no value gives
                    // "[Untitled]".
                    layer.Name = (nameElement != null && nameElement.Properties.Count > 0) ? nameElement.Properties[0].Replace("\"", "").Replace("'", "") : "[Untitled]";
                    layer.StartLineNumber = layerElement.LineNumber;
                    layer.EndLineNumber = layerElement.ClosingLineNumber;
                    // Without a STATUS child the layer counts as enabled, and StateLineNumber
                    // stays at -1.
                    layer.Enabled = true;
                    layer.StateLineNumber = -1;

                    List<DomElement> statusElements = layerElement.Children.FindAll(e => e.Tag != null && statusTags.Contains(e.Tag));


                    if (statusElements.Count > 0)
                    {
                        // Only the listed values count as enabled; for example "off" or "no" gives
                        // false.
                        DomElement statusElement = statusElements[statusElements.Count - 1];
                        //Enabled value can be 'true', 'on', 'yes', '1', 'default'

                        layer.Enabled = Regex.Match(statusElement.Properties[0], "^(true|on|yes|1|default)$", RegexOptions.IgnoreCase).Success;

                        layer.StateLineNumber = statusElement.LineNumber;
                    }

                    ret.Add(layer);

                }

                return ret;
            }
        }

        /// <summary>
        /// Read-once: returns the last validation error and resets it to empty.
        /// </summary>
        public string MapError
        {
            get
            {
                string result = _MapError;
                _MapError = "";
                return result;
            }
        }

        /// <summary>
        /// Read-once: returns the zero-based error line, or -1, and resets it to -1.
        /// </summary>
        public int MapErrorLine
        {
            get
            {
                int result = _MapErrorLine;
                _MapErrorLine = -1;
                return result;
            }
        }
        #endregion
    }
}
