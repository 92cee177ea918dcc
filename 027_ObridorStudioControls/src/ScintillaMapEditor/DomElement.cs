/*
 * Models one node of a parsed map-file tree: a name, its property tokens, a parent link and child
 * elements, with flags and messages that describe its parse state. Tree walks are shared through a
 * counter passed by reference, so an element and its line number can be found from each other by
 * counting nodes depth-first from the root. Edit picks a modal dialog that matches the Tag type or
 * the Tag parameters. Each dialog reads its starting values from Properties and, when the user
 * confirms, writes the chosen values back into Properties. ToString then rebuilds the line text
 * from Name and Properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
    /// <summary>
    /// Represents an element within the Dom
    /// </summary>
    public class DomElement
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Has no name
        /// </summary>
        public bool HasNoName { get; set; }
        /// <summary>
        /// Tag
        /// </summary>
        public Tag Tag { get; set; }
        /// <summary>
        /// Properties
        /// </summary>
        public List<string> Properties { get; set; }
        /// <summary>
        /// Has an error
        /// </summary>
        public bool Error { get; set; }
        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Has a warning
        /// </summary>
        public bool Warning { get; set; }
        /// <summary>
        /// Warning message
        /// </summary>
        public string WarningMessage { get; set; }
        /// <summary>
        /// Children
        /// </summary>
        public List<DomElement> Children { get; set; }
        /// <summary>
        /// Parent element
        /// </summary>
        public DomElement ParentElement { get; set; }
        /// <summary>
        /// Line number
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Opening Line number
        /// </summary>
        public int OpeningLineNumber { get; set; }
        /// <summary>
        /// Closing Line number
        /// </summary>
        public int ClosingLineNumber { get; set; }

        /// <summary>
        /// Is a comment
        /// </summary>
        public bool Comment {  get; set; }
        /// <summary>
        /// Is empty
        /// </summary>
        public bool Empty { get; set; }
        /// <summary>
        /// Is root element?
        /// </summary>
        public bool Root { get; set; }

        /// <summary>
        /// Start position in the Scintilla Edit control
        /// </summary>
        public int StartPosition { get; set; }

        /// <summary>
        /// Closed
        /// </summary>
        public bool Closed { get; set; }

        /// <summary>
        /// Start whitespace
        /// </summary>
        public string StartWhitespace { get; set; }
        /// <summary>
        /// End whitespace
        /// </summary>
        public string EndWhitespace { get; set; }

        /// <summary>
        /// Map file definition
        /// </summary>
        public MapFileDefinition MapFileDefinition { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DomElement()
        {
            // Line numbers start at -1 to mean not yet assigned, and every list starts empty so
            // callers can add to it without null checks. StartPosition and Closed keep their type
            // defaults of 0 and false.
            Name = "";
            HasNoName = false;
            Tag = null;
            Properties = new List<string>();
            Error = false;
            ErrorMessage = "";
            Warning = false;
            WarningMessage = "";
            Children = new List<DomElement>();
            ParentElement = null;
            LineNumber = -1;
            Comment = false;
            Empty = false;
            Root = false;
            StartWhitespace = "";
            EndWhitespace = "";
            OpeningLineNumber = -1;
            ClosingLineNumber = -1;
            MapFileDefinition = null;
        }

        /// <summary>
        /// Has an editor
        /// </summary>
        public bool Editable { get { return Tag != null && (Tag.Type == Tag.TagTypeEnum.Colour || Tag.Type == Tag.TagTypeEnum.File || Tag.Type == Tag.TagTypeEnum.Path || Tag.Parameters.Count > 0); } }

        /// <summary>
        /// Get the element path to the element
        /// </summary>
        /// <returns></returns>
        public DomElement[] GetElementPath()
        {
            // Walks ParentElement links upward and stops at the first element with Root set, so
            // the root is left out and the array runs from this element up to the topmost non-root
            // ancestor. Called on the root itself, it returns an empty array. The chain must reach
            // a Root element, otherwise a null ParentElement is dereferenced and the loop throws.
            var path = new List<DomElement>();
            var element = this;
            while (element.Root == false)
            {
                path.Add(element);
                element = element.ParentElement;
            }
            return path.ToArray();
        }

        /// <summary>
        /// Get number of properties without a # in them
        /// </summary>
        public int NonCommentParameterCount
        {
            get
            {
                // A property is dropped if it contains '#' anywhere, even inside a quoted value;
                // for example ["1", "2", "#x"] counts as 2.
                var l = Properties.FindAll(s => s.Contains("#") == false);
                if (l == null)
                {
                    return 0;
                }

                return l.Count;
            }
        }

        /// <summary>
        /// Edit this element using a builtin editor
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public DialogResult Edit(IWin32Window owner)
        {
            // Tag must be non-null because its Type is read at once. The checks run in the same
            // order as in Editable: Colour, File and Path win over custom parameters, and
            // DialogResult.None comes back when none of them applies.
            var dr = DialogResult.None;
            if (Tag.Type == Tag.TagTypeEnum.Colour)
            {
                dr = EditColourControl(owner);
            }
            else if (Tag.Type == Tag.TagTypeEnum.File)
            {
                dr = EditFileControl(owner);
            }
            else if (Tag.Type == Tag.TagTypeEnum.Path)
            {
                dr = EditPathControl(owner);
            }
            else if (Tag.Parameters.Count > 0)
            {
                dr = EditCustomControl(owner);
            }

            return dr;
        }

        #region Colour Editor
        /// <summary>
        /// Display an colour editor control
        /// </summary>
        /// <param name="owner"></param>
        private DialogResult EditColourControl(IWin32Window owner)
        {
            // The dialog is pre-set only when there are exactly three properties. TryParse writes
            // 0 when parsing fails, so an unreadable component becomes 0, and the >= 0 test only
            // skips negative values. Color.FromArgb rejects components above 255 with an
            // ArgumentException.
            var result = DialogResult.None;
            using (var c = new ColorDialog())
            {
                if (Properties.Count == 3)
                {
                    int r = int.MinValue;
                    int.TryParse(Properties[0], out r);

                    int g = int.MinValue;
                    int.TryParse(Properties[1], out g);

                    int b = int.MinValue;
                    int.TryParse(Properties[2], out b);

                    if (r >= 0 && g >= 0 && b >= 0)
                    {
                        c.Color = Color.FromArgb(255, r, g, b);
                    }
                }

                c.AllowFullOpen = true;
                c.AnyColor = true;
                c.FullOpen = true;
                result = c.ShowDialog(owner);
                if (result == DialogResult.OK)
                {
                    // Each component replaces its slot or, if the list is too short, is appended,
                    // so the list always ends with at least three items. A single existing
                    // property becomes R and then G and B are appended; any properties past index
                    // 2 are kept unchanged.
                    if (Properties.Count == 0)
                    {
                        Properties.Add(c.Color.R.ToString());
                    }
                    else
                    {
                        Properties[0] = c.Color.R.ToString();
                    }

                    if (Properties.Count < 2)
                    {
                        Properties.Add(c.Color.G.ToString());
                    }
                    else
                    {
                        Properties[1] = c.Color.G.ToString();
                    }

                    if (Properties.Count < 3)
                    {
                        Properties.Add(c.Color.B.ToString());
                    }
                    else
                    {
                        Properties[2] = c.Color.B.ToString();
                    }
                }
            }

            return result;
        }
        #endregion

        #region File Editor
        /// <summary>
        /// Display an editor for a file
        /// </summary>
        /// <param name="owner"></param>
        private DialogResult EditFileControl(IWin32Window owner)
        {
            var result = DialogResult.None;
            using (var d = new OpenFileDialog())
            {
                // The first property has its double quotes trimmed and then its whitespace, so
                // "\"data/roads.shp\"" becomes data/roads.shp.
                string f = Properties.Count > 0 ? Properties[0].Trim(new char[] { '"' }).Trim() : "";

                if (!String.IsNullOrEmpty(f))
                {
                    // Relative paths resolve against the directory of the map file, except for an
                    // element named DATA (case-insensitive), which uses ShapePath when that is set
                    // and exists.
                    string mapPath = MapFileDefinition.Filename;
                    if (Name.ToUpper() == "DATA" && MapFileDefinition.ShapePath != null && MapFileDefinition.ShapePath.Exists)
                    {
                        mapPath = MapFileDefinition.ShapePath.ToString();
                    }

                    // Forward slashes become backslashes before combining, and GetFullPath
                    // collapses the ".." parts. For example, map C:\maps\a.map with ../data/x.shp
                    // gives C:\data\x.shp. A rooted value is kept as it is by Path.Combine.
                    f = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(mapPath), f.Replace('/', '\\')));
                    if (File.Exists(f))
                    {
                        var fi = new FileInfo(f);
                        d.InitialDirectory = fi.DirectoryName;
                        d.FileName = fi.Name;
                    }
                    else if (Directory.Exists(f))
                    {
                        d.InitialDirectory = f;
                    }
                }

                // If the current value points to nothing that exists, the dialog opens in the map
                // file's directory.
                if (String.IsNullOrEmpty(d.InitialDirectory))
                {
                    d.InitialDirectory = Path.GetDirectoryName(MapFileDefinition.Filename);
                }

                // Each ';'-separated extension serves as both the label and the pattern of a
                // filter entry, so "*.shp;*.tif" becomes "*.shp|*.shp|*.tif|*.tif".
                if (!String.IsNullOrEmpty(Tag.Extensions))
                {
                    foreach (string sE in Tag.Extensions.Split(';'))
                    {
                        d.Filter = $"{d.Filter}{(String.IsNullOrEmpty(d.Filter) ? "" : "|")}{sE}|{sE}";
                    }
                }
                else
                {
                    d.Filter = "All files (*.*)|*.*";
                }

                result = d.ShowDialog(owner);

                if (result == DialogResult.OK)
                {
                    // The chosen directory is made relative to the same base that was used for
                    // reading, and the file name is appended. For example, base c:\maps with
                    // c:\maps\data\roads.shp gives data\roads.shp, which is stored as
                    // "\"data/roads.shp\"": lower-cased, with forward slashes and wrapped in
                    // quotes.
                    var fi = new FileInfo(d.FileName);
                    var dir = fi.DirectoryName;
                    var filename = fi.Name;

                    string rel = ConvertAbsolutePathToRelative(dir);
                    rel = Path.Combine(rel, filename);
                    if (Properties.Count == 0)
                    {
                        Properties.Add($"\"{(String.IsNullOrEmpty(rel) ? d.FileName.ToLower().Replace("\\", "/") : rel.ToLower().Replace("\\", "/"))}\"");
                    }
                    else
                    {
                        Properties[0] = $"\"{(String.IsNullOrEmpty(rel) ? d.FileName.ToLower().Replace("\\", "/") : rel.ToLower().Replace("\\", "/"))}\"";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Display an editor for a path
        /// </summary>
        private DialogResult EditPathControl(IWin32Window owner)
        {
            var result = DialogResult.None;
            using (var d = new FolderBrowserDialog())
            {
                d.RootFolder = Environment.SpecialFolder.Desktop;
                // The dialog is pre-set only when there is exactly one property. Only values that
                // begin with ".." are expanded against the map file's directory; other values are
                // checked as written.
                string f = Properties.Count == 1 ? Properties[0].Trim(new char[] { '"' }) : "";

                if (!String.IsNullOrEmpty(f))
                {
                    f = f.Replace('/', Path.DirectorySeparatorChar);
                    // expand relative paths
                    if (f.StartsWith(".."))
                    {
                        f = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(MapFileDefinition.Filename), f));
                    }
                    // add trailing separator
                    if (!f.EndsWith("/"))
                    {
                        // Only a trailing '/' counts as already terminated, so a path that ends in
                        // a backslash still gets '/' appended.
                        f = $"{f}/";
                    }

                    if (Directory.Exists(f))
                    {
                        d.SelectedPath = f;
                    }
                }

                d.ShowNewFolderButton = true;

                result = d.ShowDialog(owner);

                if (result == DialogResult.OK)
                {
                    // When the selected folder is the base directory itself, the relative form is
                    // an empty string, so the absolute selected path is stored instead,
                    // lower-cased and with forward slashes.
                    string rel = ConvertAbsolutePathToRelative(d.SelectedPath);
                    if (Properties.Count == 0)
                    {
                        Properties.Add($"\"{(String.IsNullOrEmpty(rel) ? d.SelectedPath.ToLower().Replace("\\", "/") : rel.ToLower().Replace("\\", "/"))}\"");
                    }
                    else
                    {
                        Properties[0] = $"\"{(String.IsNullOrEmpty(rel) ? d.SelectedPath.ToLower().Replace("\\", "/") : rel.ToLower().Replace("\\", "/"))}\"";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns relativeTo, lower-cased, expressed relative to the map file's directory, or
        /// relative to ShapePath for DATA elements. Both paths are compared lower-case and split on
        /// backslashes.
        /// </summary>
        private string ConvertAbsolutePathToRelative(string relativeTo)
        {
            string pathToConvert = Path.GetDirectoryName(MapFileDefinition.Filename).ToLower();
            if (Name.ToUpper() == "DATA" && MapFileDefinition.ShapePath != null && MapFileDefinition.ShapePath.Exists)
            {
                pathToConvert = MapFileDefinition.ShapePath.ToString().ToLower();
            }

            relativeTo = relativeTo.ToLower();

            // Example: base c:\maps\project and target c:\maps\data share c: and maps, so
            // lastCommonRoot is 1. The result is ..\ for project followed by data\, giving
            // ..\data\.
            string[] absoluteDirectories = pathToConvert.Split('\\');
            string[] relativeDirectories = relativeTo.Split('\\');

            //Get the shortest of the two paths
            int length = absoluteDirectories.Length < relativeDirectories.Length ? absoluteDirectories.Length : relativeDirectories.Length;

            //Use to determine where in the loop we exited
            int lastCommonRoot = -1;
            int index;

            //Find common root
            for (index = 0; index < length; index++)
                if (absoluteDirectories[index] == relativeDirectories[index])
                    lastCommonRoot = index;
                else
                    break;

            //If we didn't find a common prefix then return the path unchanged
            if (lastCommonRoot == -1)
            {
                // With no shared first segment, for instance on a different drive, the lower-cased
                // absolute target comes back as it is.
                return relativeTo; //can't make it relative. 
            }


            //Build up the go-back-a-directory parts.
            StringBuilder relativePath = new StringBuilder();
            // Empty segments, such as the one after a trailing backslash, add no "..\", so
            // c:\maps\ and c:\maps produce the same result.
            for (index = lastCommonRoot + 1; index < absoluteDirectories.Length; index++)
            {
                if (absoluteDirectories[index].Length > 0) relativePath.Append("..\\");
            }
            //add on the folders we are relative to.
            for (index = lastCommonRoot + 1; index < relativeDirectories.Length; index++)
            {
                // Every appended segment ends with a backslash, and callers rely on that when they
                // combine the result with a file name. Identical paths give an empty string.
                if (relativeDirectories[index].Length > 0) relativePath.Append(relativeDirectories[index] + "\\");
            }

            return relativePath.ToString();
        }
        #endregion

        #region Custom Editor
        /// <summary>
        /// Builds a form at run time with one row per Tag parameter: a name label, a red warning
        /// label named "Warning-" plus the parameter Id, and the parameter's own edit control. Rows
        /// stack downward through nextPos. pc is the read index into Properties and moves forward
        /// one step for each property consumed, so parameter i is pre-filled from property i.
        /// </summary>
        private DialogResult EditCustomControl(IWin32Window owner)
        {
            int nextPos = 0;
            int pc = 0;
            var result = DialogResult.None;

            if (Tag == null)
            {
                return result;
            }

            using (var f = new Form())
            {
                f.StartPosition = FormStartPosition.CenterParent;
                f.Width = 400;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;

                // The graphics object only measures the label text to set each label's height.
                Graphics g = Graphics.FromHwnd(f.Handle);

                foreach (TagParameter tp in Tag.Parameters)
                {
                    SizeF ncc = g.MeasureString(tp.Name, f.Font);
                    var l = new Label();
                    l.Text = tp.Name;
                    f.Controls.Add(l);
                    l.Left = 10;
                    l.Height = (int)ncc.Height;
                    l.Top = nextPos + 10;

                    var warning = new Label();
                    warning.Name = $"Warning-{tp.Id.ToString()}";
                    warning.Text = "";
                    warning.ForeColor = Color.Red;
                    f.Controls.Add(warning);
                    warning.Left = l.Right;
                    warning.Height = l.Height;
                    warning.Top = l.Top;
                    warning.Width = f.Width - (warning.Left + 40);
                    warning.TextAlign = ContentAlignment.MiddleRight;

                    var c = tp.GetEditControl();

                    // The three boolean kinds are treated as check boxes, and the cast requires
                    // GetEditControl to return a CheckBox for them. The box is ticked when the
                    // property, with its quotes stripped, is true, yes or on in any case.
                    if (tp.Type == TagParameter.TagParameterTypeEnum.OnOff || tp.Type == TagParameter.TagParameterTypeEnum.YesNo || tp.Type == TagParameter.TagParameterTypeEnum.TrueFalse)
                    {
                        c.Text = "";
                        if (Properties.Count > pc)
                        {
                            ((CheckBox)c).Checked = new Regex("^(true|yes|on)$", RegexOptions.IgnoreCase).Match(Properties[pc++].Trim("\"'".ToCharArray())).Success;
                        }
                        else
                        {
                            ((CheckBox)c).Checked = false;
                        }
                    }
                    else
                    {
                        if (Properties.Count >= pc + 1)
                        {
                            string p1 = Properties[pc++];
                            // A value is unwrapped only when it ends in the same quote character
                            // it starts with and that closing quote has no backslash before it. So
                            // "\"abc\"" becomes abc, while a value ending in \' is kept whole.
                            if (p1.StartsWith("\"") || p1.StartsWith("'"))
                            {
                                string e = p1.Substring(0, 1);
                                if (p1.Length > 1 && p1.EndsWith(e) && p1.Substring(p1.Length - 2, 1) != "\\")
                                {
                                    p1 = p1.Substring(1, p1.Length - 2);
                                }
                            }
                            // Removes each backslash that comes directly before a quote, so a\"b
                            // is shown as a"b.
                            var r = new Regex("\\\\(?=\"|\\')");
                            string r2 = r.Replace(p1, "");
                            c.Text = r2;
                        }
                        else
                        {
                            c.Text = "";
                        }
                    }


                    f.Controls.Add(c);
                    c.Left = 10;
                    c.Top = l.Bottom;
                    c.Width = f.Width - 30;
                    c.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

                    // The next row starts 10 pixels below the bottom of this row's edit control.
                    nextPos = c.Bottom;
                }

                var bCancel = new Button();
                bCancel.Text = "Cancel";
                f.Controls.Add(bCancel);
                // The buttons are right-aligned with Cancel on the outside and OK to its left. The
                // form height then fits just below them.
                bCancel.Left = f.Width - (bCancel.Width + 20);
                bCancel.Top = nextPos + 10;
                f.CancelButton = bCancel;
                bCancel.DialogResult = DialogResult.Cancel;

                var bOk = new Button();
                bOk.Text = "OK";
                f.Controls.Add(bOk);
                bOk.Left = bCancel.Left - (bOk.Width + 10);
                bOk.Top = bCancel.Top;
                f.AcceptButton = bOk;
                bOk.DialogResult = DialogResult.OK;

                f.Height = bOk.Bottom + 35;


                bool errors = false;
                // The dialog is shown again after each OK that fails validation. Every failing
                // parameter's ErrorMessage is written to the warning label that matches its Id.
                // Cancel leaves the loop at once, and any other result ends it through the while
                // test.
                do
                {
                    errors = false;
                    result = f.ShowDialog(owner);

                    if (result == DialogResult.OK)
                    {
                        foreach (TagParameter v in Tag.Parameters)
                        {
                            v.ValidateEditValue(f.Controls);
                            if (v.Error)
                            {
                                errors = true;
                                Control[] warn = f.Controls.Find($"Warning-{v.Id.ToString()}", true);
                                if (warn.Length > 0)
                                {
                                    warn[0].Text = v.ErrorMessage;
                                }
                            }
                        }
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        break;
                    }
                }
                while (result == DialogResult.OK && errors != false);

                if (result == DialogResult.OK)
                {
                    // Parameter i always writes property i, and the list grows with empty strings
                    // to reach the parameter count. Properties past the last parameter are kept.
                    // Each value is read back from the form's controls and formatted by the
                    // parameter's ToString overload.
                    for (int i = 0; i < Tag.Parameters.Count; ++i)
                    {
                        if (Properties.Count - 1 < i)
                        {
                            Properties.Add("");
                        }
                        Properties[i] = Tag.Parameters[i].ToString(Tag.Parameters[i].RetrieveEditValue(f.Controls).ToString());
                    }
                }

                foreach (Control c in f.Controls)
                {
                    c.Dispose();
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Get the line number for a specific element
        /// </summary>
        /// <param name="root">Root element</param>
        /// <param name="targetElement">Element</param>
        /// <returns>Line number for the element in the next</returns>
        public static int GetLineNumberForElement(DomElement root, DomElement targetElement)
        {
            // Line numbers count elements in depth-first pre-order with the root as 0. Each
            // visited element below the root adds one, so the first child is 1, and -1 means the
            // target was not found.
            int lineNumber = 0;
            // found starts false, so a root with no children, or a target absent from every
            // subtree, ends up as -1.
            bool found = false;

            if (root == targetElement)
            {
                return lineNumber;
            }

            foreach (DomElement c in root.Children)
            {
                // The same counter goes by reference into every subtree and keeps counting across
                // siblings. For root children A (with child A1) and B, A is 1, A1 is 2 and B is 3.
                found = GetLineNumberForElement(c, ref lineNumber, targetElement);
                if (found)
                {
                    break;
                }
            }

            if (!found)
            {
                lineNumber = -1;
            }
            return lineNumber;
        }

        /// <summary>
        /// The counter is raised before the comparison, so each element is numbered when it is
        /// first entered. Returning true stops the loops of all callers and leaves the counter at
        /// the target's number.
        /// </summary>
        private static bool GetLineNumberForElement(DomElement element, ref int currentLineNumber, DomElement targetElement)
        {
            bool found = false;
            currentLineNumber++;
            if (element == targetElement)
            {
                return true;
            }

            foreach (DomElement c in element.Children)
            {
                found = GetLineNumberForElement(c, ref currentLineNumber, targetElement);
                if (found)
                {
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Given a line number get the associated element
        /// </summary>
        /// <param name="root">Root element</param>
        /// <param name="targetLineNumber">Line</param>
        /// <returns>Element at a line number</returns>
        public static DomElement GetElementFromLineNumber(DomElement root, int targetLineNumber)
        {
            // A root without children gives null. Otherwise counting starts at 0 and the first
            // child is numbered 1, matching GetLineNumberForElement, so a target of 0 or less
            // never matches and gives null.
            if (root.Children.Count == 0)
            {
                return null;
            }
            var lineNumber = 0;
            return GetElementFromLineNumber(root.Children[0], ref lineNumber, targetLineNumber);
        }

        /// <summary>
        /// Numbers elements exactly as the private GetLineNumberForElement does. The first element
        /// whose number equals the target is passed straight up, and null means the target was not
        /// reached in this subtree.
        /// </summary>
        private static DomElement GetElementFromLineNumber(DomElement element, ref int currentLineNumber, int targetLineNumber)
        {
            currentLineNumber++;
            if (currentLineNumber.Equals(targetLineNumber))
            {
                return element;
            }

            foreach (DomElement c in element.Children)
            {
                element = GetElementFromLineNumber(c, ref currentLineNumber, targetLineNumber);
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the number of children this element has
        /// </summary>
        public int GetNumberOfChildren()
        {
            return GetNumberOfChildren(this);
        }
        /// <summary>
        /// Get the number of children this element has
        /// </summary>
        /// <param name="element">Element to check</param>
        public static int GetNumberOfChildren(DomElement element)
        {
            // Counts all descendants, not just direct children: an element with child B, where B
            // has child C, returns 2.
            int noOfChildren = 0;
            foreach (DomElement c in element.Children)
            {
                noOfChildren++;
                noOfChildren += GetNumberOfChildren(c);
            }

            return noOfChildren;
        }

        /// <summary>
        /// Get a list of all properties that don't have a # in them
        /// </summary>
        public List<string> NonCommentParameter
        {
            get
            {
                // Uses the same '#' test as NonCommentParameterCount. FindAll builds a new list,
                // so adding to or removing from the result leaves Properties unchanged.
                return Properties.FindAll(s => s.Contains("#") == false);
            }
        }

        /// <summary>
        /// Convert to a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A comment element is written out as its StartWhitespace text alone. Any other
            // element is its Name followed by each property after a single space, for example
            // COLOR 255 0 0, with no surrounding whitespace.
            if (Comment)
            {
                return StartWhitespace;
            }

            var sb = new StringBuilder();
            sb.Append($"{Name}");
            foreach (string p in Properties)
            {
                sb.Append($" {p}");
            }
            return sb.ToString();
        }
    }
}
