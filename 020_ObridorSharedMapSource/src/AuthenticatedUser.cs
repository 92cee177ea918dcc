/*
 * Decides whether a logged-on user may take a given role by asking a security web service, and
 * caches the answers for the life of the instance. The constructor trims the credentials and
 * points the service at a URL built from application configuration. CanAssume checks its per-role
 * cache first, then IsAdministrator, and only then asks the service. With null or empty
 * credentials no service is created, and both checks return false before they touch it.
 */
using Obridor.Shared.Config;
using Obridor.Shared.MapSource.SecurityWebService;
using log4net;
using System;
using System.Collections.Generic;

namespace Obridor.Shared.MapSource
{
    public class AuthenticatedUser
    {
        /// <summary>
        /// Holds the credentials with any trailing colons removed, so "abc::" becomes "abc". It is
        /// the empty string when none were supplied, which both checks below treat as not logged
        /// on.
        /// </summary>
        public string Credentials { get; protected set; }

        /// <summary>
        /// Stays null until IsAdministrator first asks the service, then keeps that answer.
        /// </summary>
        protected bool? administrator = null;
        /// <summary>
        /// Maps role names to the service's answers; keys are compared case-sensitively.
        /// </summary>
        private Dictionary<string, bool> roles = new Dictionary<string, bool>();
        private SecurityWebServices service;

        private static readonly ILog log = LogManager.GetLogger("MapSource.AuthenticatedUser");

        protected AuthenticatedUser()
        {
        }

        public AuthenticatedUser(string credentials)
        {
            if (String.IsNullOrEmpty(credentials))
            {
                this.Credentials = string.Empty;
                return;
            }

            // The service exists only on this path, so every later service call depends on the
            // empty-credentials checks in CanAssume and IsAdministrator.
            this.Credentials = credentials.TrimEnd(':');
            this.service = new SecurityWebServices();

            // we need to load this URL from App.Config
            // as its not avail when MapSource is being called from SSO
            try
            {
                this.service.Url = App.Config.WebService.URL + "Security.asmx";
            }
            catch (Exception e)
            {
                string msg = "Unable to get the App.Config.WebService.URL (Security)";
                log.Error(msg);
                throw new Exception(msg, e.InnerException);
            }
        }

        public virtual bool CanAssume(string roleName)
        {
            if (string.IsNullOrEmpty(this.Credentials))
            {
                // no logon credentials yet, so can't be a role
                return false;
            }

            bool canAssume;
            bool cachedValue = roles.TryGetValue(roleName, out canAssume);

            if (!cachedValue)
            {
                // See if the user is an iShare administrator (since an administrator can assume any role)
                if (IsAdministrator())
                {
                    log.Debug("User " + this.Credentials + " is an Administrator, so can assume Role " + roleName);
                    canAssume = true;
                    cachedValue = true;
                }
            }

            // Reached only when the role is neither cached nor granted by administrator status;
            // the answer is stored so the same role is not asked again. Administrator grants are
            // not stored here.
            if (!cachedValue)
            {
                canAssume = this.service.UserHasRole(new object[] { roleName }, this.Credentials);
                roles.Add(roleName, canAssume);

                string message = (canAssume)
                    ? "User {0} can assume Role {1}"
                    : "User {0} is not able to assume Role {1}";

                log.DebugFormat(message, this.Credentials, roleName);
            }
            return canAssume;
        }

        public bool IsAdministrator()
        {
            if (string.IsNullOrEmpty(this.Credentials))
            {
                // no logon credentials yet, so can't be a role
                return false;
            }

            if (!this.administrator.HasValue)
            {
                this.administrator = this.service.IsAdministrator(this.Credentials, "iShareAdmin");
            }

            string message = (this.administrator.Value)
                ? "User {0} is an iShare administrator"
                : "User {0} is not an iShare administrator";

            log.DebugFormat(message, this.Credentials);
            
            return this.administrator.Value;
        }
    }
}
