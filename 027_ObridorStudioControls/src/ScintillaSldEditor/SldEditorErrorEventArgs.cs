using System;

namespace Obridor.Studio.Controls.ScintillaSldEditor
{
	/// <summary>
	/// EventArgs for map editor errors
	/// </summary>
	public class SldEditorErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Create a new SldEditorErrorEventArgs
		/// </summary>
		public SldEditorErrorEventArgs(Error error)
		{
			// The error is fixed at construction; the setter is private.
			Error = error;
		}

		/// <summary>
		/// Get the error
		/// </summary>
		public Error Error { get; private set; }
	}
}
