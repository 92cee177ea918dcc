/*
 * Finds every FONTSET path in a MapServer mapfile and loads one FontSet per path, so the
 * collection is a list of font sets, and Fonts flattens them into one array in set order. The
 * constructor times the parsing and loading and logs how long it took. Dispose disposes each set,
 * which in turn disposes its fonts, and empties the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Obridor.Shared.Core;

namespace Obridor.Studio.Controls.FontsetParser
{
    public class MapserverFontCollection : List<FontSet>, IDisposable
    {
        #region Declarations

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Studio.Controls");

        #endregion

        #region Constructor

        public MapserverFontCollection(string filename)
        {
            logger.DebugFormat("MapFileFonts(\"{0}\")", filename);
            HighResolutionTimer timer = new HighResolutionTimer(); timer.Start();

            this.Filename = filename;

            string[] sets = ParseMapfile(this.Filename);

            // Each path is handed to FontSet as found in the mapfile; FontSet does not catch
            // errors reading its list file, so one set that fails to load stops this constructor.
            foreach (string f in sets) { this.Add(new FontSet(f)); }

            timer.Stop();
            logger.DebugFormat("MapfileFonts creation took: {0}", timer.ToString());
        }

        #endregion

        #region Disposing

        public void Dispose()
        {
            logger.DebugFormat("Disposing of fonts");
            while (this.Count > 0)
            {
                this[0].Dispose();
                this.RemoveAt(0);
            }
        }

        #endregion

        #region Properties

        public string Filename { get; private set; }

        #endregion

        #region Methods

        #region FONTS

        public MapserverFont[] GetFonts()
        {
            return this.Fonts;
        }

        public MapserverFont[] Fonts
        {
            get
            {
                List<MapserverFont> fonts = new List<MapserverFont>();

                foreach (FontSet set in this)
                {
                    fonts.AddRange(set.Fonts);
                }

                return fonts.ToArray();
            }
        }

        //get all fontsets from a mapserver map file using regex
        public static string[] ParseMapfile(string filename)
        {
            logger.DebugFormat("ParseMapfile (\"{0}\") for FONTSET", filename);

            // A missing mapfile gives an empty array, so the collection is simply empty.
            if (!File.Exists(filename))
            {
                logger.WarnFormat("Map file {0} doesn't exist", filename);
                return new string[0];
            }

            //read in the config now
            string config = Obridor.Shared.Core.MapFileInfo.ReadMapServerConfig(filename);

            //get all the FONTSET paths from mapfile text
            var layerNames = new Regex(@"^\s*FONTSET\s+(?:""|')?(?<name>[^""'\r\n]+)(?:""|')?",
                RegexOptions.Multiline | RegexOptions.IgnoreCase);

            // The pattern takes a FONTSET keyword at the start of a line, optionally indented, and
            // the value after it, with an optional surrounding quote; for example, FONTSET
            // "fonts/fonts.list" gives fonts/fonts.list. Multiline makes ^ match at the start of
            // each line.
            var regex = new Regex[] { layerNames };

            // The first entry of the result belongs to the only regex passed in.
            string[] fontsets = Obridor.Shared.Core.MapFileInfo.ParseMapFileContents(config, regex)[0];

            logger.DebugFormat("Found {0} fontsets", fontsets.Length);

            return fontsets;
        }

        #endregion

        #endregion
    }
}
