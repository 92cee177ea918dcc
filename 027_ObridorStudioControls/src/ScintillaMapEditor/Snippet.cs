using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
	public class Snippet
    {
        /// <summary>
        /// Stays false unless set through the six-argument constructor; nothing else changes it
        /// after construction.
        /// </summary>
        bool _IsSurroundsWith = false;
        /// <summary>
        /// Holds classifications in the order added; duplicates are kept, and null or empty names
        /// are dropped by AddClassification.
        /// </summary>
        private List<string> _Classifications = new List<string>();
		/// <summary>
		/// Gets / Sets the Delimiter
		/// </summary>
        char _Delimiter = '$';

		#region Constructors

		/// <summary>
		/// Creates an instance of this class
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="code"></param>
		public Snippet(string name, string shortcut, string description, string code)
		{
			Name = name;
            Shortcut = shortcut;
            Description = description;
			Code = code;
		}
        /// <summary>
        /// Creates an instance of this class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="code"></param>
        public Snippet(string name, string shortcut, string description, string code, char delimiter, bool isSurroundsWith) : this(name, shortcut, description, code)
        {
            _Delimiter = delimiter;
            _IsSurroundsWith = isSurroundsWith;
        }
		#endregion
        #region Accessor Methods
        public void AddClassification(string name)
        {
            // Null and empty names are ignored without error, so callers need not filter them.
            if (String.IsNullOrEmpty(name)) { return; }
            _Classifications.Add(name);
        }

        #endregion
        #region Properties
        /// <summary>
        /// Gets the name of this snippet
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the shortcut key of this snippet
        /// </summary>
        public string Shortcut { get; private set; }
		/// <summary>
		/// Gets the description of this snippet
		/// </summary>
		public string Description { get; private set; }
		/// <summary>
		/// Gets the Code
		/// </summary>
		public string Code { get; private set; }
        /// <summary>
        /// Determines any assosiated classifications with the snippet
        /// </summary>
        public string[] Classifications { get { return _Classifications.ToArray(); } }
        /// <summary>
        /// Gets the Delimiter
        /// </summary>
        public char Delimiter { get { return _Delimiter; } }
        /// <summary>
        /// Phases the snippet to only be offered when surrounding the current selection
        /// </summary>
        public bool IsSurroundsWith { get { return _IsSurroundsWith; } }
        #endregion

        /// <summary>
        /// Returns only the name, so lists that show snippets display the name alone.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
