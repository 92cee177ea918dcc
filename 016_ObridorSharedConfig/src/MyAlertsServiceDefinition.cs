/*
 * Settings for an alerts service, kept as one flat XML-serializable class of strings, flags and
 * integers, plus nested Debug, Exceptions, Email and Account objects. Every string starts empty
 * and every nested object is created in its initializer, so a section missing from the XML reads
 * as empty instead of null. Plain int fields read 0 when absent. ResetKeyValidityTime instead uses
 * a nullable field, so only an unset value falls back to 12. The enabled flag maps to an XML
 * attribute, as in MyAlertsDefinition.
 */
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    public class MyAlertsServiceDefinition
    {
        private bool _enabled;
        private DebugDefinition _debug = new DebugDefinition();
        private string _dsn = string.Empty;
        private string _appPath = string.Empty;
        private string _servicePath = string.Empty;
        private string _changePasswordURL = string.Empty;
        private string _defaultURL = string.Empty;
        private ExceptionsDefinition _exceptions = new ExceptionsDefinition();
        /// <summary>
        /// Typed as the derived email class, so this section carries the template file and message
        /// groups on top of the EmailDefinition members.
        /// </summary>
        private MyAlertsEmailDefinition _email = new MyAlertsEmailDefinition();
        private string _spatialFields = string.Empty;
        private int _globalSpatial;
        private string _ignoredFields = string.Empty;
        private string _url = string.Empty;
        private int _maxLayerChanges;
        private string _myAlertsWebServiceURL = string.Empty;
        private string _myHouseSource = string.Empty;
        private bool _notify;
        /// <summary>
        /// Declared as the derived account type, so Key is available alongside the
        /// AccountDefinition members.
        /// </summary>
        private MyAlertsAccountDefinition _account = new MyAlertsAccountDefinition();
        private string _transactionWebServiceURL = string.Empty;
        private string _userManagerWebServiceURL = string.Empty;
        private string _usersWebServiceURL = string.Empty;
        private string _xslFile = string.Empty;
        private bool _oldInterface = false;
        /// <summary>
        /// Nullable so that a never-set value can be told apart from an explicit 0.
        /// </summary>
        private int? _resetKeyValidityTime;

        [XmlAttribute("enabled")]
        [Testable(Type = "Boolean")]
        public bool enabled { get => _enabled; set => _enabled = value; }
        [Testable(Type = "DebugDefinition")]
        public DebugDefinition Debug
        {
            get { return _debug; }
            set { _debug = value; }
        }
        [Testable(Type = "DSN")]
        public string DSN
        {
            get { return _dsn; }
            set { _dsn = value; }
        }
        [Testable(Type = "String")]
        public string AppPath
        {
            get { return _appPath; }
            set { _appPath = value; }
        }
        [Testable(Type = "String")]
        public string ServicePath
        {
            get { return _servicePath; }
            set { _servicePath = value; }
        }
        [Testable(Type = "URL")]
        public string ChangePasswordURL
        {
            get { return _changePasswordURL; }
            set { _changePasswordURL = value; }
        }
        [Testable(Type = "URL")]
        public string DefaultURL
        {
            get { return _defaultURL; }
            set { _defaultURL = value; }
        }
        [Testable(Type = "ExceptionsDefinition")]
        public ExceptionsDefinition Exceptions
        {
            get { return _exceptions; }
            set { _exceptions = value; }
        }
        [Testable(Type = "MyAlertsEmailDefinition")]
        public MyAlertsEmailDefinition Email
        {
            get { return _email; }
            set { _email = value; }
        }
        /// <summary>
        /// Held as one raw string; no splitting or validation happens here.
        /// </summary>
        [Testable(Type = "String")]
        public string SpatialFields
        {
            get { return _spatialFields; }
            set { _spatialFields = value; }
        }
        /// <summary>
        /// XmlSerializer uses this property name as the element name, so renaming the property
        /// would stop existing XML from filling the value.
        /// </summary>
        [Testable(Type = "Integer")]
        public int GloblaSpatial
        {
            get { return _globalSpatial; }
            set { _globalSpatial = value; }
        }
        [Testable(Type = "String")]
        public string IgnoredFields
        {
            get { return _ignoredFields; }
            set { _ignoredFields = value; }
        }
        [Testable(Type = "URL")]
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }
        /// <summary>
        /// A plain int with no fallback, so a missing element reads as 0.
        /// </summary>
        [Testable(Type = "Integer")]
        public int MaxLayerChanges
        {
            get { return _maxLayerChanges; }
            set { _maxLayerChanges = value; }
        }
        [Testable(Type = "URL")]
        public string MyAlertsWebServiceURL
        {
            get { return _myAlertsWebServiceURL; }
            set { _myAlertsWebServiceURL = value; }
        }
        [Testable(Type = "String")]
        public string MyHouseSource
        {
            get { return _myHouseSource; }
            set { _myHouseSource = value; }
        }
        [Testable(Type = "Boolean")]
        public bool Notify
        {
            get { return _notify; }
            set { _notify = value; }
        }
        [Testable(Type = "AccountDefinition")]
        public MyAlertsAccountDefinition Account
        {
            get { return _account; }
            set { _account = value; }
        }

        [Testable(Type = "URL")]
        public string TransactionWebServiceURL
        {
            get { return _transactionWebServiceURL; }
            set { _transactionWebServiceURL = value; }
        }
        [Testable(Type = "URL")]
        public string UserManagerWebServiceURL
        {
            get { return _userManagerWebServiceURL; }
            set { _userManagerWebServiceURL = value; }
        }
        [Testable(Type = "URL")]
        public string UsersWebServiceURL
        {
            get { return _usersWebServiceURL; }
            set { _usersWebServiceURL = value; }
        }
        [Testable(Type = "File")]
        public string XSLFile
        {
            get { return _xslFile; }
            set { _xslFile = value; }
        }
        [Testable(Type = "Boolean")]
        public bool OldInterface
        {
            get { return _oldInterface; }
            set { _oldInterface = value; }
        }
        [Testable(Type = "Integer")]
        public int ResetKeyValidityTime
        {
            // Example: a never-set value gives 12, while a value set to 0 gives 0, because only
            // null triggers the fallback.
            get { return _resetKeyValidityTime ?? 12; }
            set { _resetKeyValidityTime = value; }
        }

    }
}
