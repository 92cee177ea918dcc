/*
 * Exposes the MyAlerts and MyAlertsService settings held in the shared
 * Obridor.Shared.Config.App.Config object as flat, categorised properties that a property-grid
 * style editor can show and edit. Each getter reads straight from a nested node of that object,
 * and each setter writes straight back to the same node. The class therefore keeps no state of its
 * own, and any edit is visible at once to every other reader of the shared config. Only the DSN
 * setter changes the value it is given; every other setter stores the value exactly as passed.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms.Design;
using Obridor.Shared.Config;

namespace Obridor.MyAlerts.Studio
{

    /// <summary>
    /// The class has no fields, so any two instances read and write the same underlying settings.
    /// An instance can be created at any time without copying or loading anything.
    /// </summary>
    public class PropertyGridMyAlertsSettings
    {
        /// <summary>
        /// The Category names set the grid groups. "MyAlerts" holds the page, content, URL and
        /// distance settings, "MyAlertsService" holds the service settings, and "MyAlertsService
        /// (Email)" holds the mail texts. Changing one of these strings only moves the property to
        /// another group and has no effect on storage.
        /// </summary>
        [System.ComponentModel.Category("MyAlerts")]
        public string ChangePasswordPage
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.ChangePassword;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.ChangePassword = value;
            }
        }
        /// <summary>
        /// The property name flattens the path Email.DefaultURL under MyAlerts. This Email node is
        /// separate from the MyAlertsService Email node that the properties further down use.
        /// </summary>
        [System.ComponentModel.Category("MyAlerts")]
        public string EmailDefaultURL
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.Email.DefaultURL;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.Email.DefaultURL= value;
            }
        }
        /// <summary>
        /// The four content properties (ForgottenPassword, Register, Unsubscribe, Welcome) all live
        /// on the MyAlerts Content node, and each setter replaces only its own member.
        /// </summary>
        [System.ComponentModel.Category("MyAlerts")]
        public string ForgottenPasswordContent
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.Content.ForgottenPassword;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.Content.ForgottenPassword= value;
            }
        }
        [System.ComponentModel.Category("MyAlerts")]
        public string RegisterContent
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.Content.Register;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.Content.Register= value;
            }
        }
        [System.ComponentModel.Category("MyAlerts")]
        public string UnsubscribeContent
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.Content.Unsubscribe;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.Content.Unsubscribe= value;
            }
        }
        [System.ComponentModel.Category("MyAlerts")]
        public string WelcomeContent
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.Content.Welcome;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.Content.Welcome= value;
            }
        }
        [System.ComponentModel.Category("MyAlerts")]
        public string URL
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.URL;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.URL= value;
            }
        }
        /// <summary>
        /// DistanceOptions is a plain string passed through unchanged. Nothing here parses it or
        /// checks its format, so any text, including null or empty, is stored.
        /// </summary>
        [System.ComponentModel.Category("MyAlerts")]
        public string DistanceOptions
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlerts.Distance.Options;
            }
            set
            {
                Shared.Config.App.Config.MyAlerts.Distance.Options= value;
            }
        }
        /// <summary>
        /// DebugEnabled maps to a lowercase member named enabled on the Debug node, while its
        /// sibling DebugConsole maps to Console. Here the grid name and the stored member name
        /// differ in case.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService")]
        public bool DebugEnabled
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Debug.enabled;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Debug.enabled= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public bool DebugConsole
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Debug.Console;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Debug.Console= value;
            }
        }
        /// <summary>
        /// ConnectionEditor is registered as the UI editor for DSN, so the grid offers it in place
        /// of plain text entry. Whatever value comes back still passes through the setter below.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService")]
        [System.ComponentModel.Editor(typeof(ConnectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DSN
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.DSN;
            }
            set
            {
                // Makes the stored connection string end in a semicolon. For example, "Server=db1"
                // is stored as "Server=db1;", "Server=db1;" is kept unchanged, and an empty string
                // becomes ";". A null value throws here before anything is stored, because
                // EndsWith is called on it.
                if (value.EndsWith(";"))
                {
                    Obridor.Shared.Config.App.Config.MyAlertsService.DSN = value;
                }
                else
                {
                    // Exactly one semicolon is appended and trailing whitespace is not trimmed
                    // first, so "Server=db1; " is stored as "Server=db1; ;".
                    Obridor.Shared.Config.App.Config.MyAlertsService.DSN = value + ";";
                }
            }
        }
        /// <summary>
        /// ExceptionsReporting and ExceptionsIncludeStack are independent booleans on the same
        /// Exceptions node, and setting one does not change the other.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService")]
        public bool ExceptionsReporting
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Exceptions.Reporting;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Exceptions.Reporting= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public bool ExceptionsIncludeStack
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Exceptions.IncludeStack;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Exceptions.IncludeStack= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public string SpatialFields
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.SpatialFields;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.SpatialFields= value;
            }
        }
        /// <summary>
        /// GloblaSpatial carries the same name as the config member it maps to. Renaming this
        /// property alone would change what the grid shows but not the member that is stored.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService")]
        public int GloblaSpatial
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.GloblaSpatial;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.GloblaSpatial= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public string IgnoredFields
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.IgnoredFields;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.IgnoredFields= value;
            }
        }
        /// <summary>
        /// Integer settings such as MaxLayerChanges are stored without any range check, so zero or
        /// negative numbers are accepted as given.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService")]
        public int MaxLayerChanges
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.MaxLayerChanges;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.MaxLayerChanges= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public string MyHouseSource
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.MyHouseSource;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.MyHouseSource= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public bool Notify
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Notify;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Notify= value;
            }
        }
        /// <summary>
        /// The account settings are three separate string members on the Account node (Username,
        /// Password, Key), and each setter replaces only its own member.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService")]
        public string AccountUsername
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Account.Username;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Account.Username= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public string AccountPassword
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Account.Password;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Account.Password= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public string AccountKey
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Account.Key;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Account.Key= value;
            }
        }
        /// <summary>
        /// The three web service URLs are stored exactly as given. Unlike the semicolon handling
        /// for DSN, there is no format check or trailing-slash normalisation here.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService")]
        public string TransactionWebServiceURL
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.TransactionWebServiceURL;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.TransactionWebServiceURL= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public string UserManagerWebServiceURL
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.UserManagerWebServiceURL;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.UserManagerWebServiceURL= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public string UsersWebServiceURL
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.UsersWebServiceURL;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.UsersWebServiceURL= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        [System.ComponentModel.Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string XSLFile
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.XSLFile;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.XSLFile = value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService")]
        public bool OldInterface
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.OldInterface;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.OldInterface = value;
            }
        }
        /// <summary>
        /// The setter accepts any integer, so a zero or negative number of hours is stored as
        /// given.
        /// </summary>
        [Description("The length of time in hours a password reset key is valid for.")]
        [System.ComponentModel.Category("MyAlertsService")]
        public int ResetKeyValidityTime
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.ResetKeyValidityTime;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.ResetKeyValidityTime = value;
            }
        }
        /// <summary>
        /// Subject and From read the top-level Email node under MyAlertsService. The
        /// ForgotPassword, Register and Showing properties below reach one level deeper, into child
        /// nodes of that same Email node.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string Subject
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.Subject;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.Subject= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string From
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.From;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.From= value;
            }
        }
        /// <summary>
        /// TemplateFile uses the same file picker as XSLFile and is likewise stored as a raw path
        /// string.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        [System.ComponentModel.Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string TemplateFile
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.TemplateFile;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.TemplateFile= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string ReportTo
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.ReportTo;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.ReportTo= value;
            }
        }
        /// <summary>
        /// ForgotPasswordSubject and RegisterSubject each map to a Subject member on their own
        /// child node. Both are distinct from the Subject property above, so editing one leaves the
        /// others unchanged.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string ForgotPasswordSubject
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.ForgotPassword.Subject;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.ForgotPassword.Subject= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string ForgotPasswordAddendum
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.ForgotPassword.Addendum;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.ForgotPassword.Addendum= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string RegisterSubject
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.Register.Subject;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.Register.Subject= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string RegisterAddendum
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.Register.Addendum;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.Register.Addendum= value;
            }
        }
        /// <summary>
        /// The three Showing properties map to the Exceeded, Multi and Single members of the Email
        /// Showing node. Each is a separate string, and the code enforces no link between them.
        /// </summary>
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string ShowingExceeded
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.Showing.Exceeded;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.Showing.Exceeded= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string ShowingMulti
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.Showing.Multi;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.Showing.Multi= value;
            }
        }
        [System.ComponentModel.Category("MyAlertsService (Email)")]
        public string ShowingSingle
        {
            get
            {
                return Obridor.Shared.Config.App.Config.MyAlertsService.Email.Showing.Single;
            }
            set
            {
                Shared.Config.App.Config.MyAlertsService.Email.Showing.Single= value;
            }
        }
    }
}
