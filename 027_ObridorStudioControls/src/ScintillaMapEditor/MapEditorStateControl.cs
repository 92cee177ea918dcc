/*
 * Tracks, for each map file, the last saved text and the text now in the editor, so a map needs
 * saving whenever the two differ. Maps are registered with AddMap, and edits are pushed by
 * filename through UpdateMap. After a save, MapSaved makes the current text the new baseline.
 */
using System;
using System.Collections.Generic;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
    /// <summary>
    /// Helper class for the map editor to determine if a map needs to be saved.
    /// </summary>
    public class MapEditorState
    {
        public string Filename { get; private set; }
        public string OriginalContents { get; private set; }
        public string CurrentContents { get; private set; }
        /// <summary>
        /// Compares contents rather than counting edits, so undoing changes back to the saved text
        /// clears the flag.
        /// </summary>
        public bool Dirty
        {
            get { return !CurrentContents.Equals(OriginalContents); }
        }

        public MapEditorState(string filename, string originalContents)
        {
            Filename = filename;
            OriginalContents = originalContents;
            CurrentContents = originalContents;
        }

        public void UpdateCurrentMap(string text)
        {
            if (!text.Equals(CurrentContents))
            {
                CurrentContents = text;
            }
        }

        public void MapSaved()
        {
            OriginalContents = CurrentContents;
        }
    }

    public class MapEditorStateControl
    {
        private List<MapEditorState> _MapStates = new List<MapEditorState>();

        public MapEditorState this[string filename]
        {
            get
            {
                // Filenames match ignoring case, and the lookup returns null when no map is
                // registered under that name.
                return _MapStates.Find((MapEditorState s) => s.Filename.Equals(filename, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void AddMap(string filename, string text)
        {
            // A duplicate filename keeps the existing state and its unsaved edits.
            if (this[filename] != null)
                return;

            _MapStates.Add(new MapEditorState(filename, text));
        }

        public void UpdateMap(string filename, string text)
        {
            MapEditorState state = this[filename];

            if (state == null)
                return;

            state.UpdateCurrentMap(text);
        }
    }
}
