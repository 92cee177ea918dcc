/*
 * Holds a username and password pair as a plain settings object; both values start as empty
 * strings rather than null, and each property is tagged Testable with type String.
 */
using System;
using System.Web;
using System.Xml.XPath;
using System.Xml.Xsl;

using System.Xml.Serialization;
using log4net;

namespace Obridor.Shared.Config
{
    /// <summary>
    /// Username and password for accounts
    /// </summary>
    public class AccountDefinition
    {
        private string _username = string.Empty;
        private string _password = string.Empty;

        [Testable(Type = "String")]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        [Testable(Type = "String")]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
    }
}
