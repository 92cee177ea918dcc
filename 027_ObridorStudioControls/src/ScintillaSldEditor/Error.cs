/*
 * Holds one validation error or warning with an optional line, column and length, where
 * int.MinValue marks a value as unknown. The main constructor keeps the position it is given. If
 * the message ends with a "Line N, position M" suffix, the position is taken from that text and
 * the suffix is removed. The other constructors pass it defaults, or values from an exception or a
 * schema validation event. ToString and Item show the error as text or as a four-column ListView
 * row, leaving out any unknown position.
 */
#pragma warning disable CS1591 // Suppresses missing XML documentation

#region using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using System.Linq;
using System.Xml.Schema;

#endregion

namespace Obridor.Studio.Controls.ScintillaSldEditor
{
    /// <summary>
    /// A validation error or warning with its position in the document.
    /// </summary>
    public class Error
    {
        public Error(ErrorType type, string message, int line, int column, int length)
        {

            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"Line\s(?<line>\d+),\sposition\s(?<column>\d+)\.?$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            this.Type = type;
            this.Message = message;
            this.Line = line;
            this.Column = column;
            this.Length = length;

            System.Text.RegularExpressions.Match result = re.Match(message);

            if (result.Success)
            {
                this.Line = int.Parse(result.Groups["line"].Value);
                this.Column = int.Parse(result.Groups["column"].Value);
                this.Message = message.Substring(0, result.Index).Trim();
            }
        }

        public Error(ErrorType type, string message, int line, int column)
            : this(type, message, line, column, int.MinValue)
        {

        }

        public Error(ErrorType type, string message)
            : this(type, message, int.MinValue, int.MinValue, int.MinValue)
        {

        }

        public Error(Exception ex)
            : this(ErrorType.Error, ex.Message, int.MinValue, int.MinValue, int.MinValue)
        {

        }

        /// <summary>
        /// Any severity other than Error becomes a Warning. Length stays int.MinValue.
        /// </summary>
        public Error(ValidationEventArgs e)
            : this(e.Severity == XmlSeverityType.Error ? ErrorType.Error : ErrorType.Warning, e.Message,
                         e.Exception.LineNumber, e.Exception.LinePosition)
        {

        }

        public override string ToString()
        {
            string msg = "";

            // A position is shown as "[4:7]: message" only when both line and column are known;
            // otherwise only the message is returned.
            if (this.Line != int.MinValue && this.Column != int.MinValue)
            {
                msg = string.Format("[{0}:{1}]: {2}", Line, Column, Message);
            }
            else
            {
                msg = Message;
            }

            return msg;
        }

        public ErrorType Type { get; private set; }
        public string Message { get; private set; }
        public int Line { get; private set; }
        public int Column { get; private set; }
        public int Length { get; private set; }

        public ListViewItem Item
        {
            get
            {
                // Each read builds a new item with the columns type, message, line and column.
                // Errors are red, warnings orange, and an unknown line or column is an empty cell.
                ListViewItem item = new ListViewItem(Type.ToString());

                if (Type == ErrorType.Error)
                {
                    item.ForeColor = Color.Red;
                }
                else
                {
                    item.ForeColor = Color.Orange;
                }

                item.SubItems.Add(Message);

                if (Line != int.MinValue)
                {
                    item.SubItems.Add(this.Line.ToString());
                }
                else
                {
                    item.SubItems.Add("");
                }

                if (Column != int.MinValue)
                {
                    item.SubItems.Add(Column.ToString());
                }
                else
                {
                    item.SubItems.Add("");
                }

                item.ToolTipText = string.Format("{0}: {1}", Type.ToString(), Message);

                return item;
            }
        }
    }
}
