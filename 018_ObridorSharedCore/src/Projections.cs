using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Obridor.Shared.Core
{
    public class Projection
    {
        /// <summary>
        /// The title runs up to the next '+' or the end. Example: "+proj=longlat +title=WGS 84
        /// +datum=WGS84" gives "WGS 84".
        /// </summary>
        private Regex titleRegex = new Regex(@"\+title=(?<title>[^+]*)", RegexOptions.IgnoreCase);

        public Projection(int srid, string definition)
        {
            SRID = srid;
            Definition = definition;

            // This pre-check is case-sensitive even though the regex is not, so only "+title=" is
            // parsed.
            if (Definition.IndexOf("+title=") > -1)
            {
                var m = titleRegex.Match(Definition);
                if (m.Success)
                {
                    Title = m.Groups["title"].Value.Trim();
                }
            }
        }

        public int SRID { get; private set; }
        public string Definition { get; private set; }
        public string Title { get; private set; }

        /// <summary>
        /// Formats are "4326" without a title, the title alone when SRID is -1, and otherwise
        /// "4326: WGS 84".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Title))
            {
                return string.Format("{0}", SRID.ToString());
            }
            else
            {
                if (SRID == -1)
                {
                    return Title;
                }
                else
                {
                    return string.Format("{0}: {1}", SRID.ToString(), Title);
                }
            }
        }
    }

    public class Projections : Dictionary<int, Projection>
    {
        public Projections() : base()
        {
            Titles = new List<string>();
        }

        /// <summary>
        /// Titles stays in step with the entries only when they are added through this method. A
        /// duplicate srid throws before any title is added.
        /// </summary>
        public void Add(int srid, Projection definition)
        {
            base.Add(srid, definition);

            Titles.Add(definition.ToString());
        }

        public List<string> Titles { get; private set; }
    }
}
