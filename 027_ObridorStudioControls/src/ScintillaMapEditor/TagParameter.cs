/*
 * Describes one parameter of a tag and carries its value through an edit form. Tag.LoadTags fills
 * the descriptive properties and, for List types, the options via AddListTypeValue. GetEditControl
 * builds a control chosen by Type and names it with the Id string. ValidateEditValue and
 * RetrieveEditValue later find that control by the same name, so it must be placed inside the
 * collection they search. ValidateEditValue records failures through SetError, and
 * ToString(string) turns a stored value back into map text for the type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obridor.Studio.Controls.ScintillaMapEditor
{
    public class TagParameter
    {
        /// <summary>
        /// TrueFalse, YesNo and OnOff all edit as a CheckBox and differ only in how
        /// ToString(string) writes the value.
        /// </summary>
        public enum TagParameterTypeEnum { String, Int, Float, Double, TrueFalse, YesNo, OnOff, List, Expression };

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AddedInVersion { get; set; }
        public string DeprecatedInVersion { get; set; }
        public string RemovedInVersion { get; set; }
        /// <summary>
        /// Error and ErrorMessage are reset at the start of each ValidateEditValue call, so they
        /// describe only the latest check.
        /// </summary>
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public bool Warning { get; set; }
        public string WarningMessage { get; set; }
        public TagParameterTypeEnum Type { get; set; }
        /// <summary>
        /// Only used when Type is List, where these strings become the ListBox items.
        /// </summary>
        private List<string> _ListTypeValues = new List<string>();
        /// <summary>
        /// The getter hands out a new array and the setter copies the input into a new list, so
        /// callers never share the stored list.
        /// </summary>
        public string[] ListTypeValues { get { return _ListTypeValues.ToArray(); } set { _ListTypeValues = new List<string>(value); } }

        #region Accessors
        public void AddListTypeValue(string value)
        {
            _ListTypeValues.Add(value);
        }
        public Control GetEditControl()
        {
            Control editor = null;
            switch (Type)
            {
                case TagParameterTypeEnum.String:
                case TagParameterTypeEnum.Int:
                case TagParameterTypeEnum.Float:
                case TagParameterTypeEnum.Double:
                case TagParameterTypeEnum.Expression:
                    editor = new TextBox();
                    break;
                case TagParameterTypeEnum.TrueFalse:
                case TagParameterTypeEnum.YesNo:
                case TagParameterTypeEnum.OnOff:
                    editor = new CheckBox();
                    break;
                case TagParameterTypeEnum.List:
                    editor = new ListBox();
                    foreach (string listItem in _ListTypeValues)
                        ((ListBox)editor).Items.Add(listItem);
                    break;
            }

            // Apply the ID
            editor.Name = Id.ToString();

            return editor;
        }
        public bool ValidateEditValue(Control.ControlCollection controls)
        {
            // Overall Error handling
            ClearError();
            ClearWarning();
            // Searches nested child controls too; if several controls share the name, the first
            // one found is used.
            Control[] foundItems = controls.Find(Id.ToString(), true);
            if(foundItems.Length == 0) { SetError("Couldn't find control"); return false; }
            Control control = foundItems[0];
            // Standard Required check
            if (Type != TagParameterTypeEnum.OnOff && Type != TagParameterTypeEnum.YesNo && Type != TagParameterTypeEnum.TrueFalse)
            {
                // Ensure decent data has been entered
                if (String.IsNullOrEmpty(control.Text)) { SetError("You must enter a value"); return false; }
            }
            switch (Type)
            {
                case TagParameterTypeEnum.Int:
                    int intValue = 0;
                    // TryParse reads the text using the current culture, so "1,5" versus "1.5"
                    // depends on the machine's settings.
                    if (!int.TryParse(control.Text, out intValue)) { SetError("This is not a valid integer"); return false; }
                    break;
                case TagParameterTypeEnum.Float:
                    float floatValue = 0;
                    if (!float.TryParse(control.Text, out floatValue)) { SetError("This is not a valid float"); return false; }
                    break;
                case TagParameterTypeEnum.Double:
                    double doubleValue = 0;
                    if (!double.TryParse(control.Text, out doubleValue)) { SetError("This is not a valid double"); return false; }
                    break;
                case TagParameterTypeEnum.List:
                    // Checks the text of the selected ListBox item; an empty option string counts
                    // as no selection.
                    if (String.IsNullOrEmpty(((ListBox)control).SelectedItem.ToString())) { SetError("You must select an option"); return false; }
                    break;
            }
            return true;
        }
        public object RetrieveEditValue(Control.ControlCollection controls)
        {
            Control[] foundItems = controls.Find(Id.ToString(), true);
            // Returns null when no control carries this Id, rather than throwing.
            if (foundItems.Length == 0) { return null; }
            Control control = foundItems[0];
            object value = null;
            switch (Type)
            {
                case TagParameterTypeEnum.String:
                    string sourceValue = control.Text;
                    string destinationValue = "";
                    // Puts a backslash before each quote or apostrophe unless one already precedes
                    // it. For example, a'b becomes a\'b, while a\'b stays unchanged.
                    if (sourceValue.Contains("\"") || sourceValue.Contains("'"))
                    {
                        for (int i = 0; i < sourceValue.Length; i++)
                        {
                            if (sourceValue[i].Equals('\'') || sourceValue[i].Equals('"'))
                            { if (i - 1 < 0 || sourceValue[i - 1] != '\\') { destinationValue += "\\"; } }
                            destinationValue += sourceValue[i].ToString();
                        }
                    }
                    else
                        destinationValue = sourceValue;
                    value = destinationValue;
                    break;
                case TagParameterTypeEnum.Expression:
                    value = control.Text;
                    break;
                case TagParameterTypeEnum.Int:
                    // int.Parse throws on non-numeric text, so ValidateEditValue should succeed
                    // before this is called.
                    value = int.Parse(control.Text);
                    break;
                case TagParameterTypeEnum.Float:
                    // Rounds to six decimal places and formats with the shortest round-trip form
                    // so trailing zeros are dropped. For example, 1.2500000 becomes "1.25".
                    value = Math.Round(float.Parse(control.Text), 6).ToString("R");
                    break;
                case TagParameterTypeEnum.Double:
                    value = Math.Round(double.Parse(control.Text), 6).ToString("R");
                    break;
                case TagParameterTypeEnum.TrueFalse:
                case TagParameterTypeEnum.YesNo:
                case TagParameterTypeEnum.OnOff:
                    // The three boolean types all return the CheckBox state as a bool; the ON/OFF
                    // or YES/NO wording is applied later by ToString(string).
                    value = ((CheckBox)control).Checked;
                    break;
                case TagParameterTypeEnum.List:
                    value = ((ListBox)control).SelectedItem;
                    break;
            }
            return value;
        }

        public void SetError(string message) { Error = true; ErrorMessage = message; }
        public void SetWarning(string message) { Warning = true; WarningMessage = message; }
        public void ClearError() { Error = false; ErrorMessage = ""; }
        public void ClearWarning() { Warning = false; WarningMessage = ""; }

        /// <summary>
        /// Formats a value for output by Type. String values are wrapped in double quotes, OnOff
        /// and YesNo turn "True" into ON or YES, and Float or Double round to six places, so "2.50"
        /// becomes 2.5.
        /// </summary>
        public string ToString(string value)
        {
            string line = "";
            switch (Type)
            {
                case TagParameterTypeEnum.String:
                    line = string.Format("\"{0}\"", value);
                    break;
                case TagParameterTypeEnum.Expression:
                    line = value;
                    break;
                case TagParameterTypeEnum.TrueFalse:
                case TagParameterTypeEnum.List:
                    line = value.ToString();
                    break;
                case TagParameterTypeEnum.Int:
                    line = value.ToString();
                    break;
                case TagParameterTypeEnum.Float:
                    line = Math.Round(Convert.ToSingle(value), 6).ToString("R");
                    break;
                case TagParameterTypeEnum.Double:
                    line = Math.Round(Convert.ToDouble(value), 6).ToString("R");
                    break;
                case TagParameterTypeEnum.OnOff:
                    line = Convert.ToBoolean(value) ? "ON" : "OFF";
                    break;
                case TagParameterTypeEnum.YesNo:
                    line = Convert.ToBoolean(value) ? "YES" : "NO";
                    break;
            }
            return line;
        }
        #endregion
    }
}
