using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using static Obridor.Shared.Config.App;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
    /// <summary>
    /// Parses a MapServer mapfile into DomElements, one per line (DOMList is indexed by line
    /// number), nested under a root element by their blocks. Tags come from the tag definition
    /// file; END lines close blocks, and unmatched or missing ENDs are errors.
    /// </summary>
    public class MapFileDefinition
    {
        private static readonly ILog logger = LogManager.GetLogger("MapSourceEditor");

        public delegate void ParseCompletedHandler(object sender, EventArgs e);
        public event ParseCompletedHandler ParseCompleted;

        /// <summary>
        /// The tags of the definition file set through MapServerDefintionFile.
        /// </summary>
        public static List<Tag> Tags = new List<Tag>();

        private string _MapFile = "";
        private string _MapServerDefintionFile = "";

        public MapFileDefinition()
        {
            // The MapServer version the tags are checked against, e.g. "7.6" gives 7 and 6.
            Match m = Regex.Match(Config.MapServer.Version.ToString(System.Globalization.CultureInfo.InvariantCulture), @"^(\d+)(?:\.(\d+))?");
            if (m.Success)
            {
                MapServerLargeVersion = int.Parse(m.Groups[1].Value);
                // A version with no minor part gives 0. If the version doesn't match at all, both
                // numbers stay 0.
                MapServerSmallVersion = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
            }
        }

        public string Filename { get; set; } = "";
        public string MapServerUrl { get; set; } = "";
        public int MapServerLargeVersion { get; set; }
        public int MapServerSmallVersion { get; set; }

        public DomElement RootElement { get; private set; } = new DomElement { Root = true };
        public List<DomElement> DOMList { get; private set; } = new List<DomElement>();
        public List<DomElement> Errors { get; private set; } = new List<DomElement>();
        public List<DomElement> Warnings { get; private set; } = new List<DomElement>();
        public bool MapFileIsBalanced { get; private set; } = true;

        public string MapServerDefintionFile
        {
            get { return _MapServerDefintionFile; }
            set
            {
                _MapServerDefintionFile = value;
                // Elements parsed earlier keep the Tag objects they were given until the text is
                // parsed again.
                Tags = Tag.LoadTags(value);
            }
        }

        /// <summary>
        /// The SHAPEPATH of the map, resolved against the map file's folder; null when none is set.
        /// </summary>
        public DirectoryInfo ShapePath
        {
            get
            {
                // Takes the first SHAPEPATH line that has a value.
                DomElement shapePath = DOMList.Find(e => e.Name.Equals("SHAPEPATH", StringComparison.OrdinalIgnoreCase) && e.Properties.Count > 0);
                if (shapePath == null)
                    return null;
                // Quotes of either kind are stripped from both ends.
                string path = shapePath.Properties[0].Trim('"', '\'');
                // Without a Filename the path stays relative to the current directory.
                // Path.Combine returns a rooted SHAPEPATH unchanged.
                string folder = string.IsNullOrEmpty(Filename) ? "" : Path.GetDirectoryName(Path.GetFullPath(Filename));
                return new DirectoryInfo(Path.Combine(folder, path));
            }
        }

        public string MapFile
        {
            get { return _MapFile; }
            set
            {
                // null becomes "". Every assignment parses again and raises ParseCompleted, even
                // when the text is the same.
                _MapFile = value ?? "";
                Parse();
                ParseCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Splits text into lines at \r\n, \n or \r, as the editor counts them; text ending in a
        /// line break gives an empty last line.
        /// </summary>
        public static List<string> BreakStringIntoLines(string text)
        {
            return new List<string>(Regex.Split(text ?? "", "\r\n|\n|\r"));
        }

        private void Parse()
        {
            // New objects rather than cleared lists, so lists handed out earlier keep the previous
            // results.
            RootElement = new DomElement { Root = true, MapFileDefinition = this };
            DOMList = new List<DomElement>();
            Errors = new List<DomElement>();
            Warnings = new List<DomElement>();

            var open = new Stack<DomElement>();
            int position = 0;
            List<string> lines = BreakStringIntoLines(_MapFile);
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                DomElement parent = open.Count > 0 ? open.Peek() : RootElement;
                var element = new DomElement { LineNumber = i, StartPosition = position, MapFileDefinition = this, ParentElement = parent };
                position += line.Length + 1;
                // Every line is added, blank, comment and END lines included, so DOMList[i] is
                // line i.
                DOMList.Add(element);

                string content = line.TrimStart();
                // The whitespace on both sides is kept so ConvertDomToText can rebuild the line as
                // written.
                element.StartWhitespace = line.Substring(0, line.Length - content.Length);
                content = content.TrimEnd();
                element.EndWhitespace = line.Substring(element.StartWhitespace.Length + content.Length);

                if (content.Length == 0)
                {
                    // Empty lines stay in DOMList but are not added to any parent's Children.
                    element.Empty = true;
                    continue;
                }
                if (content.StartsWith("#"))
                {
                    // A comment keeps its whole line, which is how it is written back.
                    element.Comment = true;
                    element.StartWhitespace = line;
                    element.EndWhitespace = "";
                    continue;
                }

                List<string> tokens = Tokenise(content);
                // tokens can't be empty here, because content has at least one non-space
                // character.
                if (tokens[0].Equals("END", StringComparison.OrdinalIgnoreCase))
                {
                    element.Name = tokens[0];
                    element.Properties.AddRange(tokens.GetRange(1, tokens.Count - 1));
                    if (open.Count == 0)
                    {
                        // An extra END is recorded as an error and closes nothing.
                        SetError(element, "END without an open block to close (too many END statements)");
                    }
                    else
                    {
                        // END closes the innermost open block and is never added to Children.
                        DomElement block = open.Pop();
                        block.Closed = true;
                        block.ClosingLineNumber = i;
                    }
                    continue;
                }

                // Added before the tag lookup, so unknown keywords stay in the tree and keep their
                // place.
                parent.Children.Add(element);

                // Lines inside a block whose tag has no names (e.g. METADATA, PROJECTION) are
                // values only.
                if (parent.Tag != null && parent.Tag.HasNoName)
                {
                    element.HasNoName = true;
                    element.Properties.AddRange(tokens);
                    continue;
                }

                element.Name = tokens[0];
                element.Properties.AddRange(tokens.GetRange(1, tokens.Count - 1));
                element.OpeningLineNumber = i;

                // The tag allowed inside parent is tried first. A tag known elsewhere is still
                // attached, but with a warning.
                Tag tag = FindChildTag(parent, element.Name);
                if (tag == null)
                {
                    tag = Tags.Find(t => t.Name.Equals(element.Name, StringComparison.OrdinalIgnoreCase));
                    if (tag == null)
                        SetWarning(element, string.Format("Unknown keyword '{0}'", element.Name));
                    else
                        SetWarning(element, string.Format("'{0}' is not expected inside {1}", element.Name, parent.Root ? "the map file" : parent.Name.ToUpper()));
                }
                element.Tag = tag;

                if (tag != null)
                    CheckTag(element, tag);

                // A block tag opens a block unless it closes on the same line (POINTS 1 1 END).
                if (tag != null && !string.IsNullOrEmpty(tag.ClosingTag))
                {
                    // For POINTS 1 1 END, the END is moved into EndWhitespace, so the line is
                    // written back as it was and the block is not pushed.
                    int last = element.Properties.Count - 1;
                    if (last >= 0 && element.Properties[last].Equals(tag.ClosingTag, StringComparison.OrdinalIgnoreCase))
                    {
                        element.Properties.RemoveAt(last);
                        element.EndWhitespace = " " + tag.ClosingTag + element.EndWhitespace;
                        element.Closed = true;
                        element.ClosingLineNumber = i;
                    }
                    else
                    {
                        open.Push(element);
                    }
                }
            }

            // Worked out before the loop below, which empties the stack.
            MapFileIsBalanced = !DOMList.Exists(e => e.Error && e.Name.Equals("END", StringComparison.OrdinalIgnoreCase)) && open.Count == 0;
            while (open.Count > 0)
            {
                DomElement block = open.Pop();
                SetError(block, string.Format("{0} is not closed (missing END)", block.Name.ToUpper()));
            }

            // The lists run in line order.
            Errors.Sort((a, b) => a.LineNumber.CompareTo(b.LineNumber));
            Warnings.Sort((a, b) => a.LineNumber.CompareTo(b.LineNumber));
        }

        /// <summary>
        /// Words, quoted strings (with their quotes) and a trailing comment (one token).
        /// </summary>
        private static List<string> Tokenise(string content)
        {
            var tokens = new List<string>();
            // Quoted strings may contain backslash escapes, and an unquoted # takes the rest of
            // the line. NAME "a b" # x gives NAME, "a b" and # x.
            foreach (Match m in Regex.Matches(content, "\"(?:[^\"\\\\]|\\\\.)*\"|'(?:[^'\\\\]|\\\\.)*'|#.*$|[^\\s\"']+"))
                tokens.Add(m.Value);
            return tokens;
        }

        private static Tag FindChildTag(DomElement parent, string name)
        {
            // At the top level only tags marked Root are allowed.
            if (parent.Root)
                return Tags.Find(t => t.Root && t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            // Inside an unknown block nothing is expected, so every child gets a warning.
            if (parent.Tag == null)
                return null;
            foreach (Guid id in parent.Tag.Children)
            {
                Tag child = Tag.GetTag(id);
                if (child != null && child.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return child;
            }
            return null;
        }

        /// <summary>
        /// Version rules and the number of values the tag takes.
        /// </summary>
        private void CheckTag(DomElement element, Tag tag)
        {
            // Only one version message is given: removed is an error and outranks deprecated or
            // not yet available, which are warnings.
            if (tag.IsTagRemoved(MapServerLargeVersion, MapServerSmallVersion))
                SetError(element, string.Format("{0} was removed in MapServer {1}", tag.Name, tag.RemovedInVersion));
            else if (tag.IsTagDeprecated(MapServerLargeVersion, MapServerSmallVersion))
                SetWarning(element, string.Format("{0} is deprecated since MapServer {1}", tag.Name, tag.DeprecatedInVersion));
            else if (!tag.IsTagAvailable(MapServerLargeVersion, MapServerSmallVersion))
                SetWarning(element, string.Format("{0} is not available until MapServer {1}", tag.Name, tag.AddedInVersion));

            // Only too few values warn; extra values are accepted.
            if (!tag.IgnoreAllParameters && tag.Parameters.Count > 0 && element.NonCommentParameterCount < tag.Parameters.Count)
                SetWarning(element, string.Format("{0} expects {1} value(s)", tag.Name, tag.Parameters.Count));
        }

        private void SetError(DomElement element, string message)
        {
            element.Error = true;
            // Messages add up, joined by "; ", and the element is listed only once.
            element.ErrorMessage = string.IsNullOrEmpty(element.ErrorMessage) ? message : element.ErrorMessage + "; " + message;
            if (!Errors.Contains(element))
                Errors.Add(element);
        }

        private void SetWarning(DomElement element, string message)
        {
            element.Warning = true;
            element.WarningMessage = string.IsNullOrEmpty(element.WarningMessage) ? message : element.WarningMessage + "; " + message;
            if (!Warnings.Contains(element))
                Warnings.Add(element);
        }

        public List<DomElement> GetDomElementsByTag(Tag tag)
        {
            return DOMList.FindAll(e => e.Tag != null && e.Tag.Equals(tag));
        }

        /// <summary>
        /// The text of one line: its indentation, name, values and anything after them.
        /// </summary>
        public string ConvertDomToText(DomElement element)
        {
            if (element.Comment || element.Empty)
                return element.StartWhitespace;
            return element.StartWhitespace + element.ToString().TrimStart() + element.EndWhitespace;
        }

        /// <summary>
        /// The map file re-indented by block depth, two spaces a level.
        /// </summary>
        public string FormatMapFile()
        {
            var sb = new StringBuilder();
            int depth = 0;
            foreach (DomElement element in DOMList)
            {
                // END is dedented before it is written, so it lines up with its opening line.
                if (element.Name.Equals("END", StringComparison.OrdinalIgnoreCase))
                    depth = Math.Max(0, depth - 1);

                // Comments and values are trimmed and given the new indentation; empty lines get
                // none.
                string text = element.Empty ? "" : element.Comment ? element.StartWhitespace.Trim() : (element.ToString().Trim() + element.EndWhitespace).TrimEnd();
                if (text.Length > 0)
                    sb.Append(new string(' ', depth * 2));
                sb.Append(text);
                // There is no break after the last line, so the line count stays the same.
                if (element.LineNumber < DOMList.Count - 1)
                    sb.Append(Environment.NewLine);

                // Only a block left open on its own line indents the lines that follow; POINTS 1 1
                // END does not.
                if (element.Tag != null && !string.IsNullOrEmpty(element.Tag.ClosingTag) && element.ClosingLineNumber != element.LineNumber)
                    depth++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Asks MapServer to draw the map file and returns its answer as text ("MapServer Message"
        /// pages tell of errors); an unreachable server gives "".
        /// </summary>
        public string MakeMapRequest(string filename)
        {
            // A trailing '?' is trimmed so the query isn't doubled, and the full path is escaped
            // as a single map value.
            string url = string.Format("{0}?map={1}&mode=map", MapServerUrl.TrimEnd('?'), Uri.EscapeDataString(Path.GetFullPath(filename)));
            try
            {
                using (var client = new WebClient())
                    return Encoding.UTF8.GetString(client.DownloadData(url));
            }
            catch (WebException ex)
            {
                // An HTTP error still carries a body, such as the MapServer error page, which is
                // returned instead of "".
                if (ex.Response != null)
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                        return reader.ReadToEnd();
                // Only failures with no response are logged.
                logger.ErrorFormat("Map request to '{0}' failed: {1}", url, ex.Message);
                return "";
            }
        }
    }
}
