/*
 * Email settings for alerts: MyAlertsEmailDefinition extends EmailDefinition with a template file,
 * a report-to value and three nested message groups. ForgotPasswordDefinition and
 * RegisterDefinition each hold a subject and an addendum, while ShowingDefinition holds three
 * strings named Exceeded, Multi and Single. Each nested group is constructed in its field
 * initializer. A freshly built or deserialized object therefore exposes empty strings instead of
 * null sections, unless a setter assigns null.
 */
namespace Obridor.Shared.Config
{
    public class MyAlertsEmailDefinition : EmailDefinition
    {
        private string _templateFile = string.Empty;
        private string _reportTo = string.Empty;
        /// <summary>
        /// XmlSerializer names elements after the properties (ForgotPassword, Register, Showing),
        /// not after these fields, so renaming a property changes the expected XML.
        /// </summary>
        private ForgotPasswordDefinition _forgotPasswordDefinition = new ForgotPasswordDefinition();
        private RegisterDefinition _registerDefinition = new RegisterDefinition();
        private ShowingDefinition _showingDefinition = new ShowingDefinition();

        [Testable(Type = "File")]
        public string TemplateFile
        {
            get { return _templateFile; }
            set { _templateFile = value; }
        }
        /// <summary>
        /// ReportTo is a plain string; no address format is checked.
        /// </summary>
        [Testable(Type = "String")]
        public string ReportTo
        {
            get { return _reportTo; }
            set { _reportTo = value; }
        }
        [Testable(Type = "ForgotPasswordDefinition")]
        public ForgotPasswordDefinition ForgotPassword
        {
            get { return _forgotPasswordDefinition; }
            set { _forgotPasswordDefinition = value; }
        }
        [Testable(Type = "RegisterDefinition")]
        public RegisterDefinition Register
        {
            get { return _registerDefinition; }
            set { _registerDefinition = value; }
        }
        [Testable(Type = "ShowingDefinition")]
        public ShowingDefinition Showing
        {
            get { return _showingDefinition; }
            set { _showingDefinition = value; }
        }
    }
    /// <summary>
    /// Holds the same two strings as ForgotPasswordDefinition; changing either type does not affect
    /// the other.
    /// </summary>
    public class RegisterDefinition
    {
        private string _subject = string.Empty, _addendum = string.Empty;
        [Testable(Type = "String")]
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        [Testable(Type = "String")]
        public string Addendum
        {
            get { return _addendum; }
            set { _addendum = value; }
        }
    }
    public class ForgotPasswordDefinition
    {
        private string _subject = string.Empty, _addendum = string.Empty;
        [Testable(Type = "String")]
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        [Testable(Type = "String")]
        public string Addendum
        {
            get { return _addendum; }
            set { _addendum = value; }
        }
    }
    /// <summary>
    /// Three independent texts; nothing here ties them together or checks which one is filled.
    /// </summary>
    public class ShowingDefinition
    {
        private string _exceeded = string.Empty, _multi = string.Empty, _single = string.Empty;

        [Testable(Type = "String")]
        public string Exceeded
        {
            get { return _exceeded; }
            set { _exceeded = value; }
        }

        [Testable(Type = "String")]
        public string Multi
        {
            get { return _multi; }
            set { _multi = value; }
        }

        [Testable(Type = "String")]
        public string Single
        {
            get { return _single; }
            set { _single = value; }
        }
    }
}
