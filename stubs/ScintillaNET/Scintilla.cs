// Stand-in for the ScintillaNET editor control, which is not served here. A multi-line TextBox
// with the members the map file and SLD editors call: text, lines, selection, caret, clipboard,
// undo/redo, change events, snippets, auto-complete and find/replace work; lexing, styles, margins,
// indicators, folding and whitespace are kept as settings but not drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public class Scintilla : TextBox, ISupportInitialize
    {
        private string _lastText = "";
        internal bool InUndoRedo;

        public Scintilla()
        {
            Multiline = true;
            AcceptsReturn = true;
            AcceptsTab = true;
            WordWrap = false;
            HideSelection = false;
            MaxLength = int.MaxValue;
            ScrollBars = ScrollBars.Both;
            Lines = new LinesCollection(this);
            Selection = new Selection(this);
            Caret = new CaretInfo(this);
            Clipboard = new ClipboardHelper(this);
            UndoRedo = new UndoRedo(this);
            Snippets = new SnippetManager(this);
            AutoComplete = new AutoComplete(this);
            FindReplace = new FindReplace(this);
        }

        public event EventHandler<TextModifiedEventArgs> TextInserted;
        public event EventHandler<TextModifiedEventArgs> TextDeleted;
        public event EventHandler<AutoCompleteAcceptedEventArgs> AutoCompleteAccepted;

        public new LinesCollection Lines { get; }
        public Selection Selection { get; }
        public CaretInfo Caret { get; }
        public new ClipboardHelper Clipboard { get; }
        public UndoRedo UndoRedo { get; }
        public SnippetManager Snippets { get; }
        public AutoComplete AutoComplete { get; }
        public FindReplace FindReplace { get; }
        public Lexing Lexing { get; } = new Lexing();
        public StyleCollection Styles { get; } = new StyleCollection();
        public MarginCollection Margins { get; } = new MarginCollection();
        public IndicatorCollection Indicators { get; } = new IndicatorCollection();
        public Folding Folding { get; } = new Folding();
        public Indentation Indentation { get; } = new Indentation();
        public Whitespace Whitespace { get; } = new Whitespace();
        public ConfigurationManager ConfigurationManager { get; } = new ConfigurationManager();

        /// <summary>
        /// CurrentPos always gives the start of the selection here, whereas Scintilla's current
        /// position is the caret, which sits at the end of a selection made forwards.
        /// </summary>
        public int CurrentPos => SelectionStart;

        public Range GetRange(int start, int end) => new Range(this, start, end);

        /// <summary>
        /// Compares the new text with the previous one and raises TextDeleted for the removed part
        /// and TextInserted for the added part, recording the previous text for undo.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (UndoRedo == null)
                return;
            string now = Text ?? "";
            string before = _lastText;
            if (now == before)
                return;
            // Every change, down to one typed character, becomes its own undo step holding the
            // whole previous text, while Scintilla merges consecutive typing into one step.
            if (!InUndoRedo)
                UndoRedo.Record(before);
            _lastText = now;

            // The change is taken as the one span between the common prefix and suffix, so its
            // reported position can differ from Scintilla, which reports where the edit really
            // happened. For example, typing "a" in front of "aa" gives "aaa", which is reported
            // here as an insertion at 2 rather than 0.
            int prefix = 0;
            int max = Math.Min(before.Length, now.Length);
            while (prefix < max && before[prefix] == now[prefix]) prefix++;
            int suffix = 0;
            while (suffix < max - prefix && before[before.Length - 1 - suffix] == now[now.Length - 1 - suffix]) suffix++;

            int deleted = before.Length - prefix - suffix;
            int inserted = now.Length - prefix - suffix;
            if (deleted > 0)
                TextDeleted?.Invoke(this, new TextModifiedEventArgs(prefix, deleted, before.Substring(prefix, deleted)));
            if (inserted > 0)
                TextInserted?.Invoke(this, new TextModifiedEventArgs(prefix, inserted, now.Substring(prefix, inserted)));
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            _controlKey = (keyData & (Keys.Control | Keys.Alt)) == Keys.Control;
            switch (keyData)
            {
                case Keys.Z | Keys.Control:
                    UndoRedo.Undo();
                    return true;
                case Keys.Y | Keys.Control:
                    UndoRedo.Redo();
                    return true;
                case Keys.F | Keys.Control:
                    FindReplace.ShowFind();
                    return true;
                case Keys.H | Keys.Control:
                    FindReplace.ShowReplace();
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private bool _controlKey;

        /// <summary>Ctrl+letter shortcuts type nothing, as in the real editor (even when a
        /// shortcut opened a dialog before its character arrived).</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (_controlKey)
                e.Handled = true;
            base.OnKeyPress(e);
        }

        /// <summary>Replaces the characters between start and end, keeping the caret there.</summary>
        internal void Replace(int start, int end, string value)
        {
            Select(start, end - start);
            SelectedText = value ?? "";
        }

        internal bool RaiseAutoCompleteAccepted(string text)
        {
            var args = new AutoCompleteAcceptedEventArgs(text);
            AutoCompleteAccepted?.Invoke(this, args);
            return args.Cancel;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class TextModifiedEventArgs : EventArgs
    {
        public TextModifiedEventArgs(int position, int length, string text)
        {
            Position = position;
            Length = length;
            Text = text;
        }

        public int Position { get; }
        public int Length { get; }
        public string Text { get; }
    }

    public class AutoCompleteAcceptedEventArgs : CancelEventArgs
    {
        public AutoCompleteAcceptedEventArgs(string text) { Text = text; }
        public string Text { get; }
    }

    /// <summary>A line: Text includes its line break, EndPosition stops before it.</summary>
    public class Line
    {
        private readonly Scintilla _owner;

        internal Line(Scintilla owner, int number, int start, int end, int breakLength)
        {
            _owner = owner;
            Number = number;
            StartPosition = start;
            EndPosition = end;
            BreakLength = breakLength;
        }

        public int Number { get; }
        public int StartPosition { get; }
        public int EndPosition { get; }
        internal int BreakLength { get; }

        public string Text
        {
            get { return _owner.Text.Substring(StartPosition, EndPosition - StartPosition + BreakLength); }
            set { _owner.Replace(StartPosition, EndPosition, value); }
        }
    }

    public class LinesCollection
    {
        private readonly Scintilla _owner;

        internal LinesCollection(Scintilla owner) { _owner = owner; }

        private List<Line> Split()
        {
            var lines = new List<Line>();
            string text = _owner.Text ?? "";
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' || text[i] == '\n')
                {
                    int breakLength = (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ? 2 : 1;
                    lines.Add(new Line(_owner, lines.Count, start, i, breakLength));
                    i += breakLength - 1;
                    start = i + 1;
                }
            }
            lines.Add(new Line(_owner, lines.Count, start, text.Length, 0));
            return lines;
        }

        public int Count => Split().Count;

        public Line this[int index] => Split()[index];

        public Line FromPosition(int position)
        {
            List<Line> lines = Split();
            foreach (Line line in lines)
                if (position <= line.EndPosition + line.BreakLength - (line.BreakLength > 0 ? 1 : 0))
                    return line;
            return lines[lines.Count - 1];
        }

        public Line Current => FromPosition(_owner.SelectionStart);

        public int FirstVisibleIndex
        {
            get { return _owner.GetLineFromCharIndex(_owner.GetCharIndexFromPosition(new Point(1, 1))); }
            set
            {
                _owner.SelectionStart = this[Math.Min(value, Count - 1)].StartPosition;
                _owner.ScrollToCaret();
            }
        }
    }

    public class Range
    {
        private readonly Scintilla _owner;

        internal Range(Scintilla owner, int start, int end)
        {
            _owner = owner;
            Start = start;
            End = end;
        }

        public int Start { get; }
        public int End { get; }

        public void SetIndicator(int indicator) => _owner.Indicators[indicator].Ranges.Add(new KeyValuePair<int, int>(Start, End));

        public void ClearIndicator(int indicator) => _owner.Indicators[indicator].Ranges.Remove(new KeyValuePair<int, int>(Start, End));
    }

    public class Selection
    {
        private readonly Scintilla _owner;

        internal Selection(Scintilla owner) { _owner = owner; }

        public int Start { get { return _owner.SelectionStart; } set { _owner.SelectionStart = value; } }
        public int Length { get { return _owner.SelectionLength; } set { _owner.SelectionLength = value; } }
        public int End => Start + Length;
        public string Text { get { return _owner.SelectedText; } set { _owner.SelectedText = value ?? ""; } }
        public void SelectAll() => _owner.SelectAll();
    }

    public class CaretInfo
    {
        private readonly Scintilla _owner;

        internal CaretInfo(Scintilla owner) { _owner = owner; }

        public int Position
        {
            get { return _owner.SelectionStart; }
            set { _owner.Select(Math.Max(0, Math.Min(value, _owner.TextLength)), 0); }
        }

        public bool HighlightCurrentLine { get; set; }
    }

    public class ClipboardHelper
    {
        private readonly Scintilla _owner;

        internal ClipboardHelper(Scintilla owner) { _owner = owner; }

        public bool CanCut => _owner.SelectionLength > 0 && !_owner.ReadOnly;
        public bool CanCopy => _owner.SelectionLength > 0;
        public bool CanPaste => !_owner.ReadOnly && System.Windows.Forms.Clipboard.ContainsText();
        public void Cut() => _owner.Cut();
        public void Copy() => _owner.Copy();
        public void Paste() => _owner.Paste();
    }

    /// <summary>Undo and redo over whole-text snapshots taken before each change.</summary>
    public class UndoRedo
    {
        private readonly Scintilla _owner;
        private readonly Stack<string> _undo = new Stack<string>();
        private readonly Stack<string> _redo = new Stack<string>();

        internal UndoRedo(Scintilla owner) { _owner = owner; }

        internal void Record(string before)
        {
            _undo.Push(before);
            _redo.Clear();
        }

        public bool CanUndo => _undo.Count > 0;
        public bool CanRedo => _redo.Count > 0;

        public void Undo()
        {
            if (!CanUndo) return;
            _redo.Push(_owner.Text);
            Restore(_undo.Pop());
        }

        public void Redo()
        {
            if (!CanRedo) return;
            _undo.Push(_owner.Text);
            Restore(_redo.Pop());
        }

        private void Restore(string text)
        {
            _owner.InUndoRedo = true;
            try { _owner.Text = text; }
            finally { _owner.InUndoRedo = false; }
        }

        public void EmptyUndoBuffer()
        {
            _undo.Clear();
            _redo.Clear();
        }
    }

    public class Snippet
    {
        public Snippet(string shortcut, string code, char delimiter, bool isSurroundsWith)
        {
            Shortcut = shortcut;
            Code = code;
            Delimiter = delimiter;
            IsSurroundsWith = isSurroundsWith;
        }

        public string Shortcut { get; }
        public string Code { get; }
        public char Delimiter { get; }
        public bool IsSurroundsWith { get; }
    }

    public class SnippetManager
    {
        private readonly Scintilla _owner;

        internal SnippetManager(Scintilla owner) { _owner = owner; }

        public List<Snippet> List { get; } = new List<Snippet>();

        /// <summary>
        /// Inserts the snippet's code in place of the selection: $selected$ takes the selected
        /// text, $end$ marks where the caret goes, and any other $name$ leaves just its name.
        /// </summary>
        public void InsertSnippet(string shortcut)
        {
            Snippet snippet = List.Find(s => s.Shortcut.Equals(shortcut, StringComparison.OrdinalIgnoreCase));
            if (snippet == null) return;

            string d = snippet.Delimiter.ToString();
            string code = snippet.Code.Replace(d + "selected" + d, _owner.SelectedText);
            int endMarker = code.IndexOf(d + "end" + d, StringComparison.Ordinal);
            code = code.Replace(d + "end" + d, "");
            code = System.Text.RegularExpressions.Regex.Replace(code,
                System.Text.RegularExpressions.Regex.Escape(d) + "([A-Za-z0-9_]+)" + System.Text.RegularExpressions.Regex.Escape(d), "$1");

            int start = _owner.SelectionStart;
            _owner.SelectedText = code;
            _owner.Caret.Position = endMarker >= 0 ? start + endMarker : start + code.Length;
        }
    }

    /// <summary>Shows the list as a drop-down menu at the caret; a chosen entry replaces the selection.</summary>
    public class AutoComplete
    {
        private readonly Scintilla _owner;

        internal AutoComplete(Scintilla owner) { _owner = owner; }

        public List<string> List { get; set; } = new List<string>();
        /// <summary>
        /// DropRestOfWord has no effect here, because a chosen entry only replaces the selection.
        /// Scintilla, when it is set, first erases the word characters after the caret.
        /// </summary>
        public bool DropRestOfWord { get; set; }

        public void Show()
        {
            var menu = new ContextMenuStrip();
            foreach (string entry in List)
            {
                string text = entry;
                menu.Items.Add(text, null, (s, e) =>
                {
                    if (!_owner.RaiseAutoCompleteAccepted(text))
                        _owner.SelectedText = text;
                });
            }
            menu.Show(_owner, _owner.GetPositionFromCharIndex(_owner.SelectionStart));
        }
    }

    /// <summary>A small find / replace window over the editor text (case-insensitive).</summary>
    public class FindReplace
    {
        private readonly Scintilla _owner;
        private Form _window;
        private TextBox _find;
        private TextBox _replace;

        internal FindReplace(Scintilla owner) { _owner = owner; }

        public void ShowFind() => ShowWindow(false);
        public void ShowReplace() => ShowWindow(true);

        private void ShowWindow(bool replace)
        {
            if (_window == null || _window.IsDisposed)
            {
                _window = new Form { Text = "Find", FormBorderStyle = FormBorderStyle.FixedToolWindow, Size = new Size(360, 130), ShowInTaskbar = false };
                _find = new TextBox { Location = new Point(10, 10), Width = 220 };
                _replace = new TextBox { Location = new Point(10, 40), Width = 220 };
                var next = new Button { Text = "Find Next", Location = new Point(240, 8), Width = 100 };
                var one = new Button { Text = "Replace", Location = new Point(240, 38), Width = 100 };
                var all = new Button { Text = "Replace All", Location = new Point(240, 68), Width = 100 };
                next.Click += (s, e) => FindNext(_find.Text);
                one.Click += (s, e) => ReplaceNext(_find.Text, _replace.Text);
                all.Click += (s, e) => ReplaceAll(_find.Text, _replace.Text);
                _window.Controls.AddRange(new Control[] { _find, _replace, next, one, all });
                _window.AcceptButton = next;
            }
            _window.Text = replace ? "Replace" : "Find";
            _window.Controls[1].Visible = _window.Controls[3].Visible = _window.Controls[4].Visible = replace;
            _find.Text = _owner.SelectedText;
            if (!_window.Visible) _window.Show(_owner.FindForm());
            _window.Activate();
        }

        public bool FindNext(string text)
        {
            if (string.IsNullOrEmpty(text)) return false;
            int from = _owner.SelectionStart + _owner.SelectionLength;
            int at = _owner.Text.IndexOf(text, Math.Min(from, _owner.TextLength), StringComparison.OrdinalIgnoreCase);
            if (at < 0) at = _owner.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase);
            if (at < 0) return false;
            _owner.Select(at, text.Length);
            _owner.ScrollToCaret();
            return true;
        }

        public void ReplaceNext(string text, string replacement)
        {
            if (string.Equals(_owner.SelectedText, text, StringComparison.OrdinalIgnoreCase) && _owner.SelectionLength > 0)
                _owner.SelectedText = replacement;
            FindNext(text);
        }

        public void ReplaceAll(string text, string replacement)
        {
            if (string.IsNullOrEmpty(text)) return;
            _owner.Text = System.Text.RegularExpressions.Regex.Replace(_owner.Text, System.Text.RegularExpressions.Regex.Escape(text),
                (replacement ?? "").Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
