/*
 * Holds one serializable layer entry: a name, an enabled flag, and three integer line numbers for
 * start, end and state.
 */
using System;

namespace Obridor.Studio.Controls.MapViewer
{
    [Serializable]
    public class Layer
    {
        #region Properties

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public int StartLineNumber { get; set; }

        public int EndLineNumber { get; set; }

        public int StateLineNumber { get; set; }
        #endregion Properties
    }
}
