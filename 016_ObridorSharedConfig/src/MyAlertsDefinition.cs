/*
 * Settings tree for an alerts feature, made of four XML-serializable classes. MyAlertsDefinition
 * holds the on/off flag, a change-password value, a URL, and three nested objects for email,
 * content files and distance options. Each nested object is created in its field initializer, so
 * after deserializing XML that omits a section, callers can still read its properties and get
 * empty strings. The enabled flag is read from an XML attribute rather than a child element.
 */
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class MyAlertsDefinition
    {
        private bool _enabled;
        private string _changePassword = string.Empty;
        private EmailDef _email = new EmailDef();
        private MyAlertsContentDefinition _content = new MyAlertsContentDefinition();
        private string _url = string.Empty;
        private DistanceDefinition _distance = new DistanceDefinition();

        /// <summary>
        /// XmlAttribute makes the flag an enabled attribute on the parent element instead of a
        /// child element; when the attribute is missing, the flag stays false.
        /// </summary>
        [XmlAttribute("enabled")]
        [Testable(Type = "Boolean")]
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
        [Testable(Type = "String")]
        public string ChangePassword
        {
            get { return _changePassword; }
            set { _changePassword = value; }
        }
        [Testable(Type = "EmailDef")]
        public EmailDef Email
        {
            get { return _email; }
            set { _email = value; }
        }
        [Testable(Type = "MyAlertsContentDefinition")]
        public MyAlertsContentDefinition Content
        {
            get { return _content; }
            set { _content = value; }
        }
        [Testable(Type = "URL")]
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }
        [Testable(Type = "DistanceDefinition")]
        public DistanceDefinition Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
    }
    /// <summary>
    /// Four file names for alert content, each empty until set.
    /// </summary>
    public class MyAlertsContentDefinition
    {
        private string _forgottenPassword = string.Empty;
        private string _register = string.Empty;
        private string _unsubscribe = string.Empty;
        private string _welcome = string.Empty;

        [Testable(Type = "File")]
        public string ForgottenPassword
        {
            get { return _forgottenPassword; }
            set { _forgottenPassword = value; }
        }
        [Testable(Type = "File")]
        public string Register
        {
            get { return _register; }
            set { _register = value; }
        }
        [Testable(Type = "File")]
        public string Unsubscribe
        {
            get { return _unsubscribe; }
            set { _unsubscribe = value; }
        }
        [Testable(Type = "File")]
        public string Welcome
        {
            get { return _welcome; }
            set { _welcome = value; }
        }
    }
    /// <summary>
    /// Holds only a default URL. It is a separate type from EmailDefinition, which
    /// MyAlertsEmailDefinition extends.
    /// </summary>
    public class EmailDef
    {
        private string _defaultURL = string.Empty;
        [Testable(Type = "URL")]
        public string DefaultURL
        {
            get { return _defaultURL; }
            set { _defaultURL = value; }
        }
    }
    /// <summary>
    /// Keeps the distance options as one unparsed string.
    /// </summary>
    public class DistanceDefinition
    {
        private string _options = string.Empty;
        [Testable(Type = "String")]
        public string Options
        {
            get { return _options; }
            set { _options = value; }
        }
    }
}
