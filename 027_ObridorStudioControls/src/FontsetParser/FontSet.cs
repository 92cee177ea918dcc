/*
 * Reads a fontset list file in which each line names a font and its file, and adds to this list
 * each listed font whose file exists and which has at least one available style. The constructor
 * stores Filename before calling ParseFontList, because ParseFontList resolves relative font paths
 * against the folder of that stored name. The constructor then resolves each path again against
 * the list file's folder, which leaves the already absolute paths unchanged. Dispose disposes
 * every font and empties the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obridor.Studio.Controls.FontsetParser
{
    /// <summary>
    /// represents a list of mapserver fonts from a FONTSET mapfile line
    /// </summary>
    public class FontSet : List<MapserverFont>, IDisposable
    {
        #region Declarations

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Studio.Controls");

        #endregion

        #region Constructor

        /// <summary>
        /// Represents a map loaded from a fontset
        /// </summary>
        /// <param name="filename"></param>
        public FontSet(string filename)
        {
            logger.DebugFormat("FontSet(\"{0}\")", filename);

            this.Filename = filename;

            Dictionary<string, string> fonts = ParseFontList(Filename);

            //the paths to the fonts are relative to where the fonts list is
            //lets loop round and make them absolute
            
            Uri relativeFonts = new Uri(String.Format(@"{0}\", Path.GetDirectoryName(new Uri(filename).LocalPath)));

            // Missing files are skipped silently, fonts that fail to load are logged and skipped,
            // and fonts with no available style are dropped.
            foreach (string k in fonts.Keys)
            {
                Uri fontfile = new Uri(relativeFonts, fonts[k]);

                if (File.Exists(fontfile.LocalPath))
                {
                    try
                    {
                        MapserverFont f = new MapserverFont(fontfile.LocalPath, k);

                        if (f.IsValid)
                        {
                            this.Add(f);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Warn(String.Format("Unable to load font file: {0}", fontfile.LocalPath), ex);
                    }
                }
            }
        }

        #endregion

        #region Disposing

        public void Dispose()
        {
            logger.Debug("Disposing of fonts");
            // Disposes and removes from the front until the list is empty, so no disposed font
            // stays in the list.
            while (this.Count > 0)
            {
                this[0].Dispose();
                this.RemoveAt(0);
            }
        }

        #endregion

        #region Properties

        public string Filename { get; private set; }

        public MapserverFont[] Fonts { get { return this.ToArray(); } }

        #endregion

        #region Methods

        public Dictionary<string, string> ParseFontList(string filename)
        {
            logger.DebugFormat("ParseFontList(\"{0}\")", filename);

            Dictionary<string, string> map = new Dictionary<string, string>();
            string[] lines = File.ReadAllLines(filename);
            Uri root = new Uri(filename);

            // A line matches only if, after trimming, it holds exactly two runs of non-space
            // characters, such as "arial fonts/arial.ttf"; a line with a third token, or with a
            // font name containing spaces, is ignored.
            var regex = new Regex(@"^(?<name>[^\s]{1,})\s+(?<filename>[^\s]{1,})$", RegexOptions.IgnoreCase);
            
            
            // Lines that repeat word for word, ignoring case, are read once; two different lines
            // with the same name make Dictionary.Add throw.
            foreach (var line in lines.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var match = regex.Match(line.Trim());
                if (match.Success)
                {
                    string name = match.Groups["name"].Value;
                    string filepath = match.Groups["filename"].Value;

                    // For example, with Filename C:\maps\fonts.list, the relative path
                    // "fonts/arial.ttf" becomes C:\maps\fonts\arial.ttf.
                    if(!Path.IsPathRooted(filepath))
                    {
                        //force it to be absolute
                        Uri folderUri = new Uri(String.Format(@"{0}\", Path.GetDirectoryName(Filename)), UriKind.Absolute);
                        Uri programUri = new Uri(folderUri, new Uri(filepath, UriKind.Relative));

                        filepath = programUri.LocalPath;
                    }

                    map.Add(name, filepath);
                }
            }

            logger.DebugFormat("Found {0} fonts", map.Count);
            return map;
        }

        #endregion
    }
}
